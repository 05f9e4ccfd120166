/*
 * Moves a hand-held tool on a Rigidbody across surfaces found by raycasts or box overlaps, tilts
 * it to the surface normal and leans its graphic with the move direction. It also paints or erases
 * the PaintTarget canvases it touches. InitTool records the rest pose that ResetTool and
 * AlignToSurface return to and seeds the damping fields, so it must run before the move and align
 * methods; EnableMinigameMode calls it. PaintLogic goes through CollisionTool and
 * EnableTargetPaint, which set the shared canvas and temporalPaintTexture. Each physics step
 * FindKey treats that texture as one gate: while it is set, a KeyTarget near the tool triggers the
 * level check and a tool transition.
 */
using UnityEngine;
using Es.InkPainter;
using System;
using System.Linq;
using Gley.MasterAudio;
using Extensions.HelperFunctions;

public partial class ToolHandler : MonoBehaviour
{
    /// <summary>
    /// RotateTool leans the graphic on the chosen local axis, or turns it to face the motion with
    /// LookAtMoveDirection; none matches no branch there and leaves the graphic untouched.
    /// </summary>
    public enum RotateAxis { X, Y, Z, LookAtMoveDirection, none }
    [Header("References")]
    public Rigidbody toolRg;
    public Transform toolGraphic;
    public Animator toolAnimation;
    public Transform toolPointer;
    public SkinnedMeshRenderer toolSkinned;

    [Header("Tool Config")]
    public float toolSpeed;
    public RotateAxis toolRotationMode;
    /// <summary>
    /// x is the lean in degrees at full negative input and y the lean at full positive input;
    /// RotateTool scales from 0 toward them by the input component.
    /// </summary>
    public Vector2 toolRotationAngle;
    /// <summary>
    /// AlignToSurface, MoveAboveSurface and PaintLogic's height ray look for the surface on this
    /// layer.
    /// </summary>
    public LayerMask moveLayer;
    public LayerMask invisibleWallLayer;
    /// <summary>
    /// Every pointer overlap, box, ray and key search queries only this layer.
    /// </summary>
    public LayerMask collisionLayer;
    /// <summary>
    /// collisionRadius is the pointer sphere radius, the box half size, the RaycastTool ray length,
    /// and half of it in seconds is FindKey's check spacing; pickupKeyRadius is the sphere around
    /// the tool origin used to find keys.
    /// </summary>
    public float collisionRadius, pickupKeyRadius;

    /// <summary>
    /// PaintLogic compares this to "Eyebrow" to swap the target's children.
    /// </summary>
    public string toolName;

    public GameObject[] toolSkins;
    public ParticleSystem[] toolSfx;

    private Vector3 graphicBaseLocalEuler, toolBaseEuler;
    /// <summary>
    /// SmoothDamp velocity shared by both move methods; when no surface is found they overwrite it
    /// with the current position.
    /// </summary>
    private Vector3 moveRefDamp;
    private bool needToCheck;
    private float timeToCheck;

    /// <summary>
    /// EnableTargetPaint sets this; non-null enables the key search, and null makes FindKey drop
    /// the canvas.
    /// </summary>
    public Texture2D temporalPaintTexture;

    /// <summary>
    /// Ink canvas of the last enabled target, which PaintLogic positions and hands to the
    /// PaintCanvas.
    /// </summary>
    InkCanvas canvas;

    public void InitTool()
    {
        toolBaseEuler = transform.eulerAngles;
        graphicBaseLocalEuler = toolGraphic.localEulerAngles;
        dampEuler = toolBaseEuler;
        moveRefDamp = transform.position;
        refEuler = toolBaseEuler;
        SetupSkin(GameManager.instance.CurrentSkinIndex);
    }

    /// <summary>
    /// Only the skin at index is active; an index outside the array matches no i and hides every
    /// skin.
    /// </summary>
    void SetupSkin(int index)
    {
        for (int i = 0; i < toolSkins.Length; i++)
        {
            toolSkins[i].SetActive(index == i);
        }
    }

    private void FixedUpdate()
    {
        FindKey();
    }

