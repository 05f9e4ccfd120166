/*
 * Animates a character head: blinks on a timer, spawns the currently selected wear and hair under
 * holder transforms, turns the head's yaw and runs tweened eye, head and smile motions. Update
 * polls WearManager and HairManager every frame. It replaces a spawned item when the selected id
 * differs from the instance's name. New wear is then rebound to the head's bones by ChangeSkin.
 * Head yaw is always the root's yaw plus headRotation, which MoveHead and ResetHead change and
 * Reset and ResetHead set to zero. While paused, Update does nothing, but tweens already started
 * keep running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HeadAnimator : MonoBehaviour
{
    public SkinnedMeshRenderer head;
    public SkinnedMeshRenderer lips;
    public SkinnedMeshRenderer eyelashes;
    public SkinnedMeshRenderer brows;

    public Transform wearHolder;
    public Transform hairHolder;

    public Transform[] eyes;

    /// <summary>
    /// Chooses between the male and female material sets in ChangeSkin.
    /// </summary>
    public bool male;

    public GameObject[] headHats;

    /// <summary>
    /// x is the lowest and y the highest offset in degrees added to the root's yaw.
    /// </summary>
    public Vector2 minMaxRotation;

    private float blinkTime;
    private float headRotation;

    /// <summary>
    /// Separate SmoothDamp velocities, so the turn in ResetHead and the return to centre do not
    /// share momentum.
    /// </summary>
    private Vector3 headRefEuler;
    private Vector3 headDampEuler;

    private Vector3[] eulerRef;

    // Одежда
    private GameObject tempWear;
    private GameObject tempHair;

    private bool paused;

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset. It
    /// puts the eyes at fixed local positions and sets the head's local yaw to the root's world
    /// yaw.
    /// </summary>
    public void Reset()
    {
        blinkTime = 0;
        headRotation = 0;

        eyes[0].localPosition = new Vector3(0.03316967f, 0.006703305f, 0.07988638f);
        eyes[1].localPosition = new Vector3(-0.03310191f, 0.006703305f, 0.07988638f);

        Vector3 euler = new Vector3(0, head.transform.root.eulerAngles.y, 0);

        head.transform.localEulerAngles = euler;
    }

    /// <summary>
    /// Uses the head renderer's second material slot, so the renderer needs at least two materials.
    /// </summary>
    public void SetEyes(Texture eyesTexture)
    {
        // Устанавливаем глаза
        head.materials[1].SetTexture("_MainTex", eyesTexture);
    }

    private void Update()
    {
        if (paused) return;

        // Моргаем
        blinkTime += Time.deltaTime;

        // Every 3 s the eyes blink: over 0.2 s blend shape 1 goes from 0 to 100 and back to 0.
        if (blinkTime >= 3)
        {
            // t runs from 1 to 3, so PingPong gives 1, 0, 1 at t = 1, 2, 3, and the weight goes 0,
            // 100, 0.
            DOVirtual.Float(1, 3, 0.2f, (t) =>
            {
                float s = Mathf.PingPong(t, 1f);

                head.SetBlendShapeWeight(1, Mathf.Lerp(100, 0, s));
            });

            // The counter restarts as soon as a blink begins, so blinks start every 3 s.
            blinkTime = 0;
        }

        // Устанавливаем одежду
        if (wearHolder != null && WearManager.instance.current != null)
        {
            // ChangeSkin(false) rebinds each new wear to the head's bones and applies the white
            // material set.
            if (tempWear == null || (tempWear != null && tempWear.name != WearManager.instance.current.id))
            {
                // Удаляем старый предмет
                if (tempWear != null)
                {
                    GameObject.Destroy(tempWear);
                }

                // Добавляем новый
                tempWear = GameObject.Instantiate(WearManager.instance.current.asset);

                tempWear.name = WearManager.instance.current.id;
                tempWear.transform.parent = wearHolder;

                tempWear.transform.localPosition = Vector3.zero;
                tempWear.transform.localEulerAngles = Vector3.zero;
                tempWear.transform.localScale = new Vector3(1, 1, 1);

                ChangeSkin(false);
            }
        }

        // With no holder, no selection or the id "none", any spawned hair is destroyed.
        if (hairHolder != null && HairManager.instance.current != null && HairManager.instance.current.id != "none")
        {
            if (tempHair == null || (tempHair != null && tempHair.name != HairManager.instance.current.id))
            {
                // Удаляем старый объект
                if (tempHair != null)
                {
                    GameObject.Destroy(tempHair);
                }

                // Добавляем новый
                tempHair = GameObject.Instantiate(HairManager.instance.current.asset);
                tempHair.name = HairManager.instance.current.id;
                tempHair.transform.parent = hairHolder;

                tempHair.transform.localPosition = Vector3.zero;
                tempHair.transform.localEulerAngles = Vector3.zero;
                tempHair.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else if (tempHair != null)
        {
            GameObject.Destroy(tempHair);
        }
    }

    public void MoveHead(Vector3 moveDirection)
    {
        // Example: x = 5 adds 10 degrees. At 25 with limits (-30, 30), the result clamps to 30.
        headRotation += moveDirection.x * 2f;

        headRotation = Mathf.Clamp(headRotation, minMaxRotation.x, minMaxRotation.y);

        Vector3 rotationEuler = new Vector3(0, head.transform.root.eulerAngles.y + headRotation, 0);

        // One damping step per call over 0.5 s, so the head reaches its target only across
        // repeated calls.
        head.transform.localEulerAngles = SmoothDampAngles(head.transform.localEulerAngles, rotationEuler, ref headRefEuler, 0.5f);
    }

    /// <summary>
    /// Vector3.SmoothDamp for Euler angles: each axis goes the short way round, so a yaw of 0
    /// damped toward -20 settles at 340 instead of spinning through 180.
    /// </summary>
    private Vector3 SmoothDampAngles(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
    {
        return new Vector3(Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime),
            Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime),
            Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime));
    }

    public void SetHat()
    {

    }

    public void BlinkEyes()
    {
        // Closes the eyes and leaves them closed until Update's next blink tween ends at 0.
        head.SetBlendShapeWeight(1, 100);
    }

    public void LookEyes(Vector3 target)
    {

    }

    /// <summary>
    /// For 0.25 s it turns each eye's parent away from the point 11 units before the camera at the
    /// screen position. After 2 s it moves the eyes outward by up to 0.0085, then back to the
    /// offset set at the end.
    /// </summary>
    public void ResetEyes()
    {
        // Блокируем глаза
        DOVirtual.Float(Input.mousePosition.x, 0, 0.25f, (t) =>
        {
            float value = Mathf.Lerp(Input.mousePosition.x, 0, t);

            Vector3 point = new Vector3(value, Input.mousePosition.y, 0);

            Vector3 left = eyes[1].position - GameCamera.instance.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(point.x, point.y, 11));
            Vector3 right = eyes[0].position - GameCamera.instance.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(point.x, point.y, 11));

            left = left.normalized;
            right = right.normalized;

            // Both vectors are unit length, so the distance is between 0 and 2. At 1 or more each
            // eye blends toward the other's direction, otherwise toward the mirrored one.
            float distance = Vector3.Distance(right, -left);

            if (distance >= 1)
            {
                eyes[0].transform.parent.up = -Vector3.Lerp(right, left, 0.1f * Time.deltaTime);
                eyes[1].transform.parent.up = -Vector3.Lerp(left, right, 0.1f * Time.deltaTime);
            }
            else
            {
                eyes[0].transform.parent.up = -Vector3.Lerp(right, -left, 0.1f * Time.deltaTime);
                eyes[1].transform.parent.up = -Vector3.Lerp(left, -right, 0.1f * Time.deltaTime);
            }
        }).OnComplete(() =>
        {
            DOVirtual.Float(0, 0, 2f, (x) =>
            {

            }).OnComplete(() =>
            {
                // Стремимся к 0
                DOVirtual.Float(0, 1, 0.25f, (t) =>
                {
                    float value = Mathf.Lerp(0, 0.0085f, t);

                    eyes[0].localPosition = new Vector3(0.03316967f + value, eyes[0].localPosition.y, eyes[0].localPosition.z);
                    eyes[1].localPosition = new Vector3(-0.03310191f - value, eyes[1].localPosition.y, eyes[1].localPosition.z);
                }).OnComplete(() =>
                {
                    DOVirtual.Float(0, 1, 0.25f, (t) =>
                    {
                        float value = Mathf.Lerp(0.0085f, 0.006703305f, t);

                        eyes[0].localPosition = new Vector3(0.03316967f + value, eyes[0].localPosition.y, eyes[0].localPosition.z);
                        eyes[1].localPosition = new Vector3(-0.03310191f - value, eyes[1].localPosition.y, eyes[1].localPosition.z);
                    });
                });
            });
        });
    }

    public void ResetHead()
    {
        // Блокируем голову
        DOVirtual.Float(0, 0, 0.25f, (x) =>
        {

        }).OnComplete(() =>
        {
            // Стремимся к 0
            DOVirtual.Float(0, 1, 0.25f, (t) =>
            {
                // Example: on a screen 1080 wide with the mouse at x 740, direction.x is 540 − 740
                // = -200. That adds -400 degrees, which the clamp limits to minMaxRotation.x.
                float value = Mathf.Lerp(Input.mousePosition.x, Screen.width / 2, t);

                Vector3 point = new Vector3(value, Input.mousePosition.y, 0);

                Vector3 direction = new Vector3(Screen.width / 2, 0, 0) - point;

                headRotation += direction.x * 2f;
                headRotation = Mathf.Clamp(headRotation, minMaxRotation.x, minMaxRotation.y);

                Vector3 rotationEuler = new Vector3(0, head.transform.root.eulerAngles.y + headRotation, 0);

                head.transform.localEulerAngles = SmoothDampAngles(head.transform.localEulerAngles, rotationEuler, ref headRefEuler, 0.5f);
            }).OnComplete(() =>
            {
                // Возвращаем голову в центр
                DOVirtual.Float(0, 1, 0.25f, (t) =>
                {
                    Vector3 rotationEuler = new Vector3(0, head.transform.root.eulerAngles.y, 0);

                    head.transform.localEulerAngles = SmoothDampAngles(head.transform.localEulerAngles, rotationEuler, ref headDampEuler, 0.5f);
                }).OnComplete(() =>
                {
                    // After the head returns to the root's yaw, the offset is cleared so the next
                    // MoveHead starts from centre.
                    headRotation = 0;
                });
            });
        });
    }

    public void Smile()
    {
        // The tween value is unused. Each update sets shapes 12 and 13 to 66, holds them for 4 s,
        // then sets them back to 0.
        DOVirtual.Float(0, 1000, 0.25f, (x) =>
        {
            head.SetBlendShapeWeight(12, 66);
            head.SetBlendShapeWeight(13, 66);
        }).OnComplete(() =>
        {
            DOVirtual.Float(0, 0, 4f, (x) =>
            {

            }).OnComplete(() =>
            {
                DOVirtual.Float(0, 1000, 0.25f, (x) =>
                {
                    head.SetBlendShapeWeight(12, 0);
                    head.SetBlendShapeWeight(13, 0);
                });
            });
        });
    }

    public void ChangeSkin(bool black)
    {
        if (tempWear != null && tempWear.GetComponentsInChildren<SkinnedMeshRenderer>().Length > 0)
        {
            // Each wear skinned mesh ends up with no parent and uses the bones and root bone of
            // the first SkinnedMeshRenderer on the head or its parents.
            tempWear.GetComponentsInChildren<SkinnedMeshRenderer>()[0].transform.parent = transform;

            SkinnedMeshRenderer[] list = tempWear.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < list.Length; i++)
            {
                list[i].transform.parent = null;

                SkinnedMeshRenderer skin = list[i];

                skin.bones = head.GetComponentInParent<SkinnedMeshRenderer>().bones;

                skin.rootBone = head.GetComponentInParent<SkinnedMeshRenderer>().rootBone;

                // Проверяем материал
                if (male == true)
                {
                    if (black) list[i].material = BodyManager.instance.materialBlackMale;
                    else list[i].material = BodyManager.instance.materialWhiteMale;
                }
                else
                {
                    if (black) list[i].material = BodyManager.instance.materialBlackFemale;
                    else list[i].material = BodyManager.instance.materialWhiteFemale;
                }

                // Any exception from the texture check is swallowed, so the remaining meshes and
                // the head material are still set.
                try
                {
                    // Проверяем текстуру прозрачности
                    if (skin.material.GetTexture("_MultiTex") != null)
                    {
                        skin.material.EnableKeyword("TRANSPARENT");

                        skin.material.EnableKeyword("SMOOTHNESS");
                        skin.material.EnableKeyword("NORMAL");
                        skin.material.EnableKeyword("COLOR");
                    }
                }
                catch { }
            }

            // Материал головы
            if (male == true)
            {
                if (black) head.material = BodyManager.instance.faceMaterials[1];
                else head.material = BodyManager.instance.faceMaterials[0];
            }
            else
            {
                if (black) head.material = BodyManager.instance.faceMaterials[3];
                else head.material = BodyManager.instance.faceMaterials[2];
            }

            // Заменяем шляпу
            List<UIToolObject> toolObjects = WearManager.instance.current.toolObjects.FindAll(x => x.name.Contains("hat"));

            MeshFilter[] meshes = head.GetComponentsInChildren<MeshFilter>(true);

            for (int t = 0; t < toolObjects.Count; t++)
            {
                List<MeshFilter> filters = new List<MeshFilter>(Array.FindAll(meshes, x => x.sharedMesh.name == toolObjects[t].mesh.name));

                if (filters.Count > 0)
                {
                    // Of the head meshes named like a hat tool's mesh, the first not directly
                    // under head gets that mesh. If every match is under head, Find returns null
                    // and the assignment throws.
                    Array.Find(filters.ToArray(), x => x.transform.parent != head).sharedMesh = toolObjects[t].mesh;
                }
            }
        }
    }

    public void WearBody()
    {
    }

    /// <summary>
    /// A paused head neither blinks, changes wear nor follows the tool.
    /// </summary>
    public void PauseAnimation(bool pause)
    {
        paused = pause;
    }

    /// <summary>
    /// Turns the head by the input direction, or without one toward the tool's side of the head.
    /// </summary>
    public void PositionalMove(Vector3 toolPosition, Vector3? moveDirection)
    {
        // The tool's position in head space stands in for a direction, so its local x drives the
        // turn: a tool 0.1 to the head's local right adds 0.2 degrees.
        MoveHead(moveDirection ?? head.transform.InverseTransformPoint(toolPosition));
    }
}
