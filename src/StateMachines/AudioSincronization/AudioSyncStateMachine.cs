/*
 * Animator state behaviour that plays audio groups at set points in a state's animation. Each
 * SyncTrack fires when the state's normalized time passes its threshold. activatedTracks keeps a
 * track from playing twice in one visit and is cleared on entering. Leaving the state or its state
 * machine plays any track not yet reached, so every track plays once per visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Object = UnityEngine.Object;

namespace StateMachines.AudioSincronization
{
    public class AudioSyncStateMachine : StateMachineBehaviour
    {
        public SyncTrack[] tracks;

        private List<SyncTrack> activatedTracks = new List<SyncTrack>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            activatedTracks.Clear();
        }
        
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (var track in tracks)
            {
                // On looping states normalizedTime keeps growing past 1, so a fired track stays
                // fired until the next entry instead of replaying on each loop.
                if (stateInfo.normalizedTime >= track.normalizedTime)
                {
                    TryActivate(track);
                }    
            }
            
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (var track in tracks)
            {
                TryActivate(track);
            }
        }

        private void TryActivate(SyncTrack t)
        {
            if (!activatedTracks.Contains(t))
            {
                t.Activate();
                activatedTracks.Add(t);
            }
        }

        public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
            foreach (var track in tracks)
            {
                TryActivate(track);
            }
        }
    }

    [Serializable]
    public class SyncTrack
    {
        [Range(0, 1)]
        public float normalizedTime;
        public string audioGroupName;

        public void Activate()
        {
            AudioSystem.AudioManager.instance.PlayGroup(audioGroupName);
        }
    }
}
