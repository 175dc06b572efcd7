/*
 * Fires the base Trigger whenever the assigned trigger collider reports an enter or exit event
 * that matches the selected mode. Init builds the subscription, OnColliderEvent filters it, and
 * Dispose releases it, so Init must run first.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace AudioSystem.Environment
{
    public class ColliderTrigger : Trigger
    {
        public enum Mode
        {
            Enter,
            Exit
        }
        [ValidateInput("ValidateCollider", "Campo collider precisa estar preenchido " +
        "e precisa estar marcado como trigger", InfoMessageType.Error)]
        public Collider collider;
        public Mode mode;

        /// <summary>
        /// Created in Init; holds the merged enter/exit subscription until Dispose.
        /// </summary>
        private CompositeDisposable disposable;
        /// <summary>
        /// Both events are merged and filtered in OnColliderEvent so changing mode at runtime takes effect
        /// without resubscribing.
        /// </summary>
        public override void Init()
        {
            disposable = new CompositeDisposable();
            var enter = collider.OnTriggerEnterAsObservable().Select(_ => Mode.Enter);
            var exit = collider.OnTriggerExitAsObservable().Select(_ => Mode.Exit);

            enter.Merge(exit)
                .Subscribe(OnColliderEvent)
                .AddTo(disposable);
        }

        public override void Dispose()
        {
            disposable.Dispose();
        }

        public void OnColliderEvent(Mode activatedMode)
        {
            if (mode == activatedMode)
            {
                InvokeTrigger();
            }
        }

        /// <summary>
        /// Used by the inspector validation attribute: a missing collider, or one not marked as
        /// trigger, is reported as an error.
        /// </summary>
        bool ValidateCollider(Collider col) => col != null && col.isTrigger;
    }
}
