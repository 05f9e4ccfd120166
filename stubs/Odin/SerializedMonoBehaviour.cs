// Stand-in for Odin Inspector/Serializer (Sirenix): SerializedMonoBehaviour is a plain MonoBehaviour.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}

// src only imports these namespaces; each needs one type to exist.
namespace Sirenix.Serialization
{
    internal static class SerializationNamespace
    {
    }
}

namespace Sirenix.Serialization.Utilities
{
    internal static class UtilitiesNamespace
    {
    }
}
