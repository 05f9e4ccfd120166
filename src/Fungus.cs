/*
 * Runs a tap-to-remove game step: the player taps objects tagged mushroom or blob inside the
 * configured groups, and each tapped one is taken out of the remaining count. StartProcedure
 * prepares the character and canvas and builds that count through GenerateGroup. Update raycasts
 * mouse input, sends tagged hits to RemoveObject and forwards every hit to the inherited mouse
 * handlers and the active tool. RemoveObject drops the piece and its children with physics,
 * destroys them on timers, reports the remaining count to the game UI and finishes three seconds
 * after it reaches zero. SwitchTools swaps the spray and fungus tools on a chain of timed tweens,
 * holding input off until the swap ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Fungus : Procedure 
{
    /// <summary>
    /// Supplies the character, its brushes and front area, and the environment item whose tagged
    /// children are the targets. The character is cast to SmartCharacter wherever it is used.
    /// </summary>
    public Level.ProcedureEnvironmentSettings environmentSettings;

    public CanvasHandler canvas;
    public ToolHandler fungusTool;
    public ToolHandler sprayTool;

    /// <summary>
    /// Only tagged descendants of these objects become targets. RemoveObject also checks whether a
    /// tapped object is a group's own root transform.
    /// </summary>
    public List<GameObject> groups;

    /// <summary>
    /// fallTime is the delay in seconds before fallForce is applied to a knocked-off piece, as an
    /// upward ForceMode.Force push at the hit point.
    /// </summary>
    public float fallTime = 5;
    public float fallForce = 9.81f;

    public float jumpForce = 2.5f;

    /// <summary>
    /// Targets still left to tap. Its Count is the progress sent to the game UI, and reaching zero
    /// ends the procedure.
    /// </summary>
    private List<Transform> remainFungus;
    private List<Transform> remainBlobs;

    private Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// isMoving lets FixedUpdate move the fungus tool. isOn true means the spray tool is active.
    /// toolCanMove false stops input from reaching the tools.
    /// </summary>
    private bool isMoving;
    private bool isOn;
    private bool toolCanMove;

    /// <summary>
    /// Adds Time.deltaTime once for each piece knocked off, and vibration fires only above 0.1, so
    /// at 60 fps about six pieces pass before one vibration.
    /// </summary>
    private float tapticDelay;

    public void StartProcedure()
    {
        SetProcedureType(3);

        base.StartProcedure();

        (environmentSettings.character as SmartCharacter).PhysicsData(true, environmentSettings.characterFrontArea);
        (environmentSettings.character as SmartCharacter).BrushesData(environmentSettings.brushes);
        (environmentSettings.character as SmartCharacter).Movable(true);
        (environmentSettings.character as SmartCharacter).SetDarkColor();
        (environmentSettings.character as SmartCharacter).SetRenderQueue(2100);
        (environmentSettings.character as SmartCharacter).SetAnimation(null, 0, true);
        (environmentSettings.character as SmartCharacter).agent.agentVisible = false;

        // The canvas back button returns to the previous state.
        canvas.backAction = PreviousState;
        canvas.CanvasEnable(true);

        // Создаем объекты
        remainFungus = new List<Transform>();
        remainBlobs = new List<Transform>();

        // Runs after both lists exist, because GenerateGroup adds to remainFungus.
        GenerateGroup();

        UIManager.instance.FadeOut();
        canvas.Showing();
    }

    public void GenerateGroup()
    {
        // Every tagged object under the environment item is hidden and its colliders turned off
        // first. Only those inside groups are shown, made tappable again and counted below. Each
        // tagged object needs a MeshRenderer, or GetComponent returns null and the call throws.
        foreach (Transform obj in environmentSettings.environmentItem.GetComponentsInChildren<Transform>())
        {
            if (obj.tag == "mushroom" || obj.tag == "blob")
            {
                obj.GetComponent<MeshRenderer>().enabled = false;
                foreach (Collider c in obj.GetComponents<Collider>()) c.enabled = false;
            }
        }

        for (int m = 0; m < groups.Count; m++)
        {
            // The true argument includes inactive children, so an inactive tagged object is still
            // counted. The array also holds the group's own transform.
            for (int f = 0; f < groups[m].GetComponentsInChildren<Transform>(true).Length; f++)
            {
                Transform obj = groups[m].GetComponentsInChildren<Transform>(true)[f];

                if (obj.tag == "mushroom" || obj.tag == "blob")
                {
                    // A transform reachable from two groups is added twice, and each Remove call
                    // takes out only one entry.
                    remainFungus.Add(obj);
                    obj.GetComponent<MeshRenderer>().enabled = true;
                    foreach (Collider c in obj.GetComponents<Collider>()) c.enabled = true;
                }
            }
        }

        // Starts with the spray as the active tool and tool input allowed, and the fungus tool
        // hidden.
        toolCanMove = true;
        isOn = true;

        fungusTool.SetVisual(false);
    }

    public void Update()
    {
        // All input is ignored while move is false, which SwitchTools sets during its swap.
        if (environmentSettings.character.move)
        {
            // A press first knocks off a tagged target, then passes the hit to the inherited
            // MouseDown and to the active tool: spray while isOn, otherwise fungus.
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                RaycastHit hit;

                // Only the first collider hit counts, so a tagged object behind another collider
                // cannot be tapped. A piece already knocked off is no longer counted and is left
                // alone.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    if ((hit.transform.tag == "mushroom" || hit.transform.tag == "blob") && remainFungus.Contains(hit.transform))
                    {
                        RemoveObject(hit.transform, hit.point, true);
                    }

                    // Tools get the press for any collider hit, not only for targets. A press that
                    // hits nothing reaches no tool.
                    if (toolCanMove) MouseDown(hit);
                    if (toolCanMove) (isOn ? sprayTool : fungusTool).MouseDown(true);
                }
            }

            if (Input.GetKey(KeyCode.Mouse0))
            {
                RaycastHit hit;

                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // Each held frame whose ray hits something is passed on. Frames where the ray
                    // misses send nothing.
                    if (toolCanMove) MouseHold(hit);
                }
            }

            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                // The release is passed on without a raycast, so it arrives even off every
                // collider.
                if (toolCanMove) MouseUp();
            }
        }
    }

    /// <summary>
    /// Lerp from the position toward position plus moveDirection times 2.5, with t = 10 ×
    /// fixedDeltaTime. At a 0.02 s step, t is 0.2, so each step moves by 0.5 × moveDirection.
    /// </summary>
    public void FixedUpdate()
    {
        // Перемещаем инструмент
        if (isMoving) fungusTool.transform.position = Vector3.Lerp(fungusTool.transform.position, fungusTool.transform.position + moveDirection * 2.5f, 10 * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Removes one tapped object and its children from the count and reports progress. With fungus
    /// true they fall and are destroyed by timers. With false only the children are hidden.
    /// Progress is reported even if obj was not in the list.
    /// </summary>
    public void RemoveObject(Transform obj, Vector3 hitPoint, bool fungus)
    {
        // Удаляем объект
        remainFungus.Remove(obj);

        // GetComponentsInChildren returns the group's own transform first, so objects[0] matching
        // means the tapped object is that group's root.
        for(int f = 0; f < groups.Count; f++)
        {
            Transform[] objects = groups[f].GetComponentsInChildren<Transform>(true);

            if (objects[0] == obj)
            {
                // Renderer index 1 means the group must hold at least two active renderers. Every
                // renderer in that group then gets sortingOrder 1.
                groups[f].GetComponentsInChildren<Renderer>()[1].material.color = new Color(0.3584906f, 0.1109705f, 0.05293686f);

                foreach (Renderer r in groups[f].GetComponentsInChildren<Renderer>())
                {
                    r.sortingOrder = 1;
                }
            }
        }

        // Удаляем объект или обьекты
        obj.GetComponent<MeshRenderer>().enabled = false;

        // Children leave remainFungus here on the non-falling path. Falling children leave it
        // below.
        foreach(Transform o in obj.GetComponentsInChildren<Transform>(true))
        {
            // On the falling path children skip this loop and are handled one by one in the
            // physics loop below.
            if (o != obj && fungus == false)
            {
                remainFungus.Remove(o);

                o.GetComponent<MeshRenderer>().enabled = false;
            }
        }

        // Падение
        if (fungus)
        {
            obj.gameObject.AddComponent<Rigidbody>();
            // An upward impulse of 1.5 at the hit point, so a hit off the centre also sets the
            // piece spinning.
            obj.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 1.5f, hitPoint, ForceMode.Impulse);

            // Adds a 0.05 box raised 0.25 above the pivot, giving the falling piece its own
            // collider.
            obj.gameObject.AddComponent<BoxCollider>();
            obj.GetComponent<BoxCollider>().center = new Vector3(0, 0.25f, 0);
            obj.GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);

            (game as GameUI).FungusFall();

            tapticDelay += Time.deltaTime;

            if (tapticDelay > 0.1f)
            {
                // Taptic
                Vibration.Vibrate(150);
                tapticDelay = 0;
            }

            // Таймер y
            DOVirtual.Float(0, 0, fallTime, (x) =>
            {

            }).OnComplete(() =>
            {
                // Unity's == reports destroyed objects as null, so a piece already gone by then is
                // skipped.
                if (obj != null)
                {
                    obj.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * fallForce, hitPoint, ForceMode.Force);

                    // Таймер
                    DOVirtual.Float(0, 0, 3f - fallTime, (x) =>
                    {

                    }).OnComplete(() =>
                    {
                        if (obj != null)
                        {
                            //删除
                            Destroy(obj.gameObject);
                        }
                    });
                }
            });

            // Children stay parented to obj, so destroying obj also destroys them, which is why
            // each child's callbacks check o for null.
            foreach (Transform o in obj.GetComponentsInChildren<Transform>(true))
            {
                if (o != obj)
                {
                    remainFungus.Remove(o);

                    o.gameObject.AddComponent<Rigidbody>();
                    o.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 1.5f, hitPoint, ForceMode.Impulse);

                    o.gameObject.AddComponent<BoxCollider>();
                    o.GetComponent<BoxCollider>().center = new Vector3(0, 0.25f, 0);
                    o.GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);

                    (game as GameUI).FungusFall();

                    tapticDelay += Time.deltaTime;

                    if (tapticDelay > 0.1f)
                    {
                        // Taptic
                        Vibration.Vibrate(150);
                        tapticDelay = 0;
                    }

                    // Таймер y
                    DOVirtual.Float(0, 0, fallTime, (x) =>
                    {

                    }).OnComplete(() =>
                    {
                        if (o != null)
                        {
                            o.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * fallForce, hitPoint, ForceMode.Force);

                            // Таймер
                            DOVirtual.Float(0, 0, 3f - fallTime, (x) =>
                            {

                            }).OnComplete(() =>
                            {
                                if (o != null)
                                {
                                    // Удаляем
                                    Destroy(o.gameObject);
                                }
                            });
                        }
                    });
                }
            }
        }

        // Сбрасываем вибрацию
        tapticDelay += Time.deltaTime;

        // On the non-falling path nothing resets tapticDelay, so it is wrapped after 100.
        if (tapticDelay > 100) tapticDelay -= 100;

        // Прогресс
        (game as GameUI).FungusGeneration(remainFungus.Count);

        // At zero the finish is reported at once, and FinishProcedure runs after a 3-second
        // empty-tween timer.
        if (remainFungus.Count <= 0)
        {
            (game as GameUI).FungusFinish();

            // Переводим
            DOVirtual.Float(0, 0, 3, (x) =>
            {

            }).OnComplete(() =>
            {
                FinishProcedure();
            });
        }
    }
    
    /// <summary>
    /// Timeline: at 0 s input and the outgoing tool are disabled. At 0.25 s a press still held
    /// moves to the incoming tool. At 0.607 s the incoming tool shows and character input returns.
    /// From 0.5 s to 1.0 s sprayTool's yaw turns, then toolCanMove returns and isOn flips.
    /// </summary>
    public void SwitchTools()
    {
        // Переключаем
        if (isOn)
        {
            toolCanMove = false;

            // Mathf.Lerp does not wrap angles, so a starting yaw of 270 passes through 135 on its
            // way to 0.
            float first = sprayTool.transform.localEulerAngles.y;
            float second = 0;

            DOVirtual.Float(0, 0, 0.5f, (x) =>
            {

            }).OnComplete(() =>
            {
                DOVirtual.Float(0, 1, 0.5f, (t) =>
                {
                    float value = Mathf.Lerp(first, second, t);

                    Vector3 euler = new Vector3(sprayTool.transform.localEulerAngles.x, value, sprayTool.transform.localEulerAngles.z);

                    sprayTool.transform.localEulerAngles = euler;
                }).OnComplete(() =>
                {
                    toolCanMove = true;
                    isOn = false;
                });
            });

            sprayTool.SetVisual(false);

            environmentSettings.character.move = false;

            // Анимация
            (environmentSettings.character as SmartCharacter).SetAnimation((game as Level).GetAnimation("spray_end_idle"), 0, true);
            (environmentSettings.character as SmartCharacter).SetAnimation(null, 1, false);

            DOVirtual.Float(0, 0, 0.25f, (x) =>
            {

            }).OnComplete(() =>
            {
                // If the spray is still held at 0.25 s, the press carries over to the fungus tool
                // and FixedUpdate starts moving it.
                if (sprayTool.isMouseDown)
                {
                    fungusTool.MouseDown(false);
                    fungusTool.SetVisual(true);

                    isMoving = true;

                    // Анимация
                    (environmentSettings.character as SmartCharacter).SetAnimation((game as Level).GetAnimation("PaintingLittle_end"), 1, false);
                }

                DOVirtual.Float(0, 0, 0.357f, (x) =>
                {

                }).OnComplete(() =>
                {
                    // Shows the fungus tool whether or not a press carried over.
                    fungusTool.SetVisual(true);

                    environmentSettings.character.move = true;
                });
            });
        }
        else
        {
            toolCanMove = false;

            float first = 0;
            // Both branches turn sprayTool: this one from 0 up to the fungus tool's yaw.
            float second = fungusTool.transform.localEulerAngles.y;

            DOVirtual.Float(0, 0, 0.5f, (x) =>
            {

            }).OnComplete(() =>
            {
                DOVirtual.Float(0, 1, 0.5f, (t) =>
                {
                    float value = Mathf.Lerp(first, second, t);

                    Vector3 euler = new Vector3(sprayTool.transform.localEulerAngles.x, value, sprayTool.transform.localEulerAngles.z);

                    sprayTool.transform.localEulerAngles = euler;
                }).OnComplete(() =>
                {
                    toolCanMove = true;
                    isOn = true;
                });
            });

            fungusTool.SetVisual(false);

            environmentSettings.character.move = false;

            // Анимация
            (environmentSettings.character as SmartCharacter).SetAnimation((game as Level).GetAnimation("PaintingLittle_end_idle"), 0, true);
            (environmentSettings.character as SmartCharacter).SetAnimation(null, 1, false);

            DOVirtual.Float(0, 0, 0.25f, (x) =>
            {

            }).OnComplete(() =>
            {
                // If the fungus tool is still held at 0.25 s, the press carries over to the spray
                // and FixedUpdate stops moving the fungus tool.
                if (fungusTool.isMouseDown)
                {
                    sprayTool.MouseDown(false);
                    sprayTool.SetVisual(true);

                    isMoving = false;

                    // Анимация
                    (environmentSettings.character as SmartCharacter).SetAnimation((game as Level).GetAnimation("spray_end"), 1, false);
                }

                DOVirtual.Float(0, 0, 0.357f, (x) =>
                {

                }).OnComplete(() =>
                {
                    sprayTool.SetVisual(true);

                    environmentSettings.character.move = true;
                });
            });
        }
    }

    /// <summary>
    /// Reached from the timer RemoveObject starts once no targets remain.
    /// </summary>
    public void FinishProcedure()
    {
        ReturnProcedureSettings();
    }
}
