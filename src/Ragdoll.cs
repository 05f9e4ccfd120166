/*
 * Switches a Player from its animated character rig to a physics ragdoll and colours both rigs.
 * EnableRagdoll stops the animator and copies the hip velocity. It then syncs rigidbodies and
 * colliders from the character rig onto the ragdoll rig, shows the ragdoll, and takes the player's
 * own rigidbody out of physics. EpicRagdoll applies a single velocity change to ragdoll bodies.
 * ColorPlayer puts one base colour into a property block shared by the character mesh and all
 * ragdoll meshes.
 */
using System.Linq;
using UnityEngine;

public class Ragdoll : MonoBehaviour
{
    public SkinnedMeshRenderer graphicRender;

    public Transform character;

    public Transform ragdoll;

    public Transform originalHip;

    public Rigidbody ragdollHip;

    public Transform[] hands;
    
    public void EpicRagdoll(Player player, bool epic, Vector3? additionalForce)
    {
        Rigidbody[] ragdollRigidbodies = ragdoll.GetComponentsInChildren<Rigidbody>();
        Rigidbody[] childRigidbodies;
        Vector3 push;
        if (epic)
        {
            // In the epic case, only the rigidbodies under the first collider found in the ragdoll
            // get pushed, so which bones move depends on hierarchy order.
            Collider firstCollider = ragdoll.GetComponentInChildren<Collider>();
            childRigidbodies = firstCollider.GetComponentsInChildren<Rigidbody>();
            // A falling player gets its own velocity reversed and scaled, so a velocity of
            // (0,-10,2) becomes a push of (0,15,-3), and additionalForce is ignored. Otherwise the
            // push goes back against moveDirection and up along this transform, plus any
            // additionalForce.
            if (player.rg.linearVelocity.y < 0f)
            {
                push = player.rg.linearVelocity * -1.5f;
            }
            else
            {
                push = -player.moveDirection * 70f + transform.up * 375f;
                if (additionalForce != null)
                {
                    push = push + additionalForce.Value;
                }
            }
        }
        else
        {
            childRigidbodies = ragdollRigidbodies;
            push = -player.rg.linearVelocity * 0.25f;
            player.gameObject.SetActive(false);
        }
        childRigidbodies.ToList<Rigidbody>().ForEach(delegate (Rigidbody x)
        {
            x.AddForce(push, ForceMode.VelocityChange);
        });
    }

    public void EnableRagdoll(Player player)
    {
        player.anim.enabled = false;
        this.ragdollHip.linearVelocity = this.originalHip.GetComponentInParent<Rigidbody>().linearVelocity;
        ComponentsUtils.SyncronizeComponents(this.character.GetComponentsInChildren<Rigidbody>().ToList<Rigidbody>(), this.ragdoll.GetComponentsInChildren<Rigidbody>(true).ToList<Rigidbody>(), true, true);
        ComponentsUtils.SyncronizeComponents(this.character.GetComponentsInChildren<CapsuleCollider>().ToList<CapsuleCollider>(), this.ragdoll.GetComponentsInChildren<CapsuleCollider>(true).ToList<CapsuleCollider>(), true, true);
        ComponentsUtils.SyncronizeComponents(this.character.GetComponentsInChildren<BoxCollider>().ToList<BoxCollider>(), this.ragdoll.GetComponentsInChildren<BoxCollider>(true).ToList<BoxCollider>(), true, true);
        this.ragdoll.gameObject.SetActive(true);
        player.rg.isKinematic = true;
        player.rg.detectCollisions = false;
    }

    public void ColorPlayer(Color color)
    {
        this.graphicRender = (from x in this.character.GetComponentsInChildren<SkinnedMeshRenderer>()
                              where x.sharedMesh != null
                              select x).FirstOrDefault<SkinnedMeshRenderer>();
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        // Reading the renderer's current block first keeps its other overrides, and that same
        // block, with those values, is then set on every ragdoll mesh.
        this.graphicRender.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetColor("_BaseColor", color);
        this.graphicRender.SetPropertyBlock(materialPropertyBlock);
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in this.ragdoll.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            skinnedMeshRenderer.SetPropertyBlock(materialPropertyBlock);
        }
    }
}
