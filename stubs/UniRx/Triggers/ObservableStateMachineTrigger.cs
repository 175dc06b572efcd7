// Stand-in for UniRx.Triggers.ObservableStateMachineTrigger: a StateMachineBehaviour whose state exits are an observable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        public class OnStateInfo
        {
            public Animator Animator { get; private set; }
            public AnimatorStateInfo StateInfo { get; private set; }
            public int LayerIndex { get; private set; }
            public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                Animator = animator;
                StateInfo = stateInfo;
                LayerIndex = layerIndex;
            }
        }

        [NonSerialized] Subject<OnStateInfo> onStateExit;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            onStateExit?.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));

        public IObservable<OnStateInfo> OnStateExitAsObservable() => onStateExit ?? (onStateExit = new Subject<OnStateInfo>());
    }
}
