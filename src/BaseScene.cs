/*
 * A scene base class holding rewarded-ad tokens. It can call ShowRewardedVideo by name after a
 * delay, and it can load the scene that follows the active one in build order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseScene : MonoBehaviour
{
	[System.Serializable]
	public class AdsTokens
	{
		public string rewarded_video_placementID;
		public string rewarded_video_IOS;
	}

	public AdsTokens adsTokens;

	protected IEnumerator ShowAdsInDelay(float delay)
	{
		// This calls the method by name on this object. The coroutine ends at once, and the wait
		// belongs to Invoke.
		Invoke("ShowRewardedVideo", delay);
		yield break;
	}

	protected void Loading()
	{
		// The next scene is the active scene's build index plus one.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}
