/*
 * A MonoBehaviour whose Start, Update, Behaviour and OnDrawGizmos bodies are empty.
 */
using UnityEngine;
using UnityEngine.Events;

public class AI : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    private void Behaviour()
    {
    }

    private void OnDrawGizmos()
    {
    }
}
