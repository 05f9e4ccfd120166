/*
 * The last Awake instance becomes Current and holds the starting and challenge tools.
 */
using UnityEngine;

public class UpgradeSystem : MonoBehaviour
{
    public static UpgradeSystem Current;

    public UIToolObject startingTool;
    public UIToolObject challengeTool;

    void Awake()
    {
        Current = this;
    }
}
