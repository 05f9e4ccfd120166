// Stand-in for the project's Firebase Remote Config holder: the default skin prefab, set by the host (null until then).
using UnityEngine;

public static class FirebaseRemoteConfig
{
    public static GameObject defaultSkin;
}
