/*
 * A serializable UnityEvent that carries one int and can be set in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class OnLevelUP : UnityEvent<int>
{
}
