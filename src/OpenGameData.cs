/*
 * Holds consent and debug values as strings wrapped in Parameter, plus the current place and the
 * no-ads price text, shared through Instance, which Awake sets.
 */
using UnityEngine;

public class OpenGameData : MonoBehaviour
{
	[System.Serializable]
	public class Parameter
	{
		public string value;
	}

	public static OpenGameData Instance;

	public Parameter GDPRConsent;
	public Parameter ccpaconsent;
	public Parameter ageRestricted;
	public Parameter DebugLog;
	public string current_place;
	public string noAdsPrice;

	private void Awake()
	{
		Instance = this;
	}
}
