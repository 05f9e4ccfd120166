/*
 * Runs joystick-driven painting procedures on face and foot targets. When the level starts,
 * CheckFootDirt and then CheckDirt turn on paint canvases chosen from foot and head condition
 * values. StartProcedure picks the current canvas, sets isOn and shows the right joystick. Update
 * then passes the joystick direction each frame to that canvas's paint tool, together with
 * CheckProgress, which ends the procedure once the canvas reports it is finished. currentPaint
 * must be set by StartProcedure before isOn becomes true, because Update and FixedUpdate
 * dereference it.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using static External.Sound.Master;
public class Makeup : Procedure
{
    /// <summary>
    /// Each PaintCanvas in paints is tagged with one of these targets, and every lookup below finds
    /// canvases by this tag rather than by list position.
    /// </summary>
    public enum PaintTarget
    {
        Lips,
        Brows,
        FaceMask,
        Wax,
        Hair,
        FootMask,
        Callus,
        CallusSecondLayer
    }

    public Level.ProcedureEnvironmentSettings makeupZoneSettings;
    public List<PaintCanvas> paints;
    public Animator faceMaskAnimation;
    public SkinnedMeshRenderer faceMaskSkinned;
    public GameObject dirtMask;
    /// <summary>
    /// The canvas that joystick input paints. It is assigned only in StartProcedure and read by
    /// Update, FixedUpdate, CheckProgress and FinishProcedure.
    /// </summary>
    PaintCanvas currentPaint;
    Vector3 moveDirection;
    /// <summary>
    /// isMoving mirrors the joystick each Update. isOn stays false until StartProcedure runs, so no
    /// painting or rotation happens before a procedure is chosen.
    /// </summary>
    bool isMoving, isOn;
    private DG.Tweening.Tween loop;
    
    public void StartLips()
    {
        StartProcedure(PaintTarget.Lips);
    }

    public void StartBrows()
    {
        StartProcedure(PaintTarget.Brows);
    }

    public void StartMask()
    {
        StartProcedure(PaintTarget.FaceMask);
    }

    public void StartProcedure(PaintTarget target)
    {
        // Every canvas with the target is activated, but only the first in list order becomes
        // currentPaint. First throws if paints holds none for this target.
        paints.Where(p => p.target == target).ToList().ForEach(p => p.gameObject.SetActive(true));
        currentPaint = paints.First(p => p.target == target);
        isOn = true;
        rightJoystick.gameObject.SetActive(true);
        MapController.instance.TargetCharacter();
    }

    public void CheckDirt()
    {
        // At most one head canvas is activated, chosen by dirtiness band: 50 up to 65 gives Lips,
        // 40 up to 50 gives Brows, 10 up to 40 gives FaceMask, and 65 and above or below 10 turn
        // on nothing. For example, a level of 45 fails the 80, 65 and 50 tests and turns on Brows.
        if (HeadCondition.Singleton.dirtenessLevel >= 80)
        {
        }
        else if (HeadCondition.Singleton.dirtenessLevel >= 65)
        {

        }
        else if (HeadCondition.Singleton.dirtenessLevel >= 50)
        {
            paints.Where(p => p.target == PaintTarget.Lips).First().gameObject.SetActive(true);
        }
        else if (HeadCondition.Singleton.dirtenessLevel >= 40)
        {
            paints.Where(p => p.target == PaintTarget.Brows).First().gameObject.SetActive(true);
        }
        else if (HeadCondition.Singleton.dirtenessLevel >= 10)
        {
            paints.Where(p => p.target == PaintTarget.FaceMask).First().gameObject.SetActive(true);
        }
    }

    public void CheckFootDirt()
    {
        // Nothing is activated until the foot is waxed. After that the first callus layer comes
        // first, then the second, and the mask only once both densities are at most 0.05; for
        // example, a first density of 0.03 with a second of 0.2 picks CallusSecondLayer.
        if (FootCondition.Singleton.isWaxed)
        {
            if (FootCondition.Singleton.callusDensityFirst <= 0.05f)
            {
                if (FootCondition.Singleton.callusDensitySecond <= 0.05f)
                {
                    paints.Where(p => p.target == PaintTarget.FootMask).First().gameObject.SetActive(true);
                }
                else
                {
                    paints.Where(p => p.target == PaintTarget.CallusSecondLayer).First().gameObject.SetActive(true);
                }
            }
            else
            {
                paints.Where(p => p.target == PaintTarget.Callus).First().gameObject.SetActive(true);
            }
        }
    }

    private void Start()
    {
        // Caches the map UI joystick as rightJoystick, registers this spot on the map and hooks
        // level start. Foot canvases are checked before head canvases.
        rightJoystick = MapController.instance.mapUI.joystick;
        MapController.instance.targetMapPositions.Add(MakeupSpot.position);
        gameObject.AddComponent<LevelManager>().OnLevelStart += delegate ()
        {
            CheckFootDirt();
            CheckDirt();

        };
    }

    private void FixedUpdate()
    {
        // Turns the canvas toward the world point under the joystick handle, shifted by the
        // direction cached in the last Update.
        if (!HeadCondition.Singleton.isComplete && isMoving && isOn)
            currentPaint.canvas.transform.LookAt(Camera.main.ScreenToWorldPoint(MapController.instance.mapUI.joystick.handleRect.position + moveDirection));
    }
    private void Update()
    {
        // Joystick state is copied here so FixedUpdate works from the values read in the latest
        // Update.
        isMoving = rightJoystick.isMoving;
        moveDirection = rightJoystick.Direction;
        // Spins the canvas 5 degrees about its local z axis on every frame the stick is moved.
        if (!HeadCondition.Singleton.isComplete && isMoving && isOn)
            currentPaint.canvas.transform.localEulerAngles = new Vector3(currentPaint.canvas.transform.localEulerAngles.x, currentPaint.canvas.transform.localEulerAngles.y, currentPaint.canvas.transform.localEulerAngles.z + 5f);
        // Painting does not check HeadCondition.isComplete; PaintLogic is handed CheckProgress as
        // its callback.
        if (isMoving && isOn)
            currentPaint.paintTool.PaintLogic(isMoving, moveDirection, currentPaint, CheckProgress);
    }
    void CheckProgress()
    {
        // Runs only while the head is not yet marked complete and the current canvas reports
        // finished. It hides that canvas and its stencil, then reopens whichever head, wax and
        // hair canvases exist; FirstOrDefault with ?. skips targets that have no canvas.
        if (!HeadCondition.Singleton.isComplete && currentPaint.isCanvasFinished())
        {
            currentPaint.OnFinish?.Invoke();
            currentPaint.canvas?.gameObject.SetActive(false);
            currentPaint.stencil.SetActive(false);
            paints.Where(p => p.target == PaintTarget.Lips).FirstOrDefault()?.gameObject.SetActive(true);
            paints.Where(p => p.target == PaintTarget.Brows).FirstOrDefault()?.gameObject.SetActive(true);
            paints.Where(p => p.target == PaintTarget.FaceMask).FirstOrDefault()?.gameObject.SetActive(true);
            paints.Where(p => p.target == PaintTarget.Wax).FirstOrDefault()?.gameObject.SetActive(true);
            paints.Where(p => p.target == PaintTarget.Hair).FirstOrDefault()?.gameObject.SetActive(true);
            // The head is flagged complete only when IsCompleteAll agrees, but the transfer to
            // level complete, the sound stop and the joystick hiding happen either way.
            if (IsCompleteAll())
            {
                HeadCondition.Singleton.isComplete = true;
            }
            TransferTo(LevelManager.instance.levelComplete);
            StopCurrentSoundLoop();
            rightJoystick.gameObject.SetActive(false);
        }
    }
    public void MakeupComplete()
    {
        // The mask mesh and dirt are hidden 0.3 s after this call, and the level-complete transfer
        // follows 5 s after it.
        faceMaskAnimation.Play("FaceMaskRemovalAnimation");
        makeupZoneSettings.OnProcedureFinish?.Invoke();
        StopCurrentSoundLoop();
        this.LateCall(0.3f, delegate ()
        {
            faceMaskSkinned.enabled = false;
            dirtMask.SetActive(false);
        });
        this.LateCall(5, delegate ()
        {
            TransferTo(LevelManager.instance.levelComplete);
        });
    }
    void FinishProcedure()
    {
        // The finish callback runs 0.2 s later, but the current paint's object is destroyed at
        // once below. With no callback set, only a log line is written.
        this.LateCall(0.2f, delegate ()
        {
            if (currentPaint.OnProcedureFinish != null)
                currentPaint.OnProcedureFinish();
            else
                Debug.Log("destroed!");
        });
        Destroy(currentPaint.gameObject);
    }
}
