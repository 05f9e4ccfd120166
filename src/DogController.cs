/*
 * Reset stops the object's transform tweens, and PenIN snaps the object to the pen's position and
 * rotation.
 */
using DG.Tweening;
using UnityEngine;

public class DogController : MonoBehaviour
{
    public Transform pen;

    public void Reset()
    {
        transform.DOKill();
    }

    public void PenIN()
    {
        transform.position = pen.position;
        transform.rotation = pen.rotation;
    }
}
