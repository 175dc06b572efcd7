using System;
using System.Linq;
using AudioSystemV2;
using DG.Tweening;
using Entities.Human;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Random = UnityEngine.Random;

namespace Interactables
{
    /// <summary>
    /// Door that opens only when the player holds at least one key, and whose open state and
    /// transform can be rewound turn by turn.
    /// </summary>
    public class DoorWithPadlock : MonoBehaviour, IInteractable, ITurnRewindable
    {
        public enum DoorType
        {
            None,
            IronBar,
            Wood
        }
        
        public enum OpenMode
        {
            OnlyMove,
            OnlyRotate,
            MoveAndRotate,
            Animation
        }

        /// <summary>
        /// Tween duration in seconds for the open motion, chosen by door type; a value outside the
        /// enum throws here rather than logging.
        /// </summary>
        public float openSpeed
        {
            get
            {
                switch(doorType)
                {
                    case DoorType.None: return 0.5f;
                    case DoorType.IronBar: return 0.3f;
                    case DoorType.Wood: return 1;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }


        public event Action OnInteracted;

        public GameObject brilhoGameObject;
        public DoorType doorType;

        [Title("Open Settings")]
        public OpenMode openMode;
        [HideIf("openMode", OpenMode.Animation)]
        public Transform doorTransform;
        [ShowIf("openMode_isMoveOrMoveAndRotate")] [FormerlySerializedAs("doorEndPoint")]
        public Transform openEndPoint;
        [ShowIf("openMode", OpenMode.OnlyRotate)]
        public float openAngle;
        [ShowIf("openMode", OpenMode.Animation)]
        public Animation openAnimation;
        
        [Inject] private Player player;
        [Inject] private Entities.Human.GameIcons icons;
        [Inject(Id = "audio.porta madeira")] private IAudioClipV2 woodClip;
        [Inject(Id = "audio.porta grade metal")] private IAudioClipV2 ironBarClip;
        [Inject(Id = "audio.DoorLocked")] private IAudioClipV2 doorLockedClip;

        private AudioSource audio;
        
        private bool openMode_isMoveOrMoveAndRotate => openMode == OpenMode.OnlyMove || openMode == OpenMode.MoveAndRotate;
        
        public bool canJoinTile => true;
        public bool alreadyInteracted { get; private set; }

        protected void Start()
        {
            icons.transform.SetParent(transform, true);
            audio = GetComponent<AudioSource>();
            if (audio == null)
            {
                audio = gameObject.AddComponent<AudioSource>();
            }
        }

        /// <summary>
        /// Runs its effect once per subscription, then emits a single Unit and completes. A door
        /// already open, or approached with no keys, only plays the locked sound, and OnInteracted
        /// fires either way.
        /// </summary>
        public IObservable<Unit> InteractObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                if (!alreadyInteracted && player.keyCount > 0)
                {
                    OpenDoor();
                }
                else
                {
                    doorLockedClip.Play();
                }

                OnInteracted?.Invoke();
                return Observable.ReturnUnit().Subscribe(observer);
            });
        }

        /// <summary>
        /// Can be called directly from the inspector button, which skips the key check. keyCount is
        /// not changed here.
        /// </summary>
        [Button]
        public void OpenDoor()
        {
            ShowInteractIcon(false);
            alreadyInteracted = true;
            brilhoGameObject.SetActive(false);

            switch (doorType)
            {
                case DoorType.None:
                    Debug.LogError("Essa porta não tem tipo definido", gameObject);
                    break;
                case DoorType.IronBar:
                    ironBarClip.Play();
                    break;
                case DoorType.Wood:
                    woodClip.Play();
                    break;
                default:
                    Debug.LogException(new ArgumentOutOfRangeException(nameof(doorType)));
                    break;
            }
            
            switch (openMode)
            {
                case OpenMode.OnlyMove:
                    doorTransform.DOMove(openEndPoint.position, openSpeed);
                    break;
                
                case OpenMode.MoveAndRotate:
                    DOTween.Sequence()
                        .Append(doorTransform.DOMove(openEndPoint.position, openSpeed))
                        .Join(doorTransform.DORotate(openEndPoint.eulerAngles, openSpeed));
                    break;
                
                case OpenMode.OnlyRotate:
                    // Only the Y angle is kept. For example, a door at y = 90 with openAngle 90
                    // tweens to (0, 180, 0) and loses any X or Z tilt.
                    doorTransform.DORotate(new Vector3(0, doorTransform.eulerAngles.y + openAngle, 0), openSpeed);
                    break;
                
                case OpenMode.Animation:
                    openAnimation.Play();
                    break;
                
                default:
                    Debug.LogException(new ArgumentOutOfRangeException());
                    break;
            }
        }
        
        public void ShowInteractIcon(bool state)
        {
            // The icon follows the door only when the last waypoint's interactable is this door;
            // otherwise it stays where it was.
            var tile = player.waypointList.LastOrDefault();
            if (tile != null && tile.GetInteractable<DoorWithPadlock>() == this)
            {
                icons.transform.position = tile.position;
            }

            // The player's key count picks the icon: interact when a key is held, padlock when
            // none is.
            if (player.keyCount > 0)
            {
                icons.ShowInteractionIcon(state && !alreadyInteracted);
            }
            else
            {
                icons.ShowPadlockIcon(state && !alreadyInteracted);
            }
        }
        
        private readonly System.Collections.Generic.Stack<System.Collections.Hashtable> savedTurnDatas = new System.Collections.Generic.Stack<System.Collections.Hashtable>();
        /// <summary>
        /// The oldest snapshot is peeked, never popped, so rewinding past the first saved turn
        /// keeps restoring that state. Running tweens are not stopped here.
        /// </summary>
        public void UndoLastTurn()
        {
            if(savedTurnDatas.Count == 0)
                return;

            var data = savedTurnDatas.Count == 1 ? savedTurnDatas.Peek() : savedTurnDatas.Pop();
            // The animation mode has no door transform, so there is none to put back.
            if (doorTransform != null)
            {
                doorTransform.eulerAngles = (Vector3)data["doorTransform.eulerAngles"];
                doorTransform.position = (Vector3)data["doorTransform.position"];
            }
            alreadyInteracted = (bool)data["alreadyInteracted"];
        }
        public void SaveTurnData()
        {
            var dictionary = new System.Collections.Hashtable();
            if (doorTransform != null)
            {
                dictionary["doorTransform.eulerAngles"] = doorTransform.eulerAngles;
                dictionary["doorTransform.position"] = doorTransform.position;
            }
            dictionary["alreadyInteracted"] = alreadyInteracted;
            savedTurnDatas.Push(dictionary);
        }
    }
}
