/*
 * Holds one tool as an asset, with its list of skins, the selected skin, the unlock day and the
 * lock flags. Each skin has a back-reference to its tool that is not serialized, so Initialize
 * must run before GetID or GetSkinID is used. Unlocking a skin by index or by name marks it
 * unlocked and selects it. It also unlocks the tool and sets newSkins, appends the tool name once
 * to a comma-separated PlayerPrefs list, and raises onSkinUnlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenu()]
public class UIToolObject : ScriptableObject
{

    [Serializable]
    public class UISkinInfo : ISkin
    {
        public GameObject toolPreview;
        public string skinName;
        public Sprite icon;
        public Sprite lockedIcon;
        public bool unlocked;
        /// <summary>
        /// This field is not saved with the asset and stays null until Initialize assigns it.
        /// </summary>
        [NonSerialized] public UIToolObject tool;

        public string GetID() => tool.name;
        /// <summary>
        /// Returns this skin's position in its tool's list, or -1 if the list doesn't hold this
        /// instance.
        /// </summary>
        public int GetSkinID() => tool.toolUpgrades.IndexOf(this);

        public void UnlockSkin(bool _unlocked)
        {
            unlocked = _unlocked;
        }

        public string GetSkinName()
        {
            return skinName;
        }

        public Sprite GetSkinIcon()
        {
            return icon;
        }
        public GameObject GetSkinPreview()
        {
            return toolPreview;
        }
        
    }

    public int currentTool;
    public int unlockDay;
    public bool newSkins;
    public bool unlocked;

    public Action onSkinUnlock;

    public int index; // The tool's place in the tools list
    public Animator info;
    public Mesh mesh;

    public List<UISkinInfo> toolUpgrades;

    public UISkinInfo GetActualInfo()
    {
        // Returns null while the tool is locked, and otherwise needs currentTool to be a valid
        // skin index.
        if ( !unlocked )
            return null;

        return toolUpgrades[currentTool];
    }

    public void UnlockSkin(int toolIndex)
    {
        // An out-of-range index, or a skin that is already unlocked, changes nothing, so the
        // selection stays and no event fires.
        if ( toolIndex >= toolUpgrades.Count || toolIndex < 0 )
            return;
        
        if ( toolUpgrades[toolIndex].unlocked )
            return;

        toolUpgrades[toolIndex].UnlockSkin(true);
        SelectTool(toolIndex);

        unlocked = true;
        newSkins = true;

        // The list grows as "Saw," then "Saw,Drill,", and a tool is added only if its name isn't
        // already found in the stored string.
        if ( !PlayerPrefs.GetString("UnlockedTools", "").Contains(name) )
            PlayerPrefs.SetString("UnlockedTools", PlayerPrefs.GetString("UnlockedTools", String.Empty) + name + ",");

        if ( onSkinUnlock != null )
            onSkinUnlock.Invoke();
    }

    public void UnlockSkin(string skinName)
    {
        // An unknown name gives a null skin, IndexOf returns -1 and the method returns at the
        // range check.
        UISkinInfo skinInfo = toolUpgrades.Where(x=>x.skinName == skinName).FirstOrDefault();
        int toolIndex = toolUpgrades.IndexOf(skinInfo);
        if ( toolIndex >= toolUpgrades.Count || toolIndex < 0 )
            return;
        
        if ( toolUpgrades[toolIndex].unlocked )
            return;

        toolUpgrades[toolIndex].UnlockSkin(true);
        SelectTool(toolIndex);

        unlocked = true;
        newSkins = true;

        if ( !PlayerPrefs.GetString("UnlockedTools", "").Contains(name) )
            PlayerPrefs.SetString("UnlockedTools", PlayerPrefs.GetString("UnlockedTools", String.Empty) + name + ",");

        if ( onSkinUnlock != null )
            onSkinUnlock.Invoke();
    }

    // Each skin knows its tool.
    public void Initialize()
    {
        foreach (UISkinInfo skin in toolUpgrades)
        {
            skin.tool = this;
        }
    }

    public UISkinInfo GetSkin(string skinName)
    {
        return toolUpgrades.FirstOrDefault(x => x.skinName == skinName);
    }

    // A random skin whose name is not banned, or null when none is left.
    public UISkinInfo GetRandomSkin(List<string> banned)
    {
        // A null banned list allows every skin. With three skins and one banned, Range picks index
        // 0 or 1 of the two left, since its upper bound is exclusive.
        List<UISkinInfo> free = toolUpgrades.FindAll(x => banned == null || !banned.Contains(x.skinName));
        return free.Count > 0 ? free[UnityEngine.Random.Range(0, free.Count)] : null;
    }

    public void SelectTool(int toolIndex)
    {
        // This only stores the index, and GetActualInfo later reads it back.
        currentTool = toolIndex;
    }

}
