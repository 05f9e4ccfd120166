/*
 * Unity component holding a queue of pending actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdHandler : MonoBehaviour
    {
        /// <summary>
        /// Static, so every AdHandler instance shares this one queue.
        /// </summary>
        private static readonly Queue<Action> executeOnMainThreadQueue = new Queue<Action>();

        public void ExecuteOnMainThread(Action action)
        {
        }

        private void Update()
        {}

        public void RemoveFromParent()
        {}
    }
}
