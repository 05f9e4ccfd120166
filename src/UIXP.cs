/*
 * Shows rank progress on a slider with 100 XP per rank. Initialize sets the rank and bar. SetXP
 * waits, fills the bar, moves up a rank each time the bar overflows, and stores the final rank in
 * progress.xpBoost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public partial class UIXP : MonoBehaviour
{
    [System.Serializable]
    public class RanksData
    {
        public float RankXP;
        public float RankXPBonus;
    }

    public int currentRank;

    public OnLevelUP onLevelUP;

    public Slider slider;

    public TextMeshProUGUI currentLevelText;

    public TextMeshProUGUI nextLevelText;

    public TextMeshProUGUI rankXPText;

    public void Initialize(float myXP, int myRank)
    {
        gameObject.SetActive(true);
        currentRank = myRank;
        
        currentLevelText.text = currentRank.ToString();
        nextLevelText.text = (currentRank + 1).ToString();

        slider.maxValue = 100;
        // Slider clamps the value to its range, so XP above 100 shows as full.
        slider.value = myXP;

        rankXPText.text = ((int)myXP).ToString() + "/" + "100";
    }

    public void SetXP(float XP, float delay)
    {
        StartCoroutine(LevelUP(XP, delay));
    }

    public IEnumerator LevelUP(float AddXP, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Example: slider at 80 plus 50 gives 130. One pass brings value to 30 and AddXP to 30,
        // then the rank goes up and the slider resets, and the final add shows 30.
        float value = slider.value + AddXP;

        float maxRankXP = 100;

        while (value >= maxRankXP)
        {
            value -= maxRankXP;

            AddXP -= maxRankXP - slider.value;
            maxRankXP = 100;
            // Waits half a second before each rank-up.
            yield return new WaitForSeconds(0.5f);

            slider.maxValue = maxRankXP;
            slider.value = 0;

            currentRank++;

            currentLevelText.text = currentRank.ToString();
            nextLevelText.text = (currentRank + 1).ToString();

            rankXPText.text = ((int)slider.value).ToString() + "/" + ((int)maxRankXP).ToString();
        }

        slider.value += AddXP;
        rankXPText.text = ((int)slider.value).ToString() + "/" + ((int)maxRankXP).ToString();
        UISave.instance.progress.xpBoost = currentRank;
    }
}
