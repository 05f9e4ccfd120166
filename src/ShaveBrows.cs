/*
 * Handles the brow shave with the same joystick-and-raycast tool control as the beard shave, gated
 * on MakeUpCondition.isComplete. Awake publishes the instance as Singleton for callers such as
 * ProceduresCrossConditions. StartShaveProcedure places the hair at the face's brow anchor and
 * shows its checkpoints, and RemoveHair hides the checkpoints below each touched hair.
 * CheckIfBrowsExist plays a canvas tween and a dialog, then enables Face makeup and returns to the
 * zone panel. FinishShave animates the hair away and updates resources.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static External.Sound.Master;

public class ShaveBrows : Shave
{
    public static ShaveBrows Singleton;
    public Vector3 spawnPosition;
    private bool hairGenerated;

    private void Awake()
    {
        // Set in Awake, so other code reaches the most recently awakened instance.
        Singleton = this;
    }

    public override void FixedUpdate()
    {
        if (!MakeUpCondition.Singleton.isComplete && isMoving && isPlaying)
            shaveCanvas.LookAt(Camera.main.ScreenToWorldPoint(joyStick.joystick.handleRect.position + moveDirection * 2));
    }

    public override void Update()
    {
        if (IsSample) return;
        if (!MakeUpCondition.Singleton.isComplete)
        {
            if (Input.GetMouseButton(0) && joyStick.joystick.isMoving)
            {
                moveDirection = joyStick.joystick.handleRect.position - oldHandlePos;
                // Handle movement since the last frame, applied at 45 per second, moves the ball
                // across the screen. The raycast hit's triangle index then picks its position in
                // shavePoints.
                currentBallPosition += moveDirection * 45 * Time.deltaTime;
                if (Physics.Raycast(shaveCamera.ScreenToWorldPoint(currentBallPosition), shaveCamera.transform.forward, out RaycastHit hit, Mathf.Infinity))
                {
                    isMoving = true;
                    currentBall.position = shavePoints[hit.triangleIndex];
                }
                currentBall.gameObject.SetActive(true);
                if (isPlaying) currentTool.OverlapBoxTool((hair) => RemoveHair(hair.transform));


            }
            else if (!joyStick.joystick.isMoving)
            {
                isMoving = false;
                currentBall.gameObject.SetActive(false);
            }
            oldHandlePos = joyStick.joystick.handleRect.position;
            currentBallPosition = Camera.main.WorldToScreenPoint(currentBall.position);
        }
        else
        {
            currentBall.gameObject.SetActive(false);
        }
    }
    public override void StartShaveProcedure()
    {
        // As in the beard shave, the last active brow becomes currentHair. Each active brow gets a
        // 10 s timeout that hides it and restarts the procedure if any brows are still active.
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
        currentBallPosition = Camera.main.WorldToScreenPoint(currentBall.position);
        shaveCanvas.gameObject.SetActive(true);
        // The checkpoints are shown and tweened to full scale over 1 s, while the entries of
        // points snap to scale 1 at once.
        currentHair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName).ToList().ForEach(x => { x.transform.DOScale(1f, 1f); x.gameObject.SetActive(true); });
        points.ForEach(x => x.DOScale(1f, 0));
        // The hair moves to the brow anchor now. One second later it appears, the brow line is
        // hidden and the brow renderer switches to the browTooner material.
        spawnPosition = MakeUpCondition.Singleton.brow.position;
        currentHair.transform.position = spawnPosition;

        this.LateCall(1, delegate ()
       {
           currentHair.gameObject.SetActive(true);
           MakeUpCondition.Singleton.browLine.SetActive(false);
           MakeUpCondition.Singleton.browRend.material = MakeUpCondition.Singleton.browTooner;
       });
        isPlaying = true;
    }

    public override void RemoveHair(Transform hair)
    {
        hair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName).ToList().ForEach(x =>
        {
            // The reverse of the beard rule: only checkpoints below the hair's height are hidden
            // and counted.
            if (hair.position.y > x.transform.position.y)
            {
                x.gameObject.SetActive(false);
                currentCoveredPoint++;
            }
        });
    }

    public void CheckIfBrowsExist()
    {
        // Nothing happens while any entry of points is still active.
        if (points.Where(x => x.gameObject.activeInHierarchy).Count() <= 0)
        {
            // startTween is replaced before StartCanvasTween so that the tween first reactivates
            // the canvas and restarts every image tween.
            Debug.Log("procedure finished"); CanvasTweenTransition tween = shaveCanvas.GetComponent<CanvasTweenTransition>(); tween.startTween = delegate ()
              {
                  shaveCanvas.gameObject.SetActive(true);
                  tween.colorTween.imageTweens.ToList().ForEach(x =>
              {
                  x.Value.DORestart();
                  x.Value.DOPlay();
              });
              }; tween.StartCanvasTween();

            ShowDialog("Un sopracciglio perfetto in pochi minuti!", 3, delegate ()
            {
                // After the dialog, DoBack runs. Face makeup is enabled at 2 s, control returns to
                // the zone panel at 5 s, and the sound loop stops at 5.4 s.
                tween.DoBack(); this.LateCall(2f, delegate ()  {
                Galaxy._environment.GetComponent<MakeupZoneController>().EnableMakeUp(Procedure.ProcedureTargets.Face);
                    this.LateCall(3, delegate ()
                    {
                TransferTo(Galaxy._environment.GetComponent<MakeupZoneController>().panel);
                        this.LateCall(0.4f, delegate ()
                        {
                StopCurrentSoundLoop();
                        });
                        });
                    });
            });
        }
    }
    public override void GenerateHairs()
    {
        // For example, 24 checkpoints give a sprayTime of 3, so the loop runs for 3, 2, 1 and 0
        // and queues four callbacks; 20 checkpoints give 2.5 and queue three.
        float sprayTime = (float)currentHair.GetComponentsInChildren<MeshRenderer>().Where(x => x.name == checkPointName)?.Count() / 8;
        currentToolBalls.FirstOrDefault().ballPrefab.SetActive(true);
        currentBallPosition = Camera.main.WorldToScreenPoint(currentBall.position);
        shaveCanvas.gameObject.SetActive(true);

        points.ForEach(x => { x.transform.DOComplete(); x.transform.DOScale(0, 0); });
        // Spawning happens only while hairGenerated is false and the first tool ball is selected.
        // StartShaveProcedure sets hairGenerated, so a call after it spawns nothing.
        if (!hairGenerated && currentIndex <= 0)
        {

            while (sprayTime >= 0)
            {
                this.LateCall(0.2f, delegate ()
                {
                    // Each callback picks among the points still hidden when it fires, so no point
                    // is revealed twice.
                    var hidden = points.Where(x => !x.gameObject.activeInHierarchy).ToList();
                    if (hidden.Count > 0)
                    {
                        Transform point = hidden[UnityEngine.Random.Range(0, hidden.Count)];
                        point.gameObject.SetActive(true);
                    }
                });
                sprayTime -= 1;
            }
        }

    }
    public override void FinishShave()
    {

        isPlaying = false;
        speedSlider.DOValue(0, 0.2f);
        base.FinishShave();
        // The hair moves for 1 s to one offset from spawnPosition, then for 1 s to another. Two
        // seconds later resources rise by 40, two packs are spent, a bubble shows and the hair is
        // hidden, about 4 s after this call.
        currentHair.DOMove(spawnPosition + new Vector3(-1.5f, 1.5f, 1.3f), 1).OnComplete(delegate ()
                {
                    currentHair.DOMove(spawnPosition + new Vector3(-0.5f, 1, 1f), 1).OnComplete(delegate ()
                    {
                        this.LateCall(2, delegate ()
                        {
                            Galaxy._environment.GetComponent<ResourseController>().IncreseMarketResourcesLevel(40);
                            PackDamager.Singleton.SpendPack(2);
                            BubblesPopController.singleTon.ShowBubble();
                            currentHair.gameObject.SetActive(false);
                        });
                    });
                });
    }
}
