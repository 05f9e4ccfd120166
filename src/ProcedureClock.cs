/*
 * Adds each frame's scaled Time.deltaTime to time until StopTimer clears isRunning.
 */
using UnityEngine;

public class ProcedureClock : MonoBehaviour
{
    public float time;
    public bool isRunning = true;

    private void Update()
    {
        if (isRunning)
            time += Time.deltaTime;
    }

    public void StopTimer()
    {
        isRunning = false;
    }
}
