using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
	private void Start()
	{
	}

	private IEnumerator LoadingCoroutine()
	{
		return null;
	}

	public void GDPRLinks()
	{
	}

	public void ShowGDPR()
	{
	}

	public void AgreeGDPR()
	{
	}

	public Slider loadingSlider;
	/// <summary>
	/// CanvasGroup alpha and raycast blocking apply to every child of the consent panel at once.
	/// </summary>
	public CanvasGroup gdpr;
	private bool waitForGdpr;
	public float timeOut;
}
