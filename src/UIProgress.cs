/*
 * Drives a row of progress points and an optional slider and percentage text. Initialize styles
 * every point by comparing its index with the progress: completed, current, upcoming, or hidden
 * past totalPoints. It also records currentProgress, maxPoints and currentPoint. ProgressToNext
 * reads and advances that state by one step, animating the finished point and the new current one.
 * MoveProgress tweens the slider. Initialize has to run first, because the fraction and percentage
 * maths divide by maxPoints.
 */
using DG.Tweening;
using HyperCasual.Runner;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIProgress : MonoBehaviour
{
    [Serializable]
    public class ProgressPoint
    {
        public Image progressPoint;
        public Image progressPointIcon;
    }

    public List<ProgressPoint> points;
    public Sprite currentSprite, completeSprite;
    public Sprite completeIcon;
    public float completeScale;
    public bool currentPointFadeAnimation;

    public Slider progressSlider;
    public TextMeshProUGUI progressText;

    private ProgressPoint currentPoint;

    private int currentProgress;
    private int maxPoints;

    /// <summary>
    /// Multiplying by 1f forces float division: a progress of 3 out of 5 gives 0.6.
    /// </summary>
    public float CurrentProgress => currentProgress * 1f / maxPoints * 1f;

    private void Reset()
    {
        // Collects every child Image, inactive ones included, except those tagged "Icon". Each
        // becomes a point with no icon, so icons must be assigned by hand afterwards.
        points = GetComponentsInChildren<Image>(true).Where(x => x.gameObject.tag != "Icon").Select(z => new ProgressPoint() { progressPoint = z }).ToList();
    }

    public void Initialize(int progress, int totalPoints, List<Sprite> icons = null)
    {
        currentProgress = progress;
        maxPoints = totalPoints;

        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            // Points are reactivated first, so a later Initialize with a larger total brings back
            // points an earlier call hid.
            point.progressPoint.gameObject.SetActive(true);

            // Only indexes above maxPoints are hidden. With totalPoints 3, indexes 0 through 3
            // stay visible.
            if (i > maxPoints)
            {
                point.progressPoint.gameObject.SetActive(false);
            }
            else if (i < currentProgress)
            {
                // Completed points get the complete sprite at full alpha, and their icon uses size
                // 50 and completeScale.
                point.progressPoint.sprite = completeSprite;
                Images.SetImageAlpha(point.progressPoint.gameObject, 1);

                if (icons != null)
                {
                    point.progressPointIcon.gameObject.SetActive(true);
                    point.progressPointIcon.sprite = icons.Loop(i);
                    point.progressPointIcon.rectTransform.localScale = Vector3.one * completeScale;
                    point.progressPointIcon.rectTransform.sizeDelta = Vector2.one * 50;
                }
            }
            else if (i == currentProgress)
            {
                currentPoint = point;
                // The current point starts at alpha 0.25 and scale 0.7. After a 0.25 s delay it
                // fades in, while the scale grows to 1.25 and then settles back to 1.
                if (currentPointFadeAnimation)
                {
                    point.progressPoint.sprite = currentSprite;
                    Images.SetImageAlpha(point.progressPoint.gameObject, 0.25f);
                    point.progressPoint.rectTransform.localScale = Vector3.one * 0.7f;

                    point.progressPoint.DOFade(1, 0.5f).SetDelay(0.25f);

                    point.progressPoint.rectTransform.DOScale(1.25f, 0.3f).SetEase(Ease.OutSine).OnComplete(() => point.progressPoint.rectTransform.DOScale(1, 0.1f));
                }
                else
                {
                    point.progressPoint.sprite = currentSprite;
                    // Without the fade animation, the current point stays fully transparent at its
                    // normal scale.
                    Images.SetImageAlpha(point.progressPoint.gameObject, 0);
                    point.progressPoint.rectTransform.localScale = Vector3.one * 1;
                }

                if (icons != null)
                {
                    point.progressPointIcon.gameObject.SetActive(true);
                    point.progressPointIcon.sprite = icons.Loop(i);
                    point.progressPointIcon.rectTransform.localScale = Vector3.one * 1f;
                    point.progressPointIcon.rectTransform.sizeDelta = Vector2.one * 30;
                }
            }
            else
            {
                // Upcoming points keep whatever sprite and alpha they had; only their icon is
                // shown, at size 30 like the current one.
                if (icons != null)
                {
                    point.progressPointIcon.gameObject.SetActive(true);
                    point.progressPointIcon.sprite = icons.Loop(i);
                    point.progressPointIcon.rectTransform.localScale = Vector3.one * 1f;
                    point.progressPointIcon.rectTransform.sizeDelta = Vector2.one * 30;
                }
            }
        }

        // Sets the slider to the same fraction as CurrentProgress. In play mode the change is
        // tweened.
        MoveProgress(progress * 1f / maxPoints * 1.0f);
    }

    public void ProgressToNext(bool withSlider = false)
    {
        var targetProgress = currentProgress + 1;

        // Completes the point at the old currentProgress and makes the next one current, so
        // targetProgress must stay below points.Count.
        var targetPoint = points[currentProgress];

        {
            Images.SetImageAlpha(targetPoint.progressPoint.gameObject, 1);

            // Pops the finished point from its present scale to 1.2 over 0.3 s. The completion
            // callback then reads the scale again and eases it back to 1 over 0.15 s.
            DOVirtual.Float(targetPoint.progressPoint.rectTransform.localScale.x, 1.2f, 0.3f, x =>
            {
                targetPoint.progressPoint.rectTransform.localScale = Vector3.one * x;
            }).SetEase(Ease.OutSine).OnComplete(() =>
            DOVirtual.Float(targetPoint.progressPoint.rectTransform.localScale.x, 1f, 0.15f, x =>
            {
                targetPoint.progressPoint.rectTransform.localScale = Vector3.one * x;
            }).SetEase(Ease.Linear));

            if (targetPoint.progressPointIcon != null)
            {
                // The finished point's icon grows to 50, the completed size used in Initialize,
                // while the new current icon goes to 30 below.
                DOVirtual.Float(targetPoint.progressPointIcon.rectTransform.sizeDelta.x, 50, 0.3f, x =>
                {
                    targetPoint.progressPointIcon.rectTransform.sizeDelta = Vector2.one * x;
                });
            }

            if (completeIcon != null)
            {
                if (completeIcon != null)
                    targetPoint.progressPointIcon.gameObject.SetActive(true);

                // When completeIcon is set, it replaces the finished point's icon sprite, fades it
                // in and scales it to completeScale.
                targetPoint.progressPointIcon.sprite = completeIcon;
                targetPoint.progressPointIcon.DOFade(1, 0.3f);
                targetPoint.progressPointIcon.rectTransform.DOScale(completeScale, 0.3f);
            }

            targetPoint.progressPoint.sprite = completeSprite;
            // currentPoint moves to the next point. This is where targetProgress is used as an
            // index.
            currentPoint = points[targetProgress];

            if (currentPointFadeAnimation)
            {
                currentPoint.progressPoint.sprite = currentSprite;
                Images.SetImageAlpha(currentPoint.progressPoint.gameObject, 0.25f);
                currentPoint.progressPoint.rectTransform.localScale = Vector3.one * 0.7f;
                currentPoint.progressPoint.DOFade(1, 0.5f).SetDelay(0.25f);
                currentPoint.progressPoint.rectTransform.DOScale(1.25f, 0.3f).SetEase(Ease.OutSine).OnComplete(() => currentPoint.progressPoint.rectTransform.DOScale(1, 0.1f));
            }
            else
            {
                Images.SetImageAlpha(currentPoint.progressPoint.gameObject, 0);
                currentPoint.progressPoint.rectTransform.localScale = Vector3.one * 1;
            }

            if (currentPoint.progressPointIcon != null)
            {
                DOVirtual.Float(currentPoint.progressPointIcon.rectTransform.sizeDelta.x, 30, 0.3f, x =>
                {
                    currentPoint.progressPointIcon.rectTransform.sizeDelta = Vector2.one * x;
                });
                currentPoint.progressPointIcon.gameObject.SetActive(true);
                currentPoint.progressPointIcon.rectTransform.localScale = Vector3.one * 1f;
            }
        }

        if (withSlider)
        {
            // Percentages use integer division. With maxPoints 3 and currentProgress 1 the count
            // runs from 33 to 66. Reaching 3 gives 100, which shows the completion text instead.
            DOVirtual.Int(currentProgress * 100 / maxPoints, targetProgress * 100 / maxPoints, 0.5f, x =>
            {
                if(x < 100)
                    progressText.text = $"{x}% TO NEXT UPGRADE";
                else
                    progressText.text = $"UPGRADES COMPLETE";
            });
            MoveProgress(targetProgress * 1f / maxPoints * 1.0f);

            Game.audio.JellyMenu1(0);
        }

        // Updated last, so the slider and percentage above start from the old value.
        currentProgress = targetProgress;
    }


    public void MoveProgress(float progress)
    {
        if (progressSlider != null)
        {
            // Outside play mode the value is set directly; during play it is tweened over 0.3 s.
            if (Application.isPlaying)
            {
                DOVirtual.Float(progressSlider.value, progress, 0.3f, x =>
                {
                    progressSlider.value = x;
                });
            }
            else
            {
                progressSlider.value = progress;
            }
        }
    }
}
