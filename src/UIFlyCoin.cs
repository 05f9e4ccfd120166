/*
 * Sends coin images across the screen with DOTween and removes each copy once it lands. FlyCoins
 * moves a single copy and credits the coins only on landing. Fly starts a coroutine that releases
 * count copies one at a time, spaced by animationCurve, and calls onComplete after the last one
 * lands.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HyperCasual.Runner;

public class UIFlyCoin : MonoBehaviour 
{
    public Image image;
    public AnimationCurve animationCurve;

    public void FlyCoins(int coins) 
    {
        // Screen.width * 2 / 3 is integer arithmetic, so the remainder is dropped: a width of 1000
        // gives 666, and the target sits that far left of this object's x.
        float targetX = transform.position.x - Screen.width * 2 / 3;
        float targetY = transform.position.y - Screen.height * 2 / 3;

        Image coinImage = Instantiate(image, image.transform.parent);

        coinImage.gameObject.SetActive(true);
        coinImage.rectTransform.anchoredPosition = new Vector2(0, 0);

        coinImage.rectTransform.DOAnchorPos(new Vector2(targetX, targetY), 1).OnComplete(() => 
        {
            GameObject.Destroy(coinImage.gameObject);
            GameObject.Destroy(coinImage);
            // The coins and the ping are applied only in the completion callback, so the total
            // changes when the copy arrives, not when it sets off.
            Game.data.coins += coins;
            Game.audio.CoinPing(0);
        });
    }

    // Only the flight: copies leave one after another, animationCurve giving each wait, and
    // onComplete runs when the last one lands.
    public void Fly(int count, Vector3 target, System.Action onComplete = null)
    {
        StartCoroutine(FlyCoroutine(count, target, onComplete));
    }

    private IEnumerator FlyCoroutine(int count, Vector3 target, System.Action onComplete)
    {
        for (int i = 0; i < count; i++)
        {
            // The wait before copy i is the curve sampled at i / count. With count 4 the samples
            // are 0, 0.25, 0.5 and 0.75, and the curve's value at 1 is never used.
            yield return new WaitForSeconds(animationCurve.Evaluate((float)i / count));

            Image coinImage = Instantiate(image, image.transform.parent);
            coinImage.gameObject.SetActive(true);
            // Computed per iteration, so only the final copy's landing invokes onComplete. With
            // count 0 the loop never runs and onComplete is never called.
            bool last = i == count - 1;

            coinImage.transform.DOMove(target, 1).OnComplete(() =>
            {
                GameObject.Destroy(coinImage.gameObject);
                if (last)
                    onComplete?.Invoke();
            });
        }
    }
}
