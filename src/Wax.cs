using System.Collections.Generic;
using DG.Tweening;
using Lofelt.NiceVibrations;
using Hospital;
using MS.Extensions;
using UnityEngine;

public class Wax : Procedure
{
    /// <summary>
    /// Complete Waxing Procedure class,
    /// general settings of the procedure are set on this class.
    /// </summary>

    /// <summary>
    /// Environment settings of the waxing zone
    /// </summary>
    public Level.ProcedureEnvironmentSettings waxZoneSettings;

    /// <summary>
    /// Paint info reference
    /// </summary>
    public PaintCanvas paintInfo;

    /// <summary>
    /// Skinned mesh of the wax
    /// </summary>
    public SkinnedMeshRenderer wax;

    /// <summary>
    /// Wax animator component of wax mesh
    /// </summary>
    public Animator waxAnimator;

    /// <summary>
    /// Wax hairs object reference for hair generation.
    /// </summary>
    public GameObject waxHairsPrefab;

    /// <summary>
    /// Spray tool script component
    /// </summary>
    public ToolHandler sprayTool;

    /// <summary>
    /// Generated wax hairs are stored here
    /// </summary>
    private List<GameObject> generatedWaxHairs;

    /// <summary>
    /// Count number of spray points to generate
    /// </summary>
    private int pointCount;

    /// <summary>
    /// Movement boolean flag
    /// </summary>
    private bool isMoving;

    /// <summary>
    /// Move direction of spray tool while a moving
    /// </summary>
    private Vector3 moveDirection;

    /// <summary>
    /// Procedure state is stored in this boolean flag, 
    /// turning it off means procedure completed destroyed
    /// </summary>
    private bool isOn;

    /// <summary>
    /// Skin right-left damp euler use for tool rotation
    /// </summary>
    private Vector3 dampEuler = new Vector3(12f, 0f);

    /// <summary>
    /// Skin right-left euler use for tool rotation
    /// </summary>
    private Vector3 refEuler = new Vector3(12f, 0f);

    /// <summary>
    /// Spray tool rotation
    /// </summary>
    private float toolRotation;

    /// <summary>
    /// Skin along damp euler use for tool rotation
    /// </summary>
    private Vector3 dampAlongEuler;

    /// <summary>
    /// Haptic delay for spray alongside to skin
    /// </summary>
    private float tapticDelay;

    /// <summary>
    /// Spray tool moving tween
    /// </summary>
    private Tween loop;

    /// <summary>
    /// Function for starting waxing procedure
    /// </summary>
    public void StartWaxProcedure()
    {
        SetProcedureEnvironment(waxZoneSettings);

        isActive = true;
        isOn = true;

        // Hairs are generated before the totals are read, and paintTimes is reset so CheckProgress
        // needs a fresh change before it can finish.
        GenerateWaxHairs();

        paintInfo.paintTimes = 0;
        // While this total is 0, CheckProgress does nothing.
        paintInfo.pointsTotalCount = paintInfo.points.Count;
        paintInfo.blobContainer.Clear();
        paintInfo.blobContainer.AddRange(generatedWaxHairs);

        sprayTool.EnableMinigameMode();
    }