    void FindKey()
    {
        // With collisionRadius 0.4, at least 0.2 seconds must separate Time.time from timeToCheck.
        bool timeHasPass = Time.time - timeToCheck >= collisionRadius * 0.5f;
        bool notNull = temporalPaintTexture != null;

        if (timeHasPass && notNull)
        {
            // The predicate uses UnityEngine.Object's bool conversion, so the first overlapping
            // collider with a KeyTarget component is picked.
            Collider keyColl = Physics.OverlapSphere(transform.position, pickupKeyRadius, collisionLayer).FirstOrDefault(x => x.GetComponent<KeyTarget>()).SafeGet();

            bool keyFound = keyColl != null;

            if (keyFound)
            {
                // The level check runs before the tool transition receives the key.
                if(keyColl.TryGetComponent(out KeyTarget currentKey))
                {
                    LevelManager.instance.CheckAllSpotsFilled();
                    GameManager.instance.ToolTransition(currentKey);
                }
            }
        }

        // Whenever temporalPaintTexture is null the cached canvas is dropped too, keeping the two
        // paired.
        if (temporalPaintTexture == null)
        {
            canvas = null;
        }
    }

    /// <summary>
    /// With raycast true the callback gets the first overlapping collider of any kind, null when
    /// none, and the result says whether anything overlapped. Otherwise only a collider with a
    /// PaintTarget counts: it plays the collision sound and calls back once, and without one false
    /// is returned with no callback.
    /// </summary>
    public bool CollisionTool(Action<Collider> onCollision, bool raycast = false)
    {
        Collider[] collide = Physics.OverlapSphere(toolPointer.transform.position, collisionRadius, collisionLayer.value);
       
        if(raycast)
        {
            onCollision?.Invoke(collide.FirstOrDefault());
            return collide.Length > 0;
        }

        Collider paint = collide.FirstOrDefault(i => i.GetComponent<PaintTarget>());
        if (paint != null)
        {
            AudioController.Instance.PlaySoundBurst(4, 0.45f, "ToolCollision");
            onCollision?.Invoke(paint);
            return true;
        }

        return false;
    }

    public bool RaycastTool(Action<RaycastHit> onCollision)
    {
        // A miss leaves hit.transform null, which skips the callback and returns false.
        Physics.Raycast(toolPointer.position, Vector3.down, out RaycastHit hit, collisionRadius, collisionLayer.value, QueryTriggerInteraction.Ignore);

        if (hit.transform != null)
        {
            onCollision?.Invoke(hit);
        }

        return hit.transform != null;
    }

    public bool OverlapBoxTool(Action<Collider> onCollision)
    {
        // The box has half extents of collisionRadius on every axis and is turned like the
        // graphic; only the first collider is passed on.
        Collider[] hit = Physics.OverlapBox(toolPointer.position, Vector3.one * collisionRadius, Quaternion.Euler(toolGraphic.eulerAngles), collisionLayer.value);

        if (hit.FirstOrDefault() != null)
        {
            onCollision?.Invoke(hit.FirstOrDefault());
        }

        return hit.FirstOrDefault() != null;
    }

    public bool MoveAlongSurface(bool isMoving, Vector3 moveDirection)
    {
        // Aims at the collider's x and z at the tool's own height, pushed by
        // moveDirection*toolSpeed*deltaTime. With toolSpeed 5, deltaTime 0.02 and direction
        // (1,0,0) the aim is 0.1 past the collider's x. The smooth time is 0.025 s while moving
        // and 0.2 s idle.
        bool collision = OverlapBoxTool((onHit) => {

            Vector3 destiny = Vector3.SmoothDamp(transform.position, new Vector3(onHit.transform.position.x, transform.position.y, onHit.transform.position.z) + moveDirection * toolSpeed * Time.deltaTime, ref moveRefDamp, isMoving ? 0.025f : 0.2f);

            toolRg.MovePosition(destiny);
        });

        if (!collision)
        {
            moveRefDamp = transform.position;
        }

        return collision;
    }

