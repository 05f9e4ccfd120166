using TMPro;
using UnityEngine;

public class UITutorial : MonoBehaviour
{
    // One text per UITutorialType, in its order.
    public string[] texts = { "HIT THE TARGET!" };

    public void ChangeText(UITutorialType type)
    {
        GetComponentInChildren<TMP_Text>(true).text = texts[(int)type];
    }
}
