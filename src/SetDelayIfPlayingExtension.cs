using DG.Tweening;

public static class SetDelayIfPlayingExtension
{
    // A paused tween keeps the delay it has.
    public static T SetDelayIfPlaying<T>(this T tween, float delay) where T : Tween
    {
        if (tween.IsPlaying()) tween.SetDelay(delay);
        return tween;
    }
}
