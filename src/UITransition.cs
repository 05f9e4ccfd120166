using DG.Tweening;
using UnityEngine;

public class UITransition : MonoBehaviour
{
    public static UITransition Instance;

    public GameObject interstitialPopup;

    void Awake()
    {
        Instance = this;
    }

    public void ShowInterstitialPopup(bool show)
    {
        interstitialPopup.SetActive(show);
    }

    /// <summary>
    /// Back to the salon: the chest room closes and the UI camera rig returns to x = 0, behind the
    /// black fade when fade is set.
    /// </summary>
    public void Home(bool fade)
    {
        if (fade) UIManager.instance.FadeInAndOut();

        DOVirtual.DelayedCall(fade ? 0.2f : 0, () =>
        {
            UIManager.instance.chestRoom.chestRoomGroup.gameObject.SetActive(false);
            UIManager.instance.uiCamera.transform.parent.DOKill();
            UIManager.instance.uiCamera.transform.parent.position = Vector3.zero;
        });
    }
}