    /// <summary>
    /// Start function
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Movement of spray tool in a 3D space
    /// </summary>
    void FixedUpdate()
    {
        if (isMoving)
        {
            // The y input is ignored and, unlike shaving, game speed is not applied; with
            // sensitivity 1 and a 0.02 s step, a full x input moves 7 × 0.02 = 0.14 units per
            // step.
            toolHolder.transform.Translate(new Vector3(moveDirection.x, 0, moveDirection.z) * PublicValues.analogSensitivity * 7 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Update function for waxing script
    /// </summary>
    void Update()
    {
        if (isOn)
        {
            isMoving = rightJoystick.isMoving;
            moveDirection = rightJoystick.Direction;
            MoveSpray();
            // A touched hair leaves the container once, so the progress check runs once per hair.
            sprayTool.OverlapBoxTool((hair) =>
            {
                if (paintInfo.blobContainer.Remove(hair.gameObject))
                    CheckProgress();
            });
        }

        // The spray tool is destroyed at the end of the win sequence; nothing is left to follow.
        if (sprayTool == null) return;

        // The spray tool's local x divided by the wax bounds' half width goes through Map01, and
        // that result subtracted from 1 is smoothed with a 0.008 s smooth time. tapticDelay holds
        // the SmoothDamp velocity. This runs even when off, so wax must be assigned here.
        toolRotation = Mathf.SmoothDamp(toolRotation, (1f -
                                                       PublicValues.Map01(
                                                           Mathf.Abs(sprayTool.transform.localPosition.x / wax.bounds.extents.x),
                                                           1, 0.5f)), ref tapticDelay, 0.008f);
        // Fires every frame while on, with the smoothed value as the third argument.
        if (Settings.withHaptic && isOn) HapticManager.Haptic(10, 0.6f, toolRotation);
    }

    /// <summary>
    /// Movement of spray tool while tool is moving on a rigidbody
    /// </summary>
    public void MoveSpray()
    {
        // Pitch takes the current damped value, which then closes 3% of its gap to refEuler each
        // frame at game speed 1, so the easing depends on frame rate.
        sprayTool.transform.eulerAngles = new Vector3(dampEuler.x, sprayTool.transform.eulerAngles.y, sprayTool.transform.eulerAngles.z);
        dampEuler = Vector3.Lerp(dampEuler, refEuler, 0.03f * Settings.gameSpeed);

        sprayTool.transform.eulerAngles = new Vector3(sprayTool.transform.eulerAngles.x, -dampAlongEuler.y,
            sprayTool.transform.eulerAngles.z);

        // Yaw offset decays toward zero by the same 3% per frame.
        dampAlongEuler = Vector3.Lerp(dampAlongEuler, Vector3.zero, 0.03f * Settings.gameSpeed);
    }

    /// <summary>
    /// Wax hair generation
    /// </summary>
    public void GenerateWaxHairs()
    {
        if (wax == null) return;
        generatedWaxHairs = new List<GameObject>();

        for (int i = 0; i < paintInfo.points.Count; i++)
        {
            // Points are treated as local to AnimatorObject: the world position given here is
            // replaced after reparenting.
            GameObject blob = Instantiate(waxHairsPrefab, paintInfo.points[i], Quaternion.identity);
            blob.transform.SetParent(activeSkin.AnimatorObject.gameObject.transform);
            blob.transform.localPosition = paintInfo.points[i];

            generatedWaxHairs.Add(blob);
        }

        // Every active object tagged Wax in the scene is rescaled, not only the blobs spawned in
        // this call.
        foreach (GameObject wax in GameObject.FindGameObjectsWithTag("Wax"))
        {
            wax.transform.localScale = new Vector3(0.008f, 0.008f, 0.008f);
        }
    }

    /// <summary>
    /// Wax hair check and detect progress,
    /// When progress reach 100%, wax will be removed.
    /// </summary>
    public void CheckProgress()
    {
        if (wax == null) return;
        if (paintInfo.pointsTotalCount > 0)
        {
            // This is the number of removed blobs, not a ratio: with 40 points and 10 blobs left,
            // it is 30.
            paintInfo.progressRatio = paintInfo.pointsTotalCount - paintInfo.blobContainer.Count;

            if (paintInfo.progressRatio != paintInfo.prevValue)
            {
                paintInfo.prevValue = paintInfo.progressRatio;
                paintInfo.paintTimes++;
                canvas.progressBarHandler.SetProgressProcedureBar(wax, paintInfo.progressRatio, paintInfo.pointsTotalCount, false);
            }

            // Needs at least one recorded change as well as an empty container.
            if (paintInfo.blobContainer.Count == 0 && paintInfo.paintTimes >= 1)
            {
                canvas.progressBarHandler.SetRemainProcedureBar(7);
                if (Settings.withHaptic) HapticManager.Haptic(HapticPatterns.PresetType.SoftImpact, 0.3f);

                RemoveWaxAndGetSpray();
            }
        }
    }

    /// <summary>
    /// When removing wax progress reaches to 100%
    /// activate thumb up cursor and fade out wax material.
    /// </summary>
    public void RemoveWaxAndGetSpray()
    {
        paintInfo.blobContainer.Clear();
        int count = paintInfo.points.Count;

        // Every callback removes index 0, not i. All tweens last 0.5 s, so the list and points
        // shrink from the front together and end empty. generatedWaxHairs needs at least
        // points.Count entries.
        for (int i = 0; i < count; i++)
        {
            generatedWaxHairs[i].transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.5f).OnComplete(() =>
            {
                Object.Destroy(generatedWaxHairs[0].gameObject);
                generatedWaxHairs.RemoveAt(0);
                paintInfo.points.RemoveAt(0);
            });
        }

        // The tool drops after 3 s over a 1 s tween, and the win sequence starts 0.4 s into that
        // drop.
        DOVirtual.DelayedCall(3f, delegate ()
        {
            LeanTween.moveLocal(sprayTool.gameObject, new Vector3(0, -21f, 0), 1f).setEase(
                LeanTweenType.animationCurve);

            DOVirtual.DelayedCall(0.4f, delegate ()
            {
                sprayTool.DisableMinigameMode();

                if (activeSkin.Boobs != null)
                {
                    PublicValues.SetMouseState(true);
                    activeSkin.Boobs.SetActive(false);
                }

                PublicValues.PlayWinAnimation(win_ani_id, activeSkin.characterAnimator);

                canvas.progressBarHandler.ProgressProcedureBar(7f / 7f);
                canvas.OpenProcedureProgressBar();

                paintInfo.RemovePaint();

                NotTeethAnimationController();

                waxAnimator.Play("WaxFadeOut", -1, 0);
                LeanTween.scale(waxAnimator.gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.8f).setEase(
                    LeanTweenType.easeInCirc);

                AudioManager.instance.PlayBell();
                
                DOVirtual.DelayedCall(0.5f, delegate ()
                {
                    canvas.CloseProcedureProgressBar();
                }, false);

                // Destroyed 2 s after the win sequence starts, after the drop tween has ended.
                Object.Destroy(sprayTool.gameObject, 2f);

                GameEnd();

                // MoveSpray and the per-frame haptic keep running until this point.
                isOn = false;
            }, false);
        }, false);

        // This toggles at once, before any of the delayed calls run.
        isMoving = !isMoving;
    }

    /// <summary>
    /// Function for finish wax procedure
    /// </summary>
    public void FinishWax()
    {
        sprayTool.transform.DOLocalMove(activeSkin.HandMoveObject.gameObject.transform.localPosition,
            2f);
        sprayTool.transform.DORotate(activeSkin.HandMoveObject.gameObject.transform.rotation.eulerAngles,
            2f);
        procedureCursor.SetActive(false);
        // With no third argument, this delay uses DOTween's default time-scale handling, unlike
        // the calls above that pass false.
        DOVirtual.DelayedCall(0.3f, delegate ()
        {
            activeSkin.thumbUp.SetActive(true);
        });
    }

    /// <summary>
    /// Function for reset waxing procedure
    /// </summary>
    public void ResetWax()
    {
        // Restarts the idle state from time 0 on the default layer and restores speed 1.
        waxAnimator.Play("WaxGenerateIdle", -1, 0);
        waxAnimator.speed = 1;
        activeSkin.thumbUp.transform.localScale = new Vector3(1f, 1f, 1f);

        // This must come before StartWaxProcedure, which reads the point count for its totals and
        // hair spawns.
        paintInfo.GeneratePaint();
        StartWaxProcedure();
    }
}
