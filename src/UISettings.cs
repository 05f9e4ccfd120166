/*
 * Settings screen state: music, sound and haptic flags, their toggles, a panel and a restore
 * button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISettings : UIScreen
{
	public RectTransform panel;
	public GameObject restoreButton;
	public bool musicOn;
	public bool soundsOn;
	public bool hapticOn;
	public Toggle musicToggle;
	public Toggle soundToggle;
	public Toggle hapticToggle;
}
