/*
 * A key pickup that, on its first interaction, raises the player's key count by one, plays the
 * player's interact animation, hides its glow and sends a key model flying to the key button in
 * the UI. Its interaction flag and the glow's active state are pushed onto a stack by SaveTurnData
 * and restored by UndoLastTurn, so saves and undos must follow turn order. The inspector button
 * and gameplay both go through the same InteractObservable path.
 */
using System;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

namespace Interactables
{
    /// <summary>
    /// Key pickup that adds one to the player's key count and can be rewound.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    
    public class KeyCollectable : MonoBehaviour, IInteractable, ITurnRewindable
    {
        public event System.Action OnInteracted;

        [SerializeField] private bool m_canJoinTile;
        public GameObject brilhoGameObject;

        [Inject] private Player player;
        [Inject] private IGameIcons icons;
        [Inject(Id = "keyPrefab")] private GameObject keyPrefab;
        [Inject(Id = "ui.keyButton")] private GameObject keyImage;

        /// <summary>
        /// One hashtable is pushed per saved turn, so the newest turn sits on top and the first
        /// turn stays at the bottom as the floor for rewinds.
        /// </summary>
        private System.Collections.Generic.Stack<System.Collections.Hashtable> saveDatas = new System.Collections.Generic.Stack<System.Collections.Hashtable>();

        public bool canJoinTile => m_canJoinTile;
        public bool alreadyInteracted { get; private set; }

        private void Start()
        {
            // At runtime the box is stretched to 10 units tall, likely so it is hit on this tile
            // from any height.
            GetComponent<BoxCollider>().size = new Vector3(0.8f, 10, 0.8f);
        }

        private void Reset()
        {
            gameObject.layer = Layers.interactable;

            // Start later replaces this size but keeps the center. Here the box spans y 0.1 to
            // 0.9; at runtime, with height 10, it spans y -4.5 to 5.5.
            var boxCollider = GetComponent<BoxCollider>();
            boxCollider.center = Vector3.up * 0.5f;
            boxCollider.size = new Vector3(0.8f, 0.8f, 0.8f);
        }

        /// <summary>
        /// The button is enabled only in play mode and before the key is taken. Subscribe with no
        /// handlers is what runs the effect.
        /// </summary>
        [Button]
        [DisableInEditorMode, DisableIf(nameof(alreadyInteracted))]
        void Interact()
        {
            InteractObservable().Subscribe();
        }

        public void ShowInteractIcon(bool state)
        {
            // Once the key is taken, the icon stays hidden whatever state is passed.
            icons.ShowInteractionIcon(state && !alreadyInteracted);
        }

        /// <summary>
        /// Only the first interaction grants a key. Later calls log an error but still raise
        /// OnInteracted and complete.
        /// </summary>
        public IObservable<Unit> InteractObservable()
        {
            // Create defers the effect until subscription, and each subscription runs it again,
            // which is how a second subscriber reaches the error branch.
            return Observable.Create<Unit>(observer =>
            {
                if (!alreadyInteracted)
                {
                    player.keyCount++;
                    player.anim.SetTrigger(Player.Keys.onInteract);
                    player.anim.SetInteger(Player.Keys.interactionType, 1);
                    player.LookAtAnimated(transform.position);

                    if (brilhoGameObject != null)
                    {
                        brilhoGameObject.SetActive(false);
                    }
                    alreadyInteracted = true;
                    
                    // The final position is a delegate, so the key button's position is read when
                    // it is called, not at this line.
                    ItemShowOffMenu.Show()
                        .SetPrefab(keyPrefab)
                        .SetFinalUIPos(() => keyImage.transform.position)
                        .SetRotateDirection(Vector3.zero)
                        .DestroyOnEnd()
                        .Run();
                }
                else
                {
                    Debug.LogError("Esse objeto não permite mais de 1 interacão", this);
                }

                OnInteracted?.Invoke();
                return Observable.ReturnUnit().Subscribe(observer);
            });
        }
        
        /// <summary>
        /// As in the door, the first snapshot is peeked, never popped. player.keyCount is not
        /// restored by this method.
        /// </summary>
        public void UndoLastTurn()
        {
            if(saveDatas.Count == 0)
                return;

            var data = saveDatas.Count == 1 ? saveDatas.Peek() : saveDatas.Pop();
            
            alreadyInteracted = (bool)data["alreadyInteracted"];
            if (brilhoGameObject != null)
                brilhoGameObject.SetActive((bool) data["brilhoGameObject.activeSelf"]);
        }
        public void SaveTurnData()
        {
            var dictionary = new System.Collections.Hashtable();
            dictionary["alreadyInteracted"] = alreadyInteracted;
            // A missing glow is stored as false. Rewind skips a null glow, so that value is never
            // applied.
            dictionary["brilhoGameObject.activeSelf"] = brilhoGameObject != null && brilhoGameObject.activeSelf;
            saveDatas.Push(dictionary);
        }
    }
}
