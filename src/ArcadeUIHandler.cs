/*
 * Remembers the tool upgrade last picked, in selectedTool, for other code to read.
 */
using UnityEngine;

public class ArcadeUIHandler : MonoBehaviour
{
    public UIToolObject selectedTool;

    public void OnToolUpgradeSelect(UIToolObject tool)
    {
        selectedTool = tool;
    }
}
