/*
 * Declares the inspector-set state of a roulette reward screen: a stage enum, references to wheel,
 * lucky-box, flash and treasure UI elements, animation curves, and fields for a spin's result and
 * the treasure lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public partial class UIRoulette : SerializedMonoBehaviour
{
	/// <summary>
	/// Four stages the screen can be in, with window holding the current one.
	/// </summary>
	public enum RouletteWindow
	{
		Ready,
		LuckyBox,
		Roulette,
		Treasure
	}

	public UIRoulette.RouletteWindow window;
	public List<UIFortuneWheel.WheelTreasure> treasures;
	/// <summary>
	/// Unity alone does not serialize ObservableCollection; the Odin SerializedMonoBehaviour base
	/// lets it be set in the inspector.
	/// </summary>
	public ObservableCollection<Image> slots;
	public RectTransform[] treasureElements;
	public RectTransform Roulette;
	public CanvasGroup Wheel;
	public Image treasureIcon;
	public Image treasureBackground;
	public CanvasGroup treasureFrame;
	public RectTransform treasureEffect;
	public GameObject rouleteGroup;
	public GameObject luckyBoxGroup;
	public Transform luckyBox3D;
	public Image flash;
	public RectTransform tapToOpen;
	public AnimationCurve flashCurve;
	public AnimationCurve spinCurve;
	public string bannedTreasures;
	public OnDropEvent onDrop;
	public float lastSpin;
	public int lastItem;
	public UIFortuneWheel.WheelTreasure treasureWin;
	public int treasureValue;
	public List<UIFortuneWheel.WheelTreasure> treasuresForLoot;
}
