using DG.Tweening;
using UnityEngine;

public class Health : MonoBehaviour
{
    // The body stays 0.35 s for its last pop, then hides.
    public void Die()
    {
        DOVirtual.DelayedCall(0.35f, () => gameObject.SetActive(false)).SetTarget(transform);
    }
}
