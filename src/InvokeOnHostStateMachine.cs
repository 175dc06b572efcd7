/*
 * Animator state behaviour that calls SendMessage on the animated GameObject when the state's
 * normalized time reaches each track's threshold. Each track fires at most once per entry into the
 * state, because OnStateEnter clears the record of fired tracks.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class InvokeOnHostStateMachine : StateMachineBehaviour
{
    [Serializable]
    private class InvokeTrack
    {
        [Range(0, 1)]
        public float normalizedTime;
        public string method;
        public string stringParam;
    }

    [SerializeField]
    private InvokeTrack[] invokeTracks;

    private List<InvokeTrack> activatedTracks = new List<InvokeTrack>();

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        activatedTracks.Clear();
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        foreach (InvokeTrack invokeTrack in invokeTracks)
        {
            // A looping state's normalizedTime goes past 1, so tracks do not fire again on later
            // loops, only after the state is entered again. RequireReceiver logs an error if no
            // component handles the method.
            if (stateInfo.normalizedTime >= invokeTrack.normalizedTime && !activatedTracks.Contains(invokeTrack))
            {
                activatedTracks.Add(invokeTrack);
                animator.gameObject.SendMessage(invokeTrack.method, invokeTrack.stringParam, SendMessageOptions.RequireReceiver);
            }
        }
    }
}
