using DG.Tweening;
using UnityEngine.Events;

public static class UnityActionExtensions
{
    // Runs the action after the delay.
    public static void Outsource(this UnityAction action, float delay)
    {
        DOVirtual.DelayedCall(delay, () => action());
    }
}
