/// <summary>
/// Plays a sound effect by name; AudioManager passes the name on to AudioHandler.
/// </summary>
public interface IAudioService
{
    void PlaySFXByName(string name);
}
