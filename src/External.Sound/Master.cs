namespace External.Sound
{
    public static class Master
    {
        // The current loop is the one AudioHandler.PlayClipLoop started.
        public static void StopCurrentSoundLoop()
        {
            AudioHandler.instance.soundLoopSource.Stop();
        }
    }
}
