/*
 * A ScriptableObject asset that holds game tuning data: debug flags, per-day difficulty tables,
 * character attribute pools, unlock entries, UI tools, stage textures, animation curves and camera
 * presets. GetActualSettings picks the difficulty entry whose inclusive stage range contains a
 * given day. When no day is given, it uses the "Day" value stored in PlayerPrefs. GetSettings
 * returns the instance that Game.main holds, so Game.main must be assigned before it is called.
 */
using System.Collections.Generic;
using UnityEngine;
using HyperCasual.Runner;

namespace HyperCasual.Core
{
    [CreateAssetMenu]
    public class Settings : ScriptableObject
    {
        [Header("Debug")]
        public bool debug;
        public bool unlockTools;

        [Header("General Settings")]
        public List<DifficultySettings> daysBalanceTable;
    
        public List<Level.ProcedureType> maleProcedures;
        public List<Level.ProcedureType> femaleProcedures;

        public List<Color> maleAvailableMaskColors;
        public List<Color> femaleAvailableMaskColors;
    
        public int daysToGenerate;
        public int malesInDay;
        public int blacksInDay;

        [Header("Procedures")]
        public CharacterAttribute[] age;
        public CharacterAttribute[] hair;
        public CharacterAttribute[] hairColors;

        public CharacterAttribute[] dress;
        public CharacterAttribute[] dressColor;

        public CharacterAttribute[] boysWear;
        public CharacterAttribute[] boysHair;
        public CharacterAttribute[] boysBeards;

        public CharacterAttribute[] browsColors;
        public CharacterAttribute[] lipsColors;
        public CharacterAttribute[] eyesTextures;
        public CharacterAttribute[] accessory;

        [Header("Items Lockers")]
        public List<UnlockProcedure> proceduresToUnlock;

        [Header("Tools Ui")]
        public List<UIToolObject> UITools;

        [Header("Items Assets")]
        public Texture[] skinTextures;

        [Header("Stage Settings")]
        public StageStyle[] styles;

        public List<GameObject> skins;
    
        /// <summary>
        /// Scans daysBalanceTable in list order and returns the first entry whose stages.x to
        /// stages.y range holds the stage, with both bounds inclusive. For example, with ranges 1-3
        /// and 3-5, stage 3 returns the 1-3 entry. If the table is empty or no range matches, it
        /// logs an error and returns null, so callers must handle null.
        /// </summary>
        public DifficultySettings GetActualSettings(int stage)
        {
            for (int i = 0; i < daysBalanceTable.Count; i++)
            {
                DifficultySettings settings = daysBalanceTable[i];
                if (stage < settings.stages.x || stage > settings.stages.y)
                    continue;

                return settings;
            }
        
            Debug.LogError("There is no tach stage!");
            return null;
        }

        public DifficultySettings GetActualSettings()
        {
            // Falls back to day 1 when no "Day" key has been saved yet.
            int stage = PlayerPrefs.GetInt("Day", 1);
            return GetActualSettings(stage);
        }

        public AnimationCurve sizeUpCurve;
        public AnimationCurve SlowMotionCurve;
        public AnimationCurve magnetCurve;
        public AnimationCurve launchCurve;

        public List<CameraPreset> presets;

        [System.Serializable]
        public class DifficultySettings
        {
            /// <summary>
            /// x is the first stage and y is the last stage this entry covers, both inclusive as
            /// GetActualSettings reads them.
            /// </summary>
            public Vector2Int stages;

            /// <summary>
            /// Formats the range as text; for example, stages (4, 7) gives "4 - 7".
            /// </summary>
            private string title => $"{stages.x} - {stages.y}";
            public Color boyMaskColors;
            public Color girlMaskColors;
        
            public List<CharacterDifficult> characters;

            [System.Serializable]
            public class CharacterDifficult
            {
                public bool boy;
                public bool black;
                public bool key;
                public bool gift;
                public bool skin;
            
                public List<Level.ProcedureType> procedures;
            }
        }
    
        [System.Serializable]
        public class StageStyle
        {
            public Texture ground;
            public Texture finalGround;
        }
    
        [System.Serializable]
        public class UnlockProcedure
        {
            public string unlockName;
            public string toolName;
            public Level.ProcedureType procedure;
            public Sprite image;
            public Sprite lockedImage;
            public GameObject preview;
            public int proceduresToUnlock;
        }

        [System.Serializable]
        public class CameraPreset
        {
            public Vector3 position;
            public Vector3 feverModeCamera;
            public Vector3 rotation;
        }

        public static Settings GetSettings()
        {
            // Throws if Game.main is null at the time of the call.
            return Game.main.settings;
        }
    }
}
