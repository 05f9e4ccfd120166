global using MS.Extensions;
using System;
using System.Collections;
using UnityEngine;

namespace MS.Extensions
{
    public static class LateCallExtensions
    {
        // Runs the action once, delay seconds of game time later, while the behaviour's object is active.
        public static Coroutine LateCall(this MonoBehaviour behaviour, float delay, Action action)
        {
            return behaviour.StartCoroutine(Call(delay, action));
        }

        static IEnumerator Call(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
