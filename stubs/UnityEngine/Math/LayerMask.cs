// Stand-in for the Unity engine's LayerMask (UnityEngine): a 32-bit layer mask and the layer name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // Unity's built-in layers; the project's own layers come from SetLayerName.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Stand-in only: the host names a project layer (the project's tag manager settings).
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(layer));
            }
            names[layer] = layerName ?? "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(names, layerName);
        }

        // Unknown names are skipped.
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames ?? new string[0])
            {
                int layer = NameToLayer(n);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
