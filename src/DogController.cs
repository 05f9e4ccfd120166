using DG.Tweening;
using UnityEngine;

public class DogController : MonoBehaviour
{
    public Transform pen;
    public bool inPen;

    public void Reset()
    {
        transform.DOKill();
        inPen = false;
    }

    public void PenIN()
    {
        inPen = true;
        transform.position = pen.position;
        transform.rotation = pen.rotation;
    }
}
