/// <summary>
/// Plays an SfxName by passing the enum's name as the clip name to AudioHandler.
/// </summary>
public static class InfinityAudio
{
    public static void Play(SfxName sfx)
    {
        AudioHandler.instance.PlayClip(sfx.ToString());
    }
}
