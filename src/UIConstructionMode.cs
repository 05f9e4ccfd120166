/*
 * Keeps the tool last passed to OnToolUpgradeSelect as selectedTool.
 */
using UnityEngine;

public class UIConstructionMode : MonoBehaviour
{
    public UIToolObject selectedTool;

    public void OnToolUpgradeSelect(UIToolObject tool)
    {
        selectedTool = tool;
    }
}
