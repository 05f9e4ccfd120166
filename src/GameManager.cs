using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The salon's shared game data: the customers' attribute pools and skins, the key and the core
/// the keys and blobs use, and the tool's skin and procedure.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>
    /// The skin textures a canvas or body material takes: a white-skin and a black-skin slot.
    /// </summary>
    [System.Serializable]
    public class MaterialInfo
    {
        public string whiteProperty = "_MainTex";
        public string blackProperty = "_BlackTex";
        public Texture[] whiteTextures;
        public Texture[] blackTextures;

        public void changeTexture(bool white, int textureNumber, Material material)
        {
            material.SetTexture(white ? whiteProperty : blackProperty, white ? whiteTextures[textureNumber] : blackTextures[textureNumber]);
        }
    }

    [System.Serializable]
    public class SkinInfo
    {
        public Skin selected;
    }

    [System.Serializable]
    public class Skin
    {
        public int skinId;
        public Face info;
    }

    [System.Serializable]
    public class Face
    {
        public Sprite face;
    }

    [Header("Customer pools")]
    public List<GameObject> clothes;
    public List<GameObject> accessories;
    public List<GameObject> hair;
    public List<Material> hairMaterials;
    public List<GameObject> lipsMeshes;
    public List<GameObject> eyeTextures;
    public List<Material> browsMat;
    public List<GameObject> glasses;
    public Material dirtMaskMat;

    [Header("Skins")]
    public MaterialInfo materialInfo;
    public Sprite[] skins;
    public SkinInfo whiteInfo;
    public SkinInfo blackInfo;
    public int currentCharacter;
    public int targetedCharacter;
    public CaptureAndBakeCharacter captureAndBakeCharacter;

    [Header("Keys and blobs")]
    public GameObject key;
    public GameCore core;
    public AudioClip bloodSplash;

    [Header("Tools")]
    public int CurrentSkinIndex;
    public Level.ProcedureType currentProcedure;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The tool reached a key: the key is taken and the game moves on to the next procedure.
    /// </summary>
    public void ToolTransition(KeyTarget target)
    {
        target.gameObject.SetActive(false);
        Destroy(target.gameObject);
        currentProcedure++;
    }
}
