using UnityEngine;

/// <summary>
/// What a skin exposes: a string id, a number id, a name, an icon sprite and a preview object.
/// </summary>
public interface ISkin
{
    string GetID();
    int GetSkinID();
    string GetSkinName();
    Sprite GetSkinIcon();
    GameObject GetSkinPreview();
}
