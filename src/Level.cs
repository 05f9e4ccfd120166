/*
 * Holds the scene references for a level built around a sequence of procedures: characters and
 * their prefabs, camera, room and chair animators, lighting, and one manager component per
 * procedure kind. Other scripts reach it through the static instance that Awake assigns.
 * GetAnimation looks up a clip by name from the animations array. ProcedureType names the
 * procedure kinds, and ProcedureEnvironmentSettings bundles the camera, lighting, gravity,
 * character and brush setup that belongs to one procedure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Level : MonoBehaviour
{
	private void Awake()
	{
		// Set in Awake so that scripts reading Level.instance in their Start already see it; if
		// several Level components exist, the last one to wake wins.
		instance = this;
	}

	private void Start()
	{
	}

	public void InitializeLevel()
	{
	}

	public void StartDay()
	{
	}

	public void Intro()
	{
	}

	public void OutIntro()
	{
	}

	public void SitOnChair(bool playInstant)
	{
	}

	private IEnumerator SitOnChairCoroutine(bool playInstant)
	{
		return null;
	}

	public void InitCharacter(Character character)
	{
	}

	public void AddCharacter(Vector3? targetPosition = null)
	{
	}

	public void ChangeEnvironment(ProcedureEnvironmentSettings settings, Vector3 cameraLocalPosition, Vector3 cameraLocalEuler, Action onFadeOut)
	{
	}

	public void StartProcedure()
	{
	}

	public void FinishProcedure(GameObject procedureObject, Action onProcedureChanged)
	{
	}

	public void ClearAllPaint()
	{
	}

	public void FinishCharacter()
	{
	}

	private IEnumerator FinishCharacterCoroutine()
	{
		return null;
	}

	public void FinishDay()
	{
	}

	public void RandomizeDifficulty()
	{
	}

	public AnimationClip[] animations;

	public AnimationClip GetAnimation(string animationName)
	{
		// Returns the first clip whose name matches exactly, or null when none does; a null
		// animations array makes Array.Find throw.
		return Array.Find(animations, x => x.name == animationName);
	}

	public static Level instance;
	public Character girlPrefab;
	public Character boyPrefab;
	public Character currentCharacter;
	public Character[] backgroundCharacters;
	public ProcedureEnvironmentSettings enterZoneSettings;
	public Light currentLight;
	public Animator cameraAnim;
	public Animator roomAnim;
	public Animator chairAnim;
	public Transform spawnSpot;
	public Shave shaveManager;
	public Makeup makeupManager;
	public Makeup makeupBoyManager;
	public Makeup footMaskManager;
	public Blobs faceBlobsManager;
	public Blobs faceBlobsBoyManager;
	public Blobs footBlobsManager;
	public Wax waxManager;
	public Fungus fungusManager;
	public ShaveBeard beardShaveManager;
	public ShaveBeard beardShaveGirl;
	public Callus footCallusManager;
	public ShaveBrows shaveBrowsGirl;
	public ShaveBrows shaveBrowsBoy;
	public int currentProcedure;
	public int proceduresCount;
	private bool footProcedure;
	/// <summary>
	/// Static, so the value belongs to the class and outlives any single Level instance.
	/// </summary>
	public static float levelStartTimeStamp;
	/// <summary>
	/// The field stays public and serialized but is hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public GameObject lastProcedure;
	/// <summary>
	/// Values count from zero in declaration order, so Shave is 0 and Makeup is 14; reordering the
	/// members changes any stored integers.
	/// </summary>
	public enum ProcedureType
	{
		Shave,
		FaceBlobs,
		Brows,
		FaceMask,
		Lips,
		Wax,
		FootBlobs,
		FootMask,
		FootFungus,
		ShaveBeard,
		FootCallus,
		FootCallusSecondLayer,
		ShaveBrows,
		Glasses,
		Makeup
	}

	/// <summary>
	/// Serializable lets Unity edit and save these inline, as with enterZoneSettings; the Action
	/// field is not serialized, so it can only be assigned at runtime.
	/// </summary>
	[Serializable]
	public class ProcedureEnvironmentSettings
	{
		public bool orthographic;
		public float orthographicSize;
		public float fieldOfView;
		public Vector3 lightingDirection;
		public float lightingIntensity;
		public Vector3 gravity;
		public Character character;
		public Collider characterFrontArea;
		public GameObject[] brushes;
		public GameObject environmentItem;
		public Action OnProcedureFinish;
	}
}
