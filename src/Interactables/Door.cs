/*
 * Implements an openable door. Interacting hides its shine, then, only once, plays the opening
 * sound, hides the icon and tweens the door to targetAngle about Y over one second after a 0.2
 * second delay. The observable completes at once without waiting for the tween. Open state and
 * rotation are stored per turn, and rewinding restores both.
 */
using System;
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

using AudioSystem;
using Zenject;

namespace Interactables
{
    public class Door : Interactable
    {
        [FormerlySerializedAs("interactinIcon")]
        public GameObject interactionIcon;
        public Transform doorTransform;
        public GameObject brilho;

        /// <summary>
        /// Absolute world-space Y Euler angle the door rotates to.
        /// </summary>
        [SerializeField] private float targetAngle;

        [Inject] private AudioManager audioSystem;

        public bool isOpen { get; private set; }

        public override bool canJoinTile => true;

        public override bool alreadyInteracted => isOpen;

        private void Awake()
        {
            // The icon starts hidden; interactionIcon has to be assigned, since it is used without
            // a null check.
            ShowInteractIcon(false);
        }

        [Button]
        [DisableInEditorMode]
        private void OpenDoor()
        {
            // Also guards repeat presses of the editor button.
            if (isOpen) return;
            isOpen = true;
            audioSystem.PlayGroup("abrindo porta");
            interactionIcon.SetActive(false);
            doorTransform.DORotate(new Vector3(0, targetAngle, 0), 1).SetDelay(0.2f);
        }

        public override IObservable<Unit> InteractObservable()
        {
            // An open door completes immediately, skipping the shine and the sound.
            if (isOpen) return Observable.ReturnUnit();

            return Observable.Create<Unit>(observer =>
            {
                if (brilho != null)
                    brilho.SetActive(false);

                OpenDoor();

                return Observable.ReturnUnit().Subscribe(observer);
            });
        }

        public override void ShowInteractIcon(bool state)
        {
            interactionIcon.SetActive(state && !isOpen);
        }

        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            base.OnStoreTurnData(hashtable);

            hashtable["isOpen"] = isOpen;
            hashtable["rot"] = doorTransform.rotation;
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);

            // Restoring isOpen also restores alreadyInteracted and icon visibility, since both
            // read it.
            isOpen = (bool) hashtable["isOpen"];
            // A DORotate tween still in progress is killed, then the rotation is restored directly.
            doorTransform.DOKill();
            doorTransform.rotation = (Quaternion) hashtable["rot"];
        }
    }
}
