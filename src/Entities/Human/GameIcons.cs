/*
 * Shows a guard's status icons under a shared root. Each Show method toggles one icon, and a
 * per-frame observer started in Awake turns the root and its animation on while any icon is active
 * and off when none is.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Entities.Human
{
    public class GameIcons : MonoBehaviour, IGameIcons
    {
        [SerializeField] private GameObject rootGO;
        
        [SerializeField] private GameObject interactionGO;

        [SerializeField] private GameObject stunGO;

        [SerializeField] private GameObject atentionGO;

        [SerializeField] private GameObject questionGO;

        [SerializeField] private GameObject killGO;

        [SerializeField] private GameObject padlockGO;

        [SerializeField] private UnityEngine.Animation anim;
        
        Transform IGameIcons.transform => transform;
        
        private void Awake()
        {
            // Every icon starts hidden, so the first observed state is false and the root stays
            // off. The root itself is not counted, so it goes off with the last child icon.
            var gos = new[] {rootGO, interactionGO, stunGO, atentionGO, questionGO, killGO, padlockGO};

            foreach (var g in gos)
            {
                g.SetActive(false);
            }
            
            // The condition is polled every frame, but DistinctUntilChanged passes only changes,
            // so the animation is played or stopped once per transition. AddTo ends the
            // subscription when this component is destroyed.
            this.ObserveEveryValueChanged(_ => { return gos.Any(g => g != rootGO && g.activeSelf); }).DistinctUntilChanged().Subscribe(state =>
            {
                if (state) anim.Play();
                else anim.Stop();
                
                rootGO.SetActive(state);
            }).AddTo(this);
        }

        public void ShowQuestionMarkIcon(bool state) => questionGO.SetActive(state);

        public void ShowAlertIcon(bool state) => atentionGO.SetActive(state);

        public void ShowStunIcon(bool state) => stunGO.SetActive(state);

        public void ShowInteractionIcon(bool state) => interactionGO.SetActive(state);

        public void ShowKillIcon(bool state) => killGO.SetActive(state);
        
        public void ShowPadlockIcon(bool state) => padlockGO.SetActive(state);

        public void HideAll()
        {
            // Unlike Awake, this also hides the root directly. The observer then sees no icon
            // active and stops the animation.
            var gameObjects = new GameObject[] {rootGO, interactionGO, stunGO, atentionGO, questionGO, killGO, padlockGO};

            foreach (var icon in gameObjects)
            {
                icon.SetActive(false);
            }
        }
    }
}