    public bool MoveAboveSurface(Vector3 moveDirection)
    {
        // Casts 3 units down from 0.5 above the animated transform, ignoring triggers; inside the
        // hit branch moveCol is true, so the smooth time used is always 0.025.
        bool moveCol = Physics.Raycast(toolAnimation.transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit hitMove, 3f, moveLayer.value, QueryTriggerInteraction.Ignore);

        if (moveCol)
        {
            Vector3 destiny = Vector3.SmoothDamp(transform.position, new Vector3(hitMove.point.x, transform.position.y, hitMove.point.z) + moveDirection * toolSpeed * Time.deltaTime, ref moveRefDamp, moveCol ? 0.025f : 0.2f);
            toolRg.MovePosition(destiny);
        }
        else
        {
            moveRefDamp = transform.position;
        }

        return moveCol;
    }

    /// <summary>
    /// graphic true restores the graphic's rest local rotation first. On a hit the tool's up is
    /// turned to the surface normal and the x and z tilt are limited, while y is kept. On a miss
    /// graphic true copies the tool's world rotation to the graphic and pointer true returns the
    /// tool to its rest rotation.
    /// </summary>
    public bool AlignToSurface(bool pointer, bool graphic, float Clamp = 1f)
    {
        if(graphic)
        {
            toolGraphic.localEulerAngles = graphicBaseLocalEuler;
        }

        bool align = Physics.Raycast(toolAnimation.transform.position + Vector3.up, Vector3.down, out RaycastHit hit, 3f, moveLayer.value);

        if(align)
        {
            Vector3 normAngle = hit.normal * Clamp;
            Vector3 eul = (Quaternion.FromToRotation(Vector3.up, normAngle) * transform.rotation).eulerAngles;

            // Tilt is limited to Clamp degrees either way, so with Clamp 1 an x of 5 becomes 1 and
            // one of 348 (-12) becomes -1.
            eul.x = Mathf.Clamp(Mathf.DeltaAngle(0, eul.x), -Clamp, Clamp);
            eul.z = Mathf.Clamp(Mathf.DeltaAngle(0, eul.z), -Clamp, Clamp);
            
            transform.eulerAngles = eul;
            return true;
        }

        toolGraphic.rotation = graphic ? Quaternion.Euler(transform.eulerAngles) : toolGraphic.rotation;
        transform.eulerAngles = pointer ? toolBaseEuler : transform.eulerAngles;

        return false;
    }

