using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade of the upgrade panel. Run pops it in when the panel shows.
/// </summary>
public class UIUpgradeSlot : MonoBehaviour
{
    public int upgradeValue;

    public TextMeshProUGUI priceText;
    public TextMeshProUGUI videoPriceText;
    public TextMeshProUGUI videoNameText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI levelText;
    public Image image;
    public GameObject completeSlot;

    public void Run()
    {
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }
}
