using UnityEngine;

/// <summary>
/// The player character: its progress and the skin worn under skinHolder.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    [System.Serializable]
    public class Progress
    {
        public int level;
    }

    public static PlayerMovement instance;

    public Progress progress = new Progress();
    public Transform skinHolder;
    public GameObject currentSkin;

    private void Awake()
    {
        instance = this;
    }

    // The worn copy is replaced by a new copy of skin.
    public void ChangeSkin(GameObject skin)
    {
        if (currentSkin != null)
            Destroy(currentSkin);

        currentSkin = Instantiate(skin, skinHolder);
        currentSkin.name = skin.name;
    }
}
