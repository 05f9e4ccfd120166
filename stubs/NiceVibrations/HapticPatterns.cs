// Stand-in for Lofelt Nice Vibrations' HapticPatterns (Lofelt.NiceVibrations): records each request in Calls, plays nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Lofelt.NiceVibrations
{
    public static class HapticPatterns
    {
        public enum PresetType
        {
            LightImpact,
            SoftImpact
        }

        // Entries: "PlayPreset SoftImpact", "PlayConstant 0.5 0.3 0.2" (invariant culture).
        public static readonly List<string> Calls = new List<string>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.Resetting += Calls.Clear;
        }

        public static void PlayPreset(PresetType presetType)
        {
            Calls.Add("PlayPreset " + presetType);
        }

        public static void PlayConstant(float amplitude, float frequency, float duration)
        {
            Calls.Add(string.Format(CultureInfo.InvariantCulture, "PlayConstant {0} {1} {2}", amplitude, frequency, duration));
        }
    }
}
