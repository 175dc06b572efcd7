/*
 * Fires at random intervals: Init draws a delay between min and max, Update counts it down by
 * frame time, and each firing draws the next delay.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AudioSystem.Environment
{
    public class TimeTrigger : Trigger
    {
        [MinValue(0)]
        public float min, max;
        [ReadOnly] [ShowInInspector] [DisableInEditorMode]
        private float timer;
        public override void Init()
        {
            timer = GetNext();
        }

        public override void Update(float deltaTime)
        {
            timer -= deltaTime;
            if (timer <= 0)
            {
                InvokeTrigger();
                // Any time left over below zero is dropped, not carried into the next delay.
                timer = GetNext();
            }
        }

        public float GetNext()
        {
            return Random.Range(min, max);
        }
    }
}
