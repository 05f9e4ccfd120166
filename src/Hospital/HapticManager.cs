/*
 * There are two calls. One plays a constant vibration whose length is given in milliseconds and
 * passed on in seconds, so 250 becomes 0.25. The other plays a preset after a delay, timed with a
 * DOTween delayed call.
 */
using DG.Tweening;
using Lofelt.NiceVibrations;

namespace Hospital
{
    /// <summary>
    /// Haptics through Nice Vibrations, only while Settings.withHaptic is on.
    /// </summary>
    public static class HapticManager
    {
        public static void Haptic(int milliseconds, float amplitude, float frequency)
        {
            if (!Settings.withHaptic) return;

            HapticPatterns.PlayConstant(amplitude, frequency, milliseconds / 1000f);
        }

        public static void Haptic(HapticPatterns.PresetType preset, float delay)
        {
            if (!Settings.withHaptic) return;

            // The setting is checked when Haptic is called, not when the delay ends, so turning
            // haptics off during the wait doesn't stop the preset.
            DOVirtual.DelayedCall(delay, delegate ()
            {
                HapticPatterns.PlayPreset(preset);
            });
        }
    }
}
