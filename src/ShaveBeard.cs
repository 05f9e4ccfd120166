/*
 * Drives the beard shave. A joystick moves a tool ball over the face by raycasting from
 * shaveCamera, and the tool's overlap box hides beard checkpoints through RemoveHair.
 * StartShaveProcedure chooses the beard and collects its checkpoints. GenerateHairs reveals
 * checkpoints over time while spending powder. RemovePoints later schedules CheckIfBeardExist,
 * which moves on to the foot once no beard checkpoint is active, and all input handling stops once
 * FootCondition.isComplete is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShaveBeard : Shave
{
    public ToolHandler sprayTool;
    /// <summary>
    /// Checkpoint renderers of the current beard, filled by StartShaveProcedure and read by
    /// CheckIfBeardExist, GenerateHairs and AnimateBeardSpray. It stays null until
    /// StartShaveProcedure runs.
    /// </summary>
    private List<MeshRenderer> beardPoints;
    private List<MeshRenderer> remainBeardPoints;
    private bool hairGenerated;

    private float sprayTime;
    public override void FixedUpdate()
    {
        // Faces the shave canvas toward the world point under the joystick handle plus twice the
        // last handle movement.
        if (!FootCondition.Singleton.isComplete && isMoving && isPlaying)
            shaveCanvas.LookAt(Camera.main.ScreenToWorldPoint(joyStick.joystick.handleRect.position + moveDirection * 2));
    }

    public override void Update()
    {
        if (IsSample) return;
        if (!FootCondition.Singleton.isComplete)
        {
            if (Input.GetMouseButton(0) && joyStick.joystick.isMoving)
            {
                // moveDirection is the handle's screen movement since the previous frame, applied
                // at 45 per second. For example, a 10-pixel move at 60 fps shifts the ball's
                // screen position by 7.5 pixels.
                moveDirection = joyStick.joystick.handleRect.position - oldHandlePos;
                currentBallPosition += moveDirection * 45 * Time.deltaTime;
                // The ball snaps to the shavePoints entry indexed by the hit triangle, so
                // shavePoints needs an entry for every triangle the ray can hit. A miss leaves the
                // ball where it was.
                if (Physics.Raycast(shaveCamera.ScreenToWorldPoint(currentBallPosition), shaveCamera.transform.forward, out RaycastHit hit, Mathf.Infinity))
                {
                    isMoving = true;
                    currentBall.position = shavePoints[hit.triangleIndex];
                }
                currentBall.gameObject.SetActive(true);
                // While isPlaying, each hair the tool's overlap box touches is passed to
                // RemoveHair.
                if (isPlaying) currentTool.OverlapBoxTool((hair) => RemoveHair(hair.transform));


            }
            else if (!joyStick.joystick.isMoving)
            {
                isMoving = false;
                currentBall.gameObject.SetActive(false);
            }
            // Both values are refreshed every frame, so the next delta starts from the current
            // handle position and from the ball's real on-screen position.
            oldHandlePos = joyStick.joystick.handleRect.position;
            currentBallPosition = Camera.main.WorldToScreenPoint(currentBall.position);
        }
        else
        {
            currentBall.gameObject.SetActive(false);
        }

    }

    public override void ResetProcedure()
    {
        // Hides leftover remain-checkpoints, the canvas, the beard and the current tool ball, and
        // clears the coverage count before GenerateHairs refills the beard.
        currentHair?.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == remainCheckPointName).ToList().ForEach(x => x.gameObject.SetActive(false));
        shaveCanvas.gameObject.SetActive(false);
        currentHair.gameObject.SetActive(false);
        currentToolBalls[currentIndex].ballPrefab.SetActive(false);
        currentCoveredPoint = 0;
        Debug.Log("deactivated");
        GenerateHairs();
    }
    public override void StartShaveProcedure()
    {
        // Each active beard becomes currentHair in turn, so the last one wins. Every beard gets a
        // 10 s LateCall that, while it is still active, hides it and restarts with the remaining
        // active beards, if any are left.
        beards.Where(x => x.activeInHierarchy).ToList().ForEach(x => { currentHair = x.transform; this.LateCall(10, delegate ()
       {
           if(x.activeInHierarchy)
           {
               x.SetActive(false);
               if (beards.Any(b => b.activeInHierarchy)) StartShaveProcedure();
           }

       }); });
        hairGenerated = true;
        currentTool = procedureTools[0];
        Debug.Log("beru");
        // The checkpoint lists come from the last beard chosen above. The beard itself is shown
        // 0.2 s later.
        beardPoints = currentHair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName).ToList();
        remainBeardPoints = currentHair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == remainCheckPointName).ToList();
        this.LateCall(0.2f, delegate ()
        {
            currentHair.gameObject.SetActive(true);
        });
        isPlaying = true;
    }

    public override void RemoveHair(Transform hair)
    {

        // Only checkpoints above the hair's own height are hidden and counted.
        // GetComponentsInChildren skips inactive objects by default, so a point already hidden is
        // not counted again.
        hair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName).ToList().ForEach(x =>
        {
            if (hair.position.y < x.transform.position.y)
            {
                x.gameObject.SetActive(false);
                currentCoveredPoint++;
            }
        });
    }

    public void CheckIfBeardExist()
    {
        // Once no beardPoints entry is active, the canvas is hidden and the dialog's callback
        // transfers to foot.
        if (beardPoints.Where(x => x.gameObject.activeInHierarchy).Count() <= 0)
        {
            Debug.Log("procedure finished");
            shaveCanvas.gameObject.SetActive(false);
            ShowDialog("Let's shave Makeup", 2, delegate () { TransferTo(foot); });
        }
    }
    public override void GenerateHairs()
    {
        currentBallPosition = Camera.main.WorldToScreenPoint(currentBall.position);
        shaveCanvas.gameObject.SetActive(true);
        beardPoints.ForEach(x =>
    {
        x.transform.DOComplete();
        x.transform.DOScale(0f, 0);
    });


        // sprayTime steps down from 1 by 0.1, so the loop runs about ten times within one frame.
        // Each pass sprays at once and queues a 0.4 s callback, so those callbacks all fire
        // together.
        sprayTime = 1f;
        List<Transform> points = currentHair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName).Select(x => x.transform).ToList();
        // Matching checkpoints start growing to full scale over 1 s but are hidden, waiting to be
        // revealed by the callbacks below.
        points.ForEach(x => { x.DOScale(1f, 1f); x.gameObject.SetActive(false); });
        while (sprayTime >= 0)
        {
            AnimateBeardSpray();
            this.LateCall(0.4f, delegate ()
            {
                if (points == null) return;
                // All callbacks share points. Each one keeps only the hidden entries and reveals
                // one at random for 20 powder. When none are hidden or powder is under 20, points
                // becomes null and every later callback returns early.
                points = points.Where(x => !x.gameObject.activeInHierarchy).ToList();

                if (points.Count > 0 && PowderResources.Singleton.powderResource >= 20)
                {
                    Transform point = points[UnityEngine.Random.Range(0, points.Count)];
                    point.gameObject.SetActive(true);
                    PowderResources.Singleton.RemovePowder(20);

                }
                else
                {
                    points = null;
                }
            });
            sprayTime -= 0.1f;
        }
        hairGenerated = true;
    }

    public void SwtichTools()
    {

        // The index advances only while a later tool ball exists. On the last ball the current one
        // stays, and only the cleanup below runs.
        if (currentIndex < currentToolBalls.Count - 1)
        {
            currentToolBalls[currentIndex].ballPrefab.SetActive(false);
            currentIndex++;
            currentBall = currentToolBalls[currentIndex].ballPrefab.transform;
        }
        RemovePoints(currentHair);
        shaveCanvas.gameObject.SetActive(false);
        points.ForEach(x => x.DOScale(1f, 1f));
        currentBall = currentToolBalls[currentIndex].ballPrefab.transform;
    }

    public void RemovePoints(Transform transform)
    {
        hairGenerated = false;
        // Checkpoints whose names contain remainCheckPointName, ignoring case, are left alone and
        // the others are hidden. Play then stops, and the beard check runs 2 s later.
        points.Where(x => !x.name.ToLower().Contains(remainCheckPointName.ToLower()))?.ToList().ForEach(x => x.gameObject.SetActive(false));
        shaveCanvas.gameObject.SetActive(false);
        currentBall.gameObject.SetActive(false);
        speedSlider.DOValue(0, 0.1f);
        isPlaying = false;
        currentCoveredPoint = 0;
        this.LateCall(2, delegate () { CheckIfBeardExist(); });
    }
    public void AnimateBeardSpray()
    {
        sprayTool.PlayParticles();
        // The ray reaches 30 units along the spray tool and hits only this object's layer. A hit
        // on a beardPoints entry shows that checkpoint.
        if (Physics.Raycast(sprayTool.transform.position, sprayTool.transform.forward, out RaycastHit hit, 30, 1 << gameObject.layer))
        {
            MeshRenderer point = beardPoints.Where(x => x.transform == hit.transform).FirstOrDefault();
            point?.gameObject.SetActive(true);
        }
    }
    public override void FinishShave()
    {
        shaveCanvas.gameObject.SetActive(false);
        // The level-complete target's transform is pointed at the environment before the base
        // finish runs.
        LevelManager.instance.levelComplete.transform = Galaxy._environment.transform;
        speedSlider.DOValue(0, 0.2f);
        base.FinishShave();
    }
}
