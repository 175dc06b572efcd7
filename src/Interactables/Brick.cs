/*
 * Implements a collectible brick. On first interaction it hides its geometry, adds one to the
 * player's brick count and triggers the HUD collected animation, then completes at once. The
 * geometry's visibility is stored per turn and restored on rewind. A child transform spins
 * continuously while autoRotate is on.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Interactables
{
    public class Brick : Interactable
    {
        [FormerlySerializedAs("hud")]
        public GameObject interactionIcon;
        public Transform brickTransform;
        [SerializeField] private bool autoRotate = true;

        public override bool canJoinTile => true;

        protected override void Start()
        {
            base.Start();

            ShowInteractIcon(false);
        }

        private void FixedUpdate()
        {
            // Time.deltaTime returns the fixed step inside FixedUpdate, so the brick turns 30
            // degrees per second about world up.
            if (autoRotate && brickTransform != null)
                brickTransform.eulerAngles += Vector3.up * Time.deltaTime * 30;
        }

        [Button]
        [DisableInEditorMode]
        [DisableIf("alreadyInteracted")]
        private void Interact()
        {
            InteractObservable().Subscribe();
        }

        public override IObservable<Unit> InteractObservable()
        {
            // Checked when InteractObservable is called, not when the result is subscribed.
            if (alreadyInteracted) return Observable.ReturnUnit();

            return Observable.Create<Unit>(observer =>
            {
                alreadyInteracted = true;
                brickTransform.gameObject.SetActive(false);
                // Player and InGameUI are found by scene search on every collection.
                Object.FindObjectOfType<Player>().brickCount += 1;
                Object.FindObjectOfType<InGameUI>().PlayBrickCollectedAnimation();

                return Observable.ReturnUnit().Subscribe(observer);
            });
        }

        public override void ShowInteractIcon(bool state)
        {
            if (interactionIcon)
            {
                interactionIcon.SetActive(!alreadyInteracted && state);
            }
        }

        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            base.OnStoreTurnData(hashtable);

            var geometry = brickTransform.gameObject.activeSelf;
            hashtable["geometry"] = geometry;
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);

            // Reads the "geometry" flag written by OnStoreTurnData; a missing key would throw on
            // unboxing.
            var geometry = (bool) hashtable["geometry"];
            brickTransform.gameObject.SetActive(geometry);
        }
    }
}
