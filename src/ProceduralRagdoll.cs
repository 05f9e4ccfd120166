/*
 * Switches two lists of rigidbodies between kinematic and physics-driven states, with balance
 * recording which state is active. It can also push the balance parts horizontally along the hip's
 * velocity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class ProceduralRagdoll : MonoBehaviour
{
    [System.Serializable]
    public class BodyPart{
        public Rigidbody rg;
        public float force;
    }

    public Player characterLogic;
    public Transform character, ragdoll, originalHip, ragdollHip;
    public List<BodyPart> partsForBalance, legs;
    public Rigidbody hip;
    public float breakBalanceMagnitude;

    public bool balance;
    public float resetBalanceTime;

    public Vector3 closestFloor;
    public Rigidbody testHit;
    public float force;

    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
    }

    public void EnableRagdoll(){
        // Moves the physics hip onto the ragdoll hip before the bodies are released, so the
        // simulation starts from that spot.
        hip.transform.position = ragdollHip.position;

        foreach(BodyPart bp in partsForBalance){
            bp.rg.isKinematic = false;
        }

        foreach(BodyPart l in legs){
            l.rg.isKinematic = false;
        }

        balance = true;
    }

    public void DisableRagdoll(){
        foreach(BodyPart bp in partsForBalance){
            bp.rg.isKinematic = true;
        }

        foreach(BodyPart l in legs){
            l.rg.isKinematic = true;
        }

        // Puts the ragdoll hip back at its rest pose, 0.4 units below its parent.
        ragdollHip.localPosition = new Vector3(0, -0.4f, 0);
        ragdollHip.localRotation = Quaternion.identity;

        balance = false;
    }

    private void Balance(){
        Vector3 dir = hip.velocity;
        
        if (dir.magnitude > breakBalanceMagnitude){
            balance = false;
            // Invoke looks up the method by its name string, so renaming DisableRagdoll breaks
            // this call.
            Invoke("DisableRagdoll", resetBalanceTime);
        }
       
        foreach(BodyPart x in partsForBalance){
            // VelocityChange ignores mass: a force of 0.5 with hip velocity (2, 1, 4) adds (1, 0,
            // 2).
            Vector3 f = new Vector3(x.force * dir.x, 0, x.force * dir.z);
            x.rg.AddForce(f, ForceMode.VelocityChange);
        }
    }

    private void DebugHit(){
        // Points from this object toward closestFloor.
        testHit.AddForce(-(transform.position - closestFloor).normalized * force);
    }

}
