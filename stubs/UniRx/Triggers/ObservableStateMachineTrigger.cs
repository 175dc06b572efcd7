// Stand-in for UniRx.Triggers.ObservableStateMachineTrigger: a StateMachineBehaviour whose state exits are an observable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Only state exits are forwarded here; UniRx's trigger also reports state enter, update, move
    /// and IK.
    /// </summary>
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        public class OnStateInfo
        {
            public AnimatorStateInfo StateInfo { get; private set; }
            public OnStateInfo(AnimatorStateInfo stateInfo) { StateInfo = stateInfo; }
        }

        [NonSerialized] Subject<OnStateInfo> onStateExit;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            onStateExit?.OnNext(new OnStateInfo(stateInfo));

        public IObservable<OnStateInfo> OnStateExitAsObservable() => onStateExit ?? (onStateExit = new Subject<OnStateInfo>());
    }
}
