using UnityEngine;

/// <summary>
/// Body and face materials by gender and skin colour.
/// </summary>
public class BodyManager : MonoBehaviour
{
    public static BodyManager instance;

    public Material materialWhiteMale;
    public Material materialBlackMale;
    public Material materialWhiteFemale;
    public Material materialBlackFemale;

    // 0 white male, 1 black male, 2 white female, 3 black female.
    public Material[] faceMaterials;

    private void Awake()
    {
        instance = this;
    }
}
