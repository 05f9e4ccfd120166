/*
 * Moves and turns this transform toward a target every LateUpdate, and at once on ForceUpdate or
 * on a mode change. Position and rotation follow separate modes, each smoothed over time; None
 * leaves that side untouched. Offsets are added to the followed pose, and the smoothing velocities
 * persist in fields between calls.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    public enum PositionMode
    {
        worldMode, localMode, manualMode, None
    }

    public enum RotationMode
    {
        inheritMode, manualMode, lookAtMode, None
    }

    public PositionMode positionMode;
    public RotationMode rotationMode;
    public Vector3 positionOffset;
    public Vector3 eulerOffset;
    public Vector3 targetPosition;
    public Vector3 targetEulerRotation;
    public float positionSmoothDamp;
    public float rotationSmoothDamp;
    public Transform target;
    /// <summary>
    /// Velocity carried between SmoothDamp calls and shared by all three position modes.
    /// </summary>
    Vector3 vel = Vector3.zero;
    Vector3 shakeVector;
    /// <summary>
    /// Per-axis angular velocities, used only by manualMode rotation.
    /// </summary>
    private float refEulerX;
    private float refEulerY;
    private float refEulerZ;

    void Awake()
    {
    }

    void LateUpdate()
    {
        if (target)
        {
            FollowPosition();
            FollowRotation();
        }
    }

    public void ChangePositionMode(PositionMode mode)
    {
        positionMode = mode;
        ForceUpdate();
    }

    public void ChangeRotationMode(RotationMode mode)
    {
        rotationMode = mode;
        ForceUpdate();
    }

    public void ForceUpdate()
    {
        if (target)
        {
            FollowPosition();
            FollowRotation();
        }
    }

    public void FollowPosition()
    {
        if (positionMode == PositionMode.worldMode)
        {
            // The world target is the target position plus the offset and the shake vector;
            // positionSmoothDamp is roughly the time taken to arrive.
            targetPosition = target.position + positionOffset + shakeVector;
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref vel, positionSmoothDamp);
        }
        else if (positionMode == PositionMode.localMode)
        {
            // Local and manual modes both convert the target into the parent's space and add the
            // offset there, so they need a parent transform.
            targetPosition = transform.parent.InverseTransformPoint(target.position);
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition + positionOffset,
                ref vel, positionSmoothDamp);
        }
        else if (positionMode == PositionMode.manualMode)
        {
            targetPosition = transform.parent.InverseTransformPoint(target.position);
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition,
                targetPosition + positionOffset,
                ref vel, positionSmoothDamp);
        }
        else if (positionMode == PositionMode.None)
        {
            transform.position = transform.position;
        }
    }

    public void FollowRotation()
    {
        if (rotationMode == RotationMode.inheritMode)
        {
            // The blend factor is rotationSmoothDamp times the frame time, unclamped, so a product
            // above 1 extrapolates past the target.
            transform.rotation = Quaternion.SlerpUnclamped(transform.rotation, target.rotation,
                rotationSmoothDamp * Time.deltaTime);
        }
        else if (rotationMode == RotationMode.manualMode)
        {
            // Each axis is smoothed on its own, taking the shorter way around 360 degrees, from the
            // rotation without eulerOffset, and eulerOffset is added afterwards.
            float eulerX = Mathf.SmoothDampAngle(transform.eulerAngles.x - eulerOffset.x, target.eulerAngles.x, ref refEulerX,
                rotationSmoothDamp);
            float eulerY = Mathf.SmoothDampAngle(transform.eulerAngles.y - eulerOffset.y, target.eulerAngles.y, ref refEulerY,
                rotationSmoothDamp);
            float eulerZ = Mathf.SmoothDampAngle(transform.eulerAngles.z - eulerOffset.z, target.eulerAngles.z, ref refEulerZ,
                rotationSmoothDamp);
            transform.eulerAngles = new Vector3(eulerX, eulerY, eulerZ) + eulerOffset;
        }
        else if (rotationMode == RotationMode.lookAtMode)
        {
            Vector3 posTarget = target.position;
            // Aims below the target by up to 15 units: the drop is the height difference minus 20,
            // clamped to between −15 and 0. A target 10 above is aimed at 10 lower, level with
            // this object; one 40 above is aimed at directly; a level target is aimed at 15 below.
            posTarget.y += Mathf.Clamp(target.position.y - transform.position.y - 20, -15, 0);
            Quaternion rotationLook = Quaternion.LookRotation((posTarget - transform.position).normalized);

            // eulerOffset is added as Euler angles after aiming.
            rotationLook = Quaternion.Euler(rotationLook.eulerAngles + eulerOffset);

            transform.rotation = Quaternion.SlerpUnclamped(transform.rotation, rotationLook,
                rotationSmoothDamp * Time.deltaTime);
        }
    }

    public void ChangeOffset(float offsetZ)
    {
        // Replaces only the z offset.
        positionOffset = new Vector3(positionOffset.x, positionOffset.y, offsetZ);
    }

    public void Shake(float strength, float time)
    {
    }

    public Transform GetTarget()
    {
        return target;
    }
}
