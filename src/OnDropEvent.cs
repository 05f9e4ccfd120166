/*
 * A serializable UnityEvent with no arguments, so listeners can be set in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class OnDropEvent : UnityEvent
{
}
