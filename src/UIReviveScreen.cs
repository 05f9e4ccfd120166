/*
 * Runs the revive offer. ShowReviveScreen opens the panel with a coin readout and reveals the
 * decline text after 4 s. Revive_Watch mutes the music and pauses that reveal, and Revive_Callback
 * plays the heart animation on unscaled time. CloseReviveScreen then hands control to
 * LevelController to continue or end the run.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIReviveScreen : MonoBehaviour
{
	public CanvasGroup group;

	public Image counterProgressLine;

	public Image counterProgressCenter;

	public RectTransform[] wings;

	public RectTransform heart;

	public TextMeshProUGUI noThanks;

	public TextMeshProUGUI progressText;

	public UIPerfectButton reviveButton;

	public bool revive;

	private Sequence sequence;

	private Tween closeTween;

	public void ShowReviveScreen()
	{
		// The readout caps coins at the cost: with 80 coins and a price of 50 it reads MIN 80 /
		// 150.
		int cost = Skins.Price + 100;
		progressText.text = string.Concat(new object[]
		{
			"MIN ",
			Mathf.Min(Inventory.Coins, cost),
			" / ",
			cost
		});
		group.alpha = 1f;
		group.interactable = true;
		group.blocksRaycasts = true;
		reviveButton.Unlock();
		noThanks.gameObject.SetActive(false);
		// Kept so Revive_Watch can pause the delayed reveal while the video plays.
		this.closeTween = DOVirtual.DelayedCall(4f, delegate()
		{
			noThanks.gameObject.SetActive(true);
			noThanks.alpha = 0f;
			noThanks.DOFade(1f, 0.35f);
		});
	}

	public void Reset()
	{
		heart.localScale = new Vector3(1f, 1f, 1f);
		// A zero-duration tween drops the heart holder to y -900, upside down, ready to fly up in
		// Revive_Callback.
		heart.transform.parent.DOLocalMoveY(-900f, 0f);
		heart.localEulerAngles = new Vector3(0f, 0f, 180f);
		heart.transform.parent.localEulerAngles = new Vector3(0f, 0f, 180f);
		counterProgressCenter.fillAmount = 0f;
		counterProgressLine.gameObject.SetActive(true);
		counterProgressCenter.gameObject.SetActive(true);
	}

	public void Revive_Watch()
	{
		LevelController.Instance.music.volume = 0f;
		this.closeTween.Pause();

        LoggingManager.instance?.LogRewardVideoAd("Revive");
	}

	public void Revive_Callback(bool success)
	{
		Skins.PlayerSkin.regionHeartShield.gameObject.SetActive(success);
		Skins.PlayerSkin.regionHeart.gameObject.SetActive(!success);
		// Unscaled, so it plays while the time scale is slowed. Success waits 0.25 s first, and
		// failure also shrinks the heart to nothing as it rises.
		this.sequence = DOTween.Sequence().SetUpdate(true);
		this.sequence.AppendInterval(success ? 0.25f : 0f);
		this.sequence.Append(heart.transform.parent.DOLocalMoveY(400f, 0.2f));
		this.sequence.Join(heart.transform.parent.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f));
		if (!success)
		{
			this.sequence.Join(heart.DOScale(0f, 0.2f).SetEase(Ease.InBack));
		}
		this.sequence.AppendCallback(delegate ()
		{
			heart.transform.parent.localScale = new Vector3(1f, 1f, 1f);
		});
		counterProgressLine.gameObject.SetActive(false);
		counterProgressCenter.gameObject.SetActive(false);
		this.sequence.AppendInterval(0.285f);
		// The start is floored at 0.05 so the ramp back to normal speed never starts from a
		// stopped clock.
		this.sequence.Append(DOVirtual.Float(Mathf.Max(0.05f, Time.timeScale), 1f, 0.35f, delegate (float x)
		{
			Time.timeScale = x;
		}));
		if (success)
		{
			this.sequence.AppendCallback(delegate ()
			{
				LevelController.Instance.music.volume = 1f;
				this.CloseReviveScreen(false);
			});
		}
		else
		{
			this.sequence.AppendCallback(delegate ()
			{
				this.CloseReviveScreen(true);
			});
		}
	}

	public void CloseReviveScreen(bool gameOver)
	{
		group.alpha = 0f;
		group.interactable = false;
		group.blocksRaycasts = false;
		if (gameOver)
		{
			// Kill(false) stops the sequence without completing it, so its remaining callbacks do
			// not fire; the time scale then returns to 1 on unscaled time.
			this.sequence.Kill(false);
			DOVirtual.Float(Time.timeScale, 1f, 0.35f, delegate (float x)
			{
				Time.timeScale = x;
			}).SetUpdate(true);
			LevelController.Instance.OnKillFromReviveExpired();
		}
		else
		{
			LevelController.Instance.CloseRevive();
		}
	}
}