    /// <summary>
    /// CollisionTool runs without raycast, so the callback runs only for a collider with a
    /// PaintTarget, and the return says whether one overlapped.
    /// </summary>
    public bool PaintLogic(bool isMoving, Vector3 moveDirection, PaintCanvas currentPaint, Action onCheck, bool toolAlongSurface = false, bool erase = false, Action<RaycastHit, InkCanvas> onHitOverride = null)
    {
        bool found = CollisionTool((collider) =>
         {
             PaintTarget tooltarget = collider.GetComponent<PaintTarget>();

             // Targets are cleared on every PaintTarget overlap, before the procedure check, so a
             // mismatched procedure still clears them.
             currentPaint.ClearTargets();

             if (tooltarget != null && GameManager.instance.currentProcedure == tooltarget.procedureRequired)
             {
                 if (toolName == "Eyebrow")
                 {
                     tooltarget.transform.GetChild(1).gameObject.SetActive(true);
                     tooltarget.transform.GetChild(0).gameObject.SetActive(false);
                 }

                 // Brush and Lip paint types also reset the graphic to its rest rotation while
                 // aligning.
                 if (tooltarget.onCanvas && !tooltarget.onlyToolAlign)
                 {
                     AlignToSurface(false, currentPaint.paintType == PaintCanvas.PaintType.Brush || currentPaint.paintType == PaintCanvas.PaintType.Lip);
                 }

                 Physics.Raycast(toolAnimation.transform.position, -transform.up, out RaycastHit hitMove, 3f, moveLayer);

                 // Must come before any use of canvas below, because it assigns the target's
                 // canvas.
                 EnableTargetPaint(tooltarget);

                 // Canvas placement. On-canvas targets are placed in world space at the collider's
                 // x and z plus the offset, with height from hitMove; others are placed locally.
                 // inkScale (1,1,1) gives (1,2,2) in the first case and (2,2,2) in the second.
                 if (tooltarget.onlyToolAlign && !erase)
                 {
                     if (tooltarget.onCanvas)
                     {
                         canvas.transform.localScale = new Vector3(tooltarget.inkScale.x, tooltarget.inkScale.y * 2, tooltarget.inkScale.z * 2);
                         canvas.transform.rotation = tooltarget.inkRotation;
                         canvas.transform.position = new Vector3(collider.transform.position.x + tooltarget.velocityOffset.x, hitMove.point.y + tooltarget.velocityOffset.y, collider.transform.position.z + tooltarget.velocityOffset.z);
                     }
                     else
                     {
                         canvas.transform.localScale = new Vector3(tooltarget.inkScale.x * 2, tooltarget.inkScale.y * 2, tooltarget.inkScale.z * 2);
                         canvas.transform.localRotation = tooltarget.inkRotation;
                         canvas.transform.localPosition = tooltarget.velocityOffset;
                     }
                 }

                 // Stops after placement, so no painting, sound, fade or coverage check follows.
                 if (tooltarget.executeOnlyOnce)
                 {
                     return;
                 }

                 // Paints only when the first Canvas-layer collider on the ray from the pointer to
                 // the target is the same collider that overlapped.
                 Physics.Raycast(toolPointer.position, tooltarget.transform.position - toolPointer.position, out RaycastHit hit, Mathf.Infinity, LayerMask.GetMask("Canvas"));

                 if (hit.collider != null && !tooltarget.onlyToolAlign && hit.collider.transform == collider.transform)
                 {
                     // The override runs before the canvas and colour are assigned and in addition
                     // to Execute or Erase, not instead of them.
                     onHitOverride?.Invoke(hit, canvas);

                     currentPaint.canvas = canvas;

                     currentPaint.paintColor = tooltarget.paintColor;

                     if (!erase)
                     {
                         currentPaint.Execute(hit);
                     }
                     else
                     {
                         currentPaint.Erase(hit);
                     }

                     PlayToolSound(moveDirection, tooltarget);

                     if (isMoving)
                     {
                         onCheck?.Invoke();
                     }
                 }

                 if (tooltarget.wasInit && isMoving && !erase)
                 {
                     return;
                 }

                 if (moveDirection != Vector3.zero && isMoving && !erase)
                 {
                     MasterAudio.FadeSoundGroupToVolume("ToolSFX", tooltarget.audioInitVolume, 0.125f);
                 }

                 if (isMoving && !erase)
                 {
                     // The pixel at the texture's centre decides coverage: alpha above 0 means the
                     // paint reached the middle; Sticker skips this test.
                     InkTexture texPaint = canvas.Find<InkTexture>("paintedTex");

                     Color currentPaintColor = texPaint.texture.GetPixel(texPaint.texture.width / 2, texPaint.texture.height / 2);

                     bool validPaint = currentPaintColor.a > 0 ? true : false;

                     if ((currentPaint.paintType == PaintCanvas.PaintType.Sticker || validPaint))
                     {
                         tooltarget.DisableCollision();

                         currentPaint.executed = true;

                         if (tooltarget.onlyToolAlign)
                             AlignToSurface(false, false);
                     }

                     // Set even when coverage failed, so the centre test happens on one moving
                     // pass only.
                     tooltarget.wasInit = true;
                 }
             }
         });

        return found;
    }

    public void PlayToolSound(Vector3 moveDirection, PaintTarget paint)
    {
        // Sound is handed to the target only while moving and when the target does not skip audio.
        if (moveDirection != Vector3.zero)
        {
            if (!paint.skipAudio)
            {
                paint.SetAudioSource();
            }
        }
    }

