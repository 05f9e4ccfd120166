/*
 * SetText writes to the first TextMeshPro text on this object or its children, inactive ones
 * included.
 */
using TMPro;
using UnityEngine;

public class MonkeyWrench : MonoBehaviour
{
    public void SetText(string text)
    {
        GetComponentInChildren<TMP_Text>(true).text = text;
    }
}
