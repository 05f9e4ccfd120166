using UnityEngine;

public class GrowthPanel : MonoBehaviour
{
    // Brings the panel's tool tiles up to date.
    public void RefreshUITools()
    {
        foreach (UIToolHandler handler in GetComponentsInChildren<UIToolHandler>(true))
        {
            handler.RefreshUI();
        }
    }
}
