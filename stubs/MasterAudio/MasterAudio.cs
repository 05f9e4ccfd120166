// Stand-in for Gley MasterAudio (Gley.MasterAudio): remembers each sound group's target volume, plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Gley.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly Dictionary<string, float> GroupVolumes = new Dictionary<string, float>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.Resetting += GroupVolumes.Clear;
        }

        // The fade is not run: the group is taken to be at its target at once.
        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            GroupVolumes[sType] = newVolume;
        }
    }
}
