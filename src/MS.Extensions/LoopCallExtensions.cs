using System;
using System.Collections;
using UnityEngine;

namespace MS.Extensions
{
    public static class LoopCallExtensions
    {
        // Runs the action every interval seconds of game time, while the behaviour's object is active.
        public static Coroutine LoopCall(this MonoBehaviour behaviour, float interval, Action action)
        {
            return behaviour.StartCoroutine(Loop(interval, action));
        }

        static IEnumerator Loop(float interval, Action action)
        {
            while (true)
            {
                yield return new WaitForSeconds(interval);
                action();
            }
        }
    }
}
