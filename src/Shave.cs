using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hospital;
using Lofelt.NiceVibrations;

public class Shave : Procedure
{
    /// <summary>
    /// Complete Shaving Procedure class,
    /// general settings of the procedure are set on this class.
    /// </summary>

    /// <summary>
    /// Environment settings of the shaving zone
    /// </summary>
    public Level.ProcedureEnvironmentSettings shaveZoneSettings;

    /// <summary>
    /// Canvas handler reference for progress bar
    /// </summary>
    public CanvasHandler canvas;

    /// <summary>
    /// Shave tool script component
    /// </summary>
    public ToolHandler shaveTool;

    /// <summary>
    /// Hair falling and removing shaving soap is not instant,
    /// so i need to know the fall time to wait until objects get destroy correctly.
    /// </summary>
    public float hairFallTime;

    /// <summary>
    /// Gravity settings of fallen hairs
    /// </summary>
    public float gravity;

    /// <summary>
    /// Number of hair groups thats will be generated
    /// </summary>
    public int hairGroupsCount;

    /// <summary>
    /// Prefab object reference for hair generation.
    /// </summary>
    public GameObject hairPrefab;

    /// <summary>
    /// Hair spawn transforms reference
    /// </summary>
    public List<Transform> hairSpawnPoints;

    /// <summary>
    /// Tool handler reference of the shave tool
    /// </summary>
    [HideInInspector]
    public ToolHandler currentTool;

    /// <summary>
    /// Move direction of shave tool while a moving
    /// </summary>
    [HideInInspector]
    public Vector3 moveDirection;

    /// <summary>
    /// Movement boolean flag
    /// </summary>
    [HideInInspector]
    public bool isMoving;

    /// <summary>
    /// Shave soap hairs placed in hierarchy stored in this list
    /// </summary>
    [HideInInspector]
    public List<Transform> remainHairs;

    /// <summary>
    /// Each hair is a group, so destroying procedure can be more faster.
    /// </summary>
    [HideInInspector]
    public List<GameObject> hairGroups;

    /// <summary>
    /// Procedure state is stored in this boolean flag, 
    /// turning it off means procedure completed destroyed
    /// </summary>
    [HideInInspector]
    public bool isOn;

    /// <summary>
    /// Last sound playing time for destroy shave soap
    /// </summary>
    public float lastSoundTime;

    [System.Serializable]
    public class ToolBall
    {
        public GameObject ballPrefab;
    }

    public bool IsSample;
    public Transform shaveCanvas;
    public MapUI joyStick;
    public Camera shaveCamera;
    public Vector3[] shavePoints;
    public List<GameObject> beards;
    public string checkPointName;
    public string remainCheckPointName;
    public List<ToolBall> currentToolBalls;
    public List<Transform> points;
    public Transform currentBall;
    public Slider speedSlider;
    public TransferTarget foot;
    public Text dialogText;

    [HideInInspector]
    public bool isPlaying;
    [HideInInspector]
    public Vector3 oldHandlePos, currentBallPosition;
    [HideInInspector]
    public Transform currentHair;
    [HideInInspector]
    public int currentIndex, currentCoveredPoint;

    /// <summary>
    /// Shows the message for the given seconds, then hides it and runs onClose.
    /// </summary>
    public void ShowDialog(string message, int seconds, System.Action onClose)
    {
        dialogText.text = message;
        dialogText.gameObject.SetActive(true);

        DOVirtual.DelayedCall(seconds, delegate ()
        {
            dialogText.gameObject.SetActive(false);
            onClose?.Invoke();
        }, false);
    }

