/*
 * Persists tool indices, unlock flags and per-tool skin flags as one PlayerPrefs string under
 * "Tools". The first read of manager builds a GameObject with this component that survives scene
 * loads, and loads the stored data into it. Later reads return that same instance, and Save writes
 * data back.
 */
using System;
using UnityEngine;

public class SaveHandler : MonoBehaviour
{
    [Serializable]
    public class ToolsData
    {
        public int[] toolIndex;
        public bool[] toolUnlocked;
        public bool[][] toolSkinUnlocked;
    }

    private static SaveHandler instance;

    public static SaveHandler manager
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("SaveHandler").AddComponent<SaveHandler>();
                DontDestroyOnLoad(instance.gameObject);
                instance.Load();
            }
            return instance;
        }
    }

    public ToolsData data = new ToolsData();

    // Saved as "index,index;flags;flags|flags", one flag character a tool or skin.
    public void Save()
    {
        string skins = string.Join("|", Array.ConvertAll(data.toolSkinUnlocked, Flags));
        PlayerPrefs.SetString("Tools", string.Join(",", data.toolIndex) + ";" + Flags(data.toolUnlocked) + ";" + skins);
        PlayerPrefs.Save();
    }

    private void Load()
    {
        string[] parts = PlayerPrefs.GetString("Tools", ";;").Split(';');
        // An empty string splits into one empty piece that int.Parse rejects, so that case is
        // handled first; the default ";;" gives three empty parts.
        data.toolIndex = parts[0].Length == 0 ? new int[0] : Array.ConvertAll(parts[0].Split(','), int.Parse);
        data.toolUnlocked = Flags(parts[1]);
        // The same check keeps an empty part from becoming one tool with no skins; "1|01" gives
        // {{true},{false,true}}.
        data.toolSkinUnlocked = parts[2].Length == 0 ? new bool[0][] : Array.ConvertAll(parts[2].Split('|'), Flags);
    }

    private static string Flags(bool[] flags) => string.Concat(Array.ConvertAll(flags, x => x ? '1' : '0'));
    private static bool[] Flags(string flags) => Array.ConvertAll(flags.ToCharArray(), x => x == '1');
}
