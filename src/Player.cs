/*
 * Holds the per-character state that other components read, such as the rigidbody, animator,
 * ragdoll, movement direction, speed, and the dead and fever flags; Ragdoll reads rg, anim and
 * moveDirection from it. As shown, every method has an empty body, so the bool overload of
 * UpdateRigidbodyAlongCollider returns false and GetRaycastDownAtNewPosition reports a default hit
 * with false. Graphic, Behaviour, Movement, FeverMode and Dead are virtual, so a subclass can
 * override them.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public Rigidbody rg;

    public Animator anim;

    public Transform graphic;

    public Ragdoll ragdoll;

    public bool isMoving;

    public bool isBot;

    public Vector3 moveDirection;

    public float speed;

    public float currentSpeed;

    public float feverModeTime;

    public bool Cutscene;

    public bool dead;

    public bool feverMode;

    public string nickname;

    public void ColorMesh(Color color)
    {
    }

    public void SetSpeed(float _speed)
    {
    }

    public virtual void Graphic()
    {
    }

    public virtual void Behaviour()
    {
    }

    public virtual void Movement()
    {
    }

    public virtual void FeverMode(float time = 2f, bool upgrades = true)
    {
    }

    public virtual void Dead()
    {
    }

    public static void AssignClosestPlayer()
    {
    }

    public static bool UpdateRigidbodyAlongCollider(Rigidbody rg, Vector3 movementDirection, float speed, ref Vector3 refDampedEuler, float smoothTime, LayerMask colliderLayer, LayerMask? blockLayer = null)
    {
        return false;
    }

    public static void UpdateRigidbodyAlongCollider(Rigidbody rg, Vector3 movementDirection, float speed, LayerMask colliderLayer, LayerMask? blockLayer = null)
    {
    }

    private static bool GetRaycastDownAtNewPosition(Rigidbody rg, Vector3 movementDirection, float speed, LayerMask colliderLayer, LayerMask? blockLayer, out RaycastHit hitInfo)
    {
        hitInfo = default(RaycastHit);
        return false;
    }
}
