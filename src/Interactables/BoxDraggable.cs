/*
 * Implements a pushable box. Interacting turns the player toward it and hands the box to the
 * player's box-moving sequence, whose completion ends the interaction. While isDragging is set
 * through BeginDrag and EndDrag, Update keeps restarting the push sound. The box's position is
 * stored per turn and restored on rewind.
 */
using System;
using System.Collections;
using Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Zenject;
using AudioSystem;

namespace Interactables
{
    [RequireComponent(typeof(BoxCollider))]
    public class BoxDraggable : Interactable
    {
        [FormerlySerializedAs("intercationIcon")] public GameObject interactionIcon;

        private Player player;
        public AudioGroup moveBoxAudio { get; private set; }
        public bool isDragging { get; private set; }
        public override bool canJoinTile => false;

        /// <summary>
        /// Always false, so the box can be interacted with repeatedly.
        /// </summary>
        public override bool alreadyInteracted => false;

        private void Awake()
        {
            gameObject.layer = Layers.interactable;

            var collider = GetComponent<BoxCollider>();
            // Reset sets a 0.8 cube; at runtime the collider's Y size is raised to 10.
            collider.size = collider.size.WithY(10);
        }

        [Inject]
        public void Constructor(AudioManager audioSystem, Player player)
        {
            this.player = player;
            // Update tolerates a null group, so a failed lookup only silences the push sound.
            this.moveBoxAudio = audioSystem.GetAudioGroup("empurrar caixa");
        }

        protected override void Start()
        {
            base.Start();

            HideInteractionIcon();
        }

        protected override void Reset()
        {
            base.Reset();

            GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        }

        public override IObservable<Unit> InteractObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                player.LookAtAnimated(transform.position, 0.3f);
                // Completion and errors come from the player's box-moving observable, mapped to
                // Unit.
                return player.MoveBoxObservable(this).AsUnitObservable().Subscribe(observer);
            });
        }

        public override void ShowInteractIcon(bool state)
        {
            interactionIcon.SetActive(state);
        }

        public void HideInteractionIcon()
        {
            ShowInteractIcon(false);
        }

        public void BeginDrag()
        {
            isDragging = true;
        }

        private void Update()
        {
            // Replays the group on any frame where it has stopped, so the sound repeats for as
            // long as dragging lasts.
            if (isDragging && moveBoxAudio != null && !moveBoxAudio.isPlaying)
            {
                moveBoxAudio.Play();
            }
        }

        public void EndDrag()
        {
            isDragging = false;
        }

        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            base.OnStoreTurnData(hashtable);

            hashtable["pos"] = transform.position;
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);

            // Expects the "pos" key written by OnStoreTurnData for the same turn.
            transform.position = (Vector3) hashtable["pos"];
        }
    }
}
