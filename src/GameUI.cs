using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The level as the procedures report to it: the fungus counter and its finish.
/// </summary>
public class GameUI : Level
{
    public TextMeshProUGUI fungusText;
    public GameObject fungusComplete;

    public void FungusFall()
    {
        fungusText.transform.DOKill(true);
        fungusText.transform.DOPunchScale(Vector3.one * 0.2f, 0.2f);
    }

    public void FungusGeneration(int remaining)
    {
        fungusText.text = remaining.ToString();
    }

    public void FungusFinish()
    {
        fungusText.gameObject.SetActive(false);
        fungusComplete.SetActive(true);
    }
}