    /// <summary>
    /// Worked example for X mode with toolRotationAngle (20,30): z -0.5 targets Lerp(0,-20,0.5) =
    /// -10, z 1 targets 30, and zero input targets 0. LerpAngle then eases toward the target at
    /// deltaTime*10 per frame. Y mode uses the x input and Z mode the z input. LookAtMoveDirection
    /// blends the tool's forward toward the motion, or toward -right when idle.
    /// </summary>
    public void RotateTool(Vector3 moveDirection)
    {
        if (toolRotationMode == RotateAxis.X)
        {
            dampEuler.x = Mathf.LerpAngle(toolGraphic.localEulerAngles.x, moveDirection.magnitude == 0 ? 0 : moveDirection.z < 0f ? Mathf.Lerp(0, -toolRotationAngle.x, Mathf.Abs(moveDirection.z)) :
            Mathf.Lerp(0, toolRotationAngle.y, moveDirection.z), Time.deltaTime * 10);

            toolGraphic.localEulerAngles = new Vector3(
            dampEuler.x, toolGraphic.localEulerAngles.y, toolGraphic.localEulerAngles.z);
        }

        if (toolRotationMode == RotateAxis.Y)
        {
            dampEuler.y = Mathf.LerpAngle(toolGraphic.localEulerAngles.y, moveDirection.magnitude == 0 ? 0 : moveDirection.x < 0f ? Mathf.Lerp(0, -toolRotationAngle.x, Mathf.Abs(moveDirection.x)) :
          Mathf.Lerp(0, toolRotationAngle.y, moveDirection.x), Time.deltaTime * 10);

            toolGraphic.localEulerAngles = new Vector3(
            toolGraphic.localEulerAngles.x, dampEuler.y, toolGraphic.localEulerAngles.z);
        }

        if (toolRotationMode == RotateAxis.Z)
        {
            dampEuler.z = Mathf.LerpAngle(toolGraphic.localEulerAngles.z, moveDirection.magnitude == 0 ? 0 : moveDirection.z < 0f ? Mathf.Lerp(0, -toolRotationAngle.x, Mathf.Abs(moveDirection.z)) :
              Mathf.Lerp(0, toolRotationAngle.y, moveDirection.z), Time.deltaTime * 10);

            toolGraphic.localEulerAngles = new Vector3(
            toolGraphic.localEulerAngles.x, toolGraphic.localEulerAngles.y, dampEuler.z);
        }

        if (toolRotationMode == RotateAxis.LookAtMoveDirection)
        {
            if (moveDirection != Vector3.zero)
                toolGraphic.forward = Vector3.Lerp(transform.forward, moveDirection, Time.deltaTime * 15);
            else
                toolGraphic.forward = Vector3.Lerp(transform.forward, -transform.right, Time.deltaTime * 15);
        }
    }

    /// <summary>
    /// dampEuler holds the last eased angles and starts at the rest rotation from InitTool.
    /// </summary>
    Vector3 dampEuler, refEuler;

    public void StopToolSfx()
    {
        for (int i = 0; i < toolSfx.Length; i++)
        {
            // Null entries are skipped; true also stops child systems, and their particles are
            // cleared.
            if (toolSfx[i] != null)
                toolSfx[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    float currentToolRotation = 0f;

    public void ResetTool()
    {
        // Re-applies the current skin and the rest rotations stored by InitTool.
        SetupSkin(GameManager.instance.CurrentSkinIndex);
        transform.eulerAngles = toolBaseEuler;
        toolGraphic.localEulerAngles = graphicBaseLocalEuler;
    }

    [HideInInspector]
    public bool isMouseDown;

    /// <summary>
    /// Hands the tool to the player: the rest pose is captured and the tool is shown.
    /// </summary>
    public void EnableMinigameMode()
    {
        gameObject.SetActive(true);
        InitTool();
        SetVisual(true);
    }

    /// <summary>
    /// Releases the press and clears the particles, but leaves the object and its graphic active.
    /// </summary>
    public void DisableMinigameMode()
    {
        isMouseDown = false;
        StopToolSfx();
    }

    public void PlayParticles()
    {
        for (int i = 0; i < toolSfx.Length; i++)
        {
            if (toolSfx[i] != null)
                toolSfx[i].Play();
        }
    }

    public void SetVisual(bool visible)
    {
        // Only the graphic child is toggled, so physics and the key search keep running.
        toolGraphic.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Presses the tool; a press handed over from another tool passes false and starts no particles.
    /// </summary>
    public void MouseDown(bool withSfx)
    {
        isMouseDown = true;

        if (withSfx)
            PlayParticles();
    }

    /// <summary>
    /// The target's ink canvas becomes the one PaintLogic places and paints, and its texture the
    /// one the key search waits for.
    /// </summary>
    public void EnableTargetPaint(PaintTarget target)
    {
        canvas = target.inkCanvas;
        canvas.gameObject.SetActive(true);
        temporalPaintTexture = canvas.InkPaint.texture;
    }
}
