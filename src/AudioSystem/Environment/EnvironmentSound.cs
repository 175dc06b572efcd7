/*
 * Plays an audio group when any of its triggers activates and the optional condition holds. Start
 * initializes every trigger and subscribes to its OnActivated event. Update feeds each trigger the
 * frame time so timed triggers can count down, and OnDestroy disposes them. Trigger is the shared
 * base: its hooks do nothing by default, and InvokeTrigger raises the event.
 */
using System;
using DG.Tweening;
using ModestTree;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AudioSystem.Environment
{
    public class EnvironmentSound : SerializedMonoBehaviour
    {
        public Trigger[] triggers;
        public Condition condition;
        public AudioGroup audioGroup;

        private void Start()
        {
            for (var i = 0; i < triggers.Length; i++)
                triggers[i].Init();

            triggers.ForEach(t => t.OnActivated += Trigger_OnActivated);
        }

        private void Trigger_OnActivated()
        {
            // A null condition means no gating, so every activation plays.
            if (condition == null || condition.IsValid())
            {
                audioGroup.Play();
            }
        }

        /// <summary>
        /// Editor default: one ColliderTrigger on the object's collider if there is one, else a
        /// TimeTrigger.
        /// </summary>
        private void Reset()
        {
            triggers = new Trigger[1];
            var col = GetComponent<Collider>();
            if (col != null)
            {
                triggers[0] = new ColliderTrigger() {collider = col};
            }
            else
            {
                triggers[0] = new TimeTrigger();
            }
        }

        private void Update()
        {
            if (triggers == null)
                return;
            foreach (var trigger in triggers)
            {
                if (trigger != null)
                    trigger.Update(Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            for (var i = 0; i < triggers.Length; i++)
                triggers[i].Dispose();
        }
    }

    [Serializable]
    public abstract class Trigger
    {
        public event Action OnActivated;
        public virtual void Init()
        { }
        public virtual void Update(float deltaTime)
        { }
        public virtual void Dispose()
        { }

        public void InvokeTrigger()
        {
            OnActivated?.Invoke();
        }
    }
}
