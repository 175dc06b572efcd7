using System;
using System.Linq;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Interactables
{
    /// <summary>
    /// Computer that starts the exit cutscene, either through a CustomTrigger or through the
    /// built-in camera, animation and timer setup.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class PcHospitalTrigger : MonoBehaviour, IInteractable
    {
        [Serializable]
        public class TriggerData
        {
            [Header("Camera")] 
            [Required] public Camera camera;
            [Header("End Stage")]
            [Required] public GameObject endStageTrigger;
            [Header("Animation")]
            public bool useLegacyAnimation = true;
            [HideIf(nameof(useLegacyAnimation), true)] [Required] public Animator animator;
            /// <summary>
            /// When Animator mode is used, the key must name an existing Trigger parameter.
            /// </summary>
            [HideIf(nameof(useLegacyAnimation), true)] [ValidateInput(nameof(IsValidAnimatorTrigger), "Essa chave de gatilho não é valida", InfoMessageType.Error)]
            public string animatorTriggerKey;
            [ShowIf(nameof(useLegacyAnimation), true)] [Required] public Animation legacyAnimation;
            [Header("Timer")]
            public float duration = 2;
            
            /// <summary>
            /// Used by the inspector validation; it fails when the key is empty or no animator is
            /// assigned.
            /// </summary>
            bool IsValidAnimatorTrigger(string key)
            {
                if (string.IsNullOrEmpty(key))
                {
                    return false;
                }
                
                if (animator == null)
                {
                    return false;
                }

                return animator.parameters.Any(parameter => 
                    parameter.type == AnimatorControllerParameterType.Trigger && parameter.name == key);
            }
        }
        
        [SerializeField] private UnityEvent OnPlayerInteractEvent;

        [Space]
        public GameObject glowGameObject;

        [Space]
        public bool useCustomTrigger;
        [ShowIf(nameof(useCustomTrigger), true)] 
        public CustomTrigger customTrigger;

        [HideIf(nameof(useCustomTrigger), true)]
        public TriggerData triggerData;
        
        [Inject] private IGameIcons icons;
        [Inject] private Player player;
        
        public bool canJoinTile => false;
        public bool alreadyInteracted { get; private set; }
        public event Action OnInteracted;

        public IObservable<Unit> OnInteractedAsObservable => Observable.FromEvent(e => OnInteracted += e, e => OnInteracted -= e);

        void Start()
        {
            icons.transform.SetParent(transform, true);
        }

        void Reset()
        {
            GetComponent<BoxCollider>().size = new Vector3(0.8f, 1, 0.8f);
            GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        }


        public void ShowInteractIcon(bool state)
        {
            icons.ShowInteractionIcon(state && !alreadyInteracted);
        }


        /// <summary>
        /// Unlike the other interactables, the player animation starts as soon as this method is
        /// called, not on subscription. alreadyInteracted is set only when the trigger emits, so
        /// calling it twice before that plays the animation twice.
        /// </summary>
        public IObservable<Unit> InteractObservable()
        {
            if (alreadyInteracted)
            {
                return Observable.ReturnUnit();
            }
            
            player.LookAtAnimated(Tile.GetTileAtPoint(transform.position).position);
            player.anim.SetTrigger(Player.Keys.onInteract);
            player.anim.SetInteger(Player.Keys.interactionType, 3);
            
            return InvokeTrigger()
                .Do(_ =>
                {
                    alreadyInteracted = true;
                    glowGameObject.SetActive(false);
                    OnInteracted?.Invoke();
                });
        }

        IObservable<Unit> InvokeTrigger()
        {
            if (useCustomTrigger)
            {
                return customTrigger.InvokeTrigger();
            }

            // Each subscription replays the cutscene. The end-stage trigger is activated at the
            // start, and the camera is turned off after the set duration in seconds.
            return 
                Observable.ReturnUnit().Do(_ =>
                    {
                        InitCutscene();
                        AudioSystem.AudioManager.instance.PlayGroup("abrindo porta hospital");
                    })
                .Delay(triggerData.duration.ToTimeSpan())
                .Do((_) =>
                {
                    EndCutscene();
                });
        }

        void InitCutscene()
        {
            triggerData.endStageTrigger.SetActive(true);

            triggerData.camera.gameObject.SetActive(true);
            if (triggerData.useLegacyAnimation)
            {
                triggerData.legacyAnimation.Play();
            }
            else
            {
                triggerData.animator.SetTrigger(triggerData.animatorTriggerKey);
            }
        }
        void EndCutscene()
        {
            triggerData.camera.gameObject.SetActive(false);
        }
    }
}