    /// <summary>
    /// Movement of shave tool in a 3D space
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (currentTool != null)
        {
            if (isMoving)
            {
                // Translate uses the holder's local axes; inside FixedUpdate, Time.deltaTime is
                // the fixed step, so with sensitivity 1, game speed 1 and a 0.02 s step, a full
                // (1, 0) input moves 2 × 0.02 = 0.04 units per step.
                toolHolder.transform.Translate(new Vector3(moveDirection.x, moveDirection.y, 0) * 2f *
                                               PublicValues.analogSensitivity * Time.deltaTime * Settings.gameSpeed);
            }

            toolHolder.transform.position = limiter.ClampPosition(toolHolder.transform.position, new Vector3(-100f, -100f, -100f), new Vector3(100f, 100f, 100f));
            toolHolder.transform.localPosition = limiter.ClampPosition(toolHolder.transform.localPosition, new Vector3(-100f, -100f, -100f),
                new Vector3(100f, 100f, 100f));
            // Local z is forced back to 0 after every step so the tool stays on the holder's
            // parent plane and moves only in x and y.
            toolHolder.transform.localPosition =
                new Vector3(toolHolder.transform.localPosition.x, toolHolder.transform.localPosition.y, 0);
        }
    }

    /// <summary>
    /// Update function for shaving script
    /// </summary>
    public virtual void Update()
    {
        // While on, an empty remainHairs list triggers the finish sequence; if hairGroupsCount is
        // 0 or the prefab has no children, this happens on the first frame after starting.
        if (isOn)
        {
            isMoving = rightJoystick.isMoving;
            moveDirection = rightJoystick.Direction;
            currentTool.OverlapBoxTool((hair) => RemoveHair(hair.transform));

            if (remainHairs.Count <= 0)
            {
                FinishShave();
            }
            else
            {
                isActive = true;
            }
        }
        else
        {
            isActive = false;
        }
    }

    /// <summary>
    /// Function for starting shaving procedure
    /// </summary>
    public virtual void StartShaveProcedure()
    {
        SetProcedureEnvironment(shaveZoneSettings);

        // procedureTools must hold at least one tool; only the first is used.
        currentTool = procedureTools[0];

        currentTool.EnableMinigameMode();

        GenerateHairs();

        isOn = true;
    }

    /// <summary>
    /// Reset function to restart the procedure
    /// </summary>
    public virtual void ResetProcedure()
    {
        // Each iteration captures its own hairGroup, so every tween destroys the group it shrank,
        // even after StartShaveProcedure replaces the hairGroups list.
        int count = hairGroups.Count;

        for (int i = 0; i < count; i++)
        {
            GameObject hairGroup = hairGroups[i];

            hairGroup.gameObject.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.5f).OnComplete(() =>
            {
                Object.Destroy(hairGroup.gameObject);
            });
        }

        // New hairs spawn at once, while the old groups are still shrinking during their 0.5 s
        // tweens.
        StartShaveProcedure();
    }

    /// <summary>
    /// Hair generation function
    /// </summary>
    public virtual void GenerateHairs()
    {
        hairGroups = new List<GameObject>();
        remainHairs = new List<Transform>();

        // hairSpawnPoints needs at least hairGroupsCount entries, otherwise indexing throws.
        for (int i = 0; i < hairGroupsCount; i++)
        {
            GameObject hairGroup = Instantiate(hairPrefab.gameObject, hairSpawnPoints[i].position,
                hairSpawnPoints[i].rotation, transform);

            // SetParent keeps the world pose, so the group stays at its spawn point after moving
            // under the skin.
            hairGroup.transform.SetParent(activeSkin.transform);

            int childCount = hairGroup.transform.childCount;

            for (int j = 0; j < childCount; j++)
            {
                // Each child of a spawned group counts as one hair for completion.
                hairGroup.transform.GetChild(j).localScale = Vector3.one;

                remainHairs.Add(hairGroup.transform.GetChild(j));
            }

            hairGroups.Add(hairGroup);
        }

        // Every active object tagged ShaverHair in the scene gets this scale, not only the ones
        // spawned in this call.
        foreach (GameObject hair in GameObject.FindGameObjectsWithTag("ShaverHair"))
        {
            hair.transform.localScale = new Vector3(0.008f, 0.008f, 0.008f);
        }
    }

    /// <summary>
    /// Function for removing hair with collider events
    /// </summary>
    public virtual void RemoveHair(Transform hair)
    {
        hair.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.5f);

        // A hair that is not in the list is not counted again, but the haptic below still fires.
        remainHairs.Remove(hair);

        bool playingSound = false;

        if (Settings.withHaptic) HapticManager.Haptic(10, 0.3f, 0.2f);

        // Sound plays when the remaining count is a multiple of 16, such as 48, 32, 16 or 0, and
        // at least 0.6 s have passed since the last one.
        if (remainHairs.Count % 16 == 0 && !playingSound)
        {
            if (Time.time - lastSoundTime > 0.6f)
            {
                GameObject sound = Instantiate(Resources.Load("SFX/ScrabbleWax") as GameObject);
                sound.transform.SetParent(instantiatedSounds.transform);
                playingSound = true;
                lastSoundTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Play win animations, active thumb up cursor and finish shaving procedure.
    /// </summary>
    public virtual void FinishShave()
    {
        // Update would call this again every frame until the delayed call below turns isOn off.
        isOn = false;
        procedureCursor.SetActive(false);

        NotTeethAnimationController();

        currentTool.transform.DOLocalMove(activeSkin.HandMoveObject.gameObject.transform.localPosition, 2f);
        currentTool.transform.DORotate(activeSkin.HandMoveObject.gameObject.transform.rotation.eulerAngles, 2f);

        DOVirtual.DelayedCall(1f, delegate ()
        {
            hairGroups?.ForEach(hairGroup => hairGroup.transform.DOScale(new Vector3(0.001f, 0.001f, 0.001f), 0.5f));

            currentTool.DisableMinigameMode();

            PublicValues.PlayWinAnimation(win_ani_id, activeSkin.characterAnimator);

            activeSkin.thumbUp.SetActive(true);
            procedureClock.StopTimer();

            canvas.OpenProcedureProgressBar();
            // 7 / 7f is 1, a full bar.
            canvas.progressBarHandler.ProgressProcedureBar(7 / 7f);

            AudioManager.instance.PlayBell();

            // Passing false makes these delays follow Time.timeScale.
            DOVirtual.DelayedCall(0.5f, delegate ()
            {
                canvas.CloseProcedureProgressBar();
            }, false);

            isOn = false;

            GameEnd();
        }, false);
    }
}
