/*
 * Runs UI animations: coins that fly from one rect to another, a single object that flies in three
 * stages, and a number that counts up in a text label. Each coin and object is a copy of the
 * UICoin prefab placed under this object's parent, moved with DOTween and destroyed when its last
 * tween completes. The static instance is assigned in Awake, so callers that run before Awake see
 * no instance. SwitchToRectTransform turns a rect's world position into an anchored position,
 * using the main canvas scale factor.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UIScratchOff;
using static UnityEngine.GraphicsBuffer;

public class UIEffects : MonoBehaviour
{
    public static UIEffects instance;

    [SerializeField]
    public GameObject UICoin;

    private void Awake()
    {
        instance = this;
    }


    public void FlyCoins(RectTransform startRect, RectTransform endRect, int coinsCount, float duration,
        Sprite customSprite = null, float midPoint = 0.1f, Vector3? middleOffset = null, float startOffset = 0, float manualRotation = 0f)
    {
        // Returns at once. The coins then spawn one by one over the following frames.
        StartCoroutine(LaunchCoinsCoroutine(startRect, endRect, coinsCount, duration, midPoint, customSprite, middleOffset, startOffset, manualRotation));
    }

    private IEnumerator LaunchCoinsCoroutine(RectTransform startRect, RectTransform endRect, int coinsCount, float duration, float midPoint,
        Sprite customSprite, Vector3? middleOffset, float startOffset, float manualRotation)
    {
        // SwitchToRectTransform subtracts half of the source's localScale. The scale is set to one
        // for that call and restored straight after.
        Vector3 endRectScale = endRect.localScale;
        endRect.localScale = Vector3.one;
        Vector2 endRelativePos = SwitchToRectTransform(endRect, transform.parent.GetComponent<RectTransform>());
        endRect.localScale = endRectScale;

        System.Random r = new System.Random();
        for (int i = 0; i < coinsCount; i++)
        {
            RectTransform newCoin = Instantiate(UICoin, transform.parent).GetComponent<RectTransform>();

            if (customSprite != null)
                newCoin.GetComponent<Image>().sprite = customSprite;
            
            // Each copy gets a random spin of 0 to 360 degrees around z.
            newCoin.localRotation = Quaternion.Euler(0, 0, 360f * (float)r.NextDouble());
            // Zero offsets make the copy's edges sit on its anchors.
            newCoin.offsetMax = Vector2.zero;
            newCoin.offsetMin = Vector2.zero;

            // Only the copy's anchoredPosition is set here, taken from the start rect.
            SwitchToRectTransform(startRect, newCoin);
            
            // The move lasts the whole duration, and the shrink fills its last 40%, from 0.6 to
            // 1.0 of the duration. The coin therefore vanishes just as it arrives and is then
            // destroyed.
            newCoin.DOMove(endRect.position, duration).SetEase(Ease.InBack);
            newCoin.DOScale(0f, duration * 0.4f).SetEase(Ease.InBack).SetDelay(duration * 0.6f).OnComplete(() => 
                Destroy(newCoin.gameObject));

            // Coins spawn every duration / (2 × count). For example, 5 coins over 1 s launch 0.1 s
            // apart, and the last one starts at 0.4 s. A count of 0 spawns nothing.
            yield return new WaitForSeconds(duration / (coinsCount > 1 ? coinsCount * 2 : 1));
        }
    }

    public void FlyObject(RectTransform endRect, float duration, Sprite sprite, Vector2 startPos, float manualRotation = 0f)
    {
        Vector3 endRectScale = endRect.localScale;
        endRect.localScale = Vector3.one;
        Vector2 endRelativePos = SwitchToRectTransform(endRect, transform.parent.GetComponent<RectTransform>());
        endRect.localScale = endRectScale;

        System.Random r = new System.Random();
    
        RectTransform newObject = Instantiate(UICoin, transform.parent).GetComponent<RectTransform>();
        // The copy starts at the end rect's world position and is sent to startPos in the first
        // stage.
        newObject.position = endRect.position;
        
        newObject.localRotation = Quaternion.Euler(0, 0, 360f * (float)r.NextDouble());
        newObject.offsetMax = Vector2.zero;
        newObject.offsetMin = Vector2.zero;
        
        // The three stages take one third, two thirds and one sixth of the duration. For example,
        // a duration of 3 gives 1 s out to startPos, 2 s to the end rect, and 0.5 s to shrink,
        // which makes 3.5 s in all.
        newObject.DOAnchorPos(startPos, duration/3).SetEase(Ease.InBack).OnComplete(() =>
        {
            newObject.DOAnchorPos(endRelativePos, 2 * (duration/3)).SetEase(Ease.InQuint).OnComplete(() =>
            {
                newObject.DOScale(0f, (duration / 3) / 2).SetEase(Ease.InBack).OnComplete(() =>
                {
                    Destroy(newObject.gameObject);
                });
            });
        });
    }

    /// <summary>
    /// The result is from's world position minus half its local scale, times the canvas scale
    /// factor, multiplied component by component by (width, height − 80), then times the scale
    /// factor again. It is written to to.anchoredPosition and also returned, and FlyObject uses it
    /// as the final target.
    /// </summary>
    public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to)
    {
        Vector2 anchorPos = new Vector2(from.rect.width, from.rect.height - 80);
        Vector2 fromPos = Vector2.Scale(Utils.GetMainCanvas().scaleFactor * (from.transform.position -
            from.transform.localScale / 2), anchorPos);
        Vector2 pivot = Vector2.Scale(to.pivot, to.rect.size);
        Vector2 endPosition = fromPos * Utils.GetMainCanvas().scaleFactor;
        to.anchoredPosition = endPosition;
        return endPosition;
    }

    public void TextCounter(TextMeshProUGUI text, int from, int to, float time = 1f, string additionalText = "")
    {
        StartCoroutine(TextCounterCoroutine(text, from, to, time, additionalText));
    }

    private IEnumerator TextCounterCoroutine(TextMeshProUGUI text, int from, int to, float time = 1f, string additionalText = "")
    {
        int number = from;
        // The step assumes 60 ticks per second over the given time. For example, 0 to 30 in 1 s
        // gives 0.5 per tick.
        float step = (to - from) / (time * 60);

        float counter = time * 60;
        // If time is zero or less to begin with, the loop never runs and the text stays unchanged.
        while (time > 0)
        {
            time -= Time.deltaTime;

            // Time goes down by a full frame delta, but each pass waits only half of it.
            yield return new WaitForSeconds(Time.deltaTime / 2);

            // The loop runs on elapsed time, but the value changes only while counter ≥ 0. The
            // tick where counter reaches zero, or where the time runs out first below 60 fps,
            // snaps to the exact target.
            counter--;

            if (counter >= 0f)
            {
                if (counter == 0 || time <= 0)
                    number = to;
                else
                    number += from > to ? (int)Mathf.Floor(step) : (int)Mathf.Ceil(step);

                text.text = number + additionalText;
                // Rebuilds the text mesh right away, so the new number shows this frame.
                text.ForceMeshUpdate();
            }
        }
    }
}
