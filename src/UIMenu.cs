using UnityEngine;

/// <summary>
/// The menu that holds the upgrade panel and its "upgrade for a video" offer.
/// </summary>
public class UIMenu : MonoBehaviour
{
    public GameObject buyUpgradeADButton;

    public void HideBuyUpgradeAD()
    {
        buyUpgradeADButton.SetActive(false);
    }
}
