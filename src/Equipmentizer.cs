/*
 * Copies rotations from this object's direct children onto same-named siblings of a skinned mesh's
 * first bone, on Start when autoEquip is set or through Equip.
 */
using UnityEngine;

public class Equipmentizer : MonoBehaviour
{
    public bool autoEquip;
    public SkinnedMeshRenderer autoTarget;

    private void Start()
    {
        if (autoEquip && autoTarget)
        {
            Equip(autoTarget);
        }
    }

    public void Equip(SkinnedMeshRenderer TargetMeshRenderer)
    {
        foreach (Transform bone in transform)
        {
            // Each match's local angles take the child's world angles.
            if (TargetMeshRenderer.bones[0].parent.Find(bone.name))
                TargetMeshRenderer.bones[0].parent.Find(bone.name).localEulerAngles = bone.eulerAngles;
        }
    }
}
