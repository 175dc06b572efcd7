/*
 * Runs a configurable interaction. When subscribed, it turns the player toward its tile, sets the
 * player's interact animator values and raises OnInteracted. It then schedules a UnityEvent, an
 * optional animation, an optional audio asset and an optional temporary camera switch, each on its
 * own timer. The returned observable emits once and completes after the longest of those delays
 * plus the camera hold time, so callers can wait for the whole sequence. Every timer is bound to
 * this component's lifetime through AddTo. alreadyInteracted only moves from false to true, which
 * keeps the interact icon hidden afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Unit = UniRx.Unit;
using AudioSystem;
using UnityEngine.Serialization;
using Zenject;


public class GenericInteractableTrigger : MonoBehaviour, Interactables.IInteractable
{
    [Inject] private IGameIcons icons;
    [Inject] private Player player;
    [Header("Event")]
    public float interactInvokeDelay;
    public UnityEvent OnInteract;

    [Header("Animation")]
    [SuffixLabel("optional", false)]
    public Animation playAnimation;
    [HideIf(nameof(playAnimation_isNull), true)]
    public float playAnimationDelay;

    [Header("Audio")]
    public AudioSystemV2.AudioV2ScriptableObject playAudio;
    public float playAudioDelay;
    
    [Inject] private AudioManager audioSystem;

    [Header("Camera")]
    [SuffixLabel("optional", false)]
    public Camera toggleCamera;
    /// <summary>
    /// Cached from Camera.main in Awake, disabled while the toggle camera is shown and re-enabled
    /// when the hold ends.
    /// </summary>
    private Camera mainCamera;
    [HideIf(nameof(toggleCamera_isNull), true)]
    [LabelText("Change Delay")]
    public float changeCameraDelay = 0.5f;
    [HideIf(nameof(toggleCamera_isNull), true)]
    [LabelText("Change Duration")]
    public float changeCameraDuration = 2f;

    /// <summary>
    /// Odin HideIf conditions, so the delay fields only appear once the matching optional reference
    /// is assigned.
    /// </summary>
    private bool toggleCamera_isNull => toggleCamera == null;
    private bool playAnimation_isNull => playAnimation == null;

    public bool canJoinTile => false;
    
    public bool alreadyInteracted { get; private set; }
    public event Action OnInteracted;

    private void Awake()
    {
        mainCamera = Camera.main;
    }

    private void Reset()
    {
        gameObject.layer = Layers.interactable;
    }
    
    [Button]
    [DisableInEditorMode]
    private void TriggerInteraction()
    {
        // Subscribes with no observer, so only the side effects run; the Odin button is usable
        // only in play mode.
        InteractObservable().Subscribe();
    }

    public IObservable<Unit> OnInteractedAsObservable => Observable.FromEvent(e => OnInteracted += e, e => OnInteracted -= e);

    public void ShowInteractIcon(bool state)
    {
        icons.ShowInteractionIcon(state && !alreadyInteracted);
    }

    public IObservable<Unit> InteractObservable()
    {
        return Observable.Create<Unit>(observer =>
        {
            // The UnityEvent timer is not one of the delays collected below for the completion
            // time.
            Observable.Timer(TimeSpan.FromSeconds(interactInvokeDelay)).Subscribe(_ =>
            {
                OnInteract.Invoke();
            }).AddTo(this);

            alreadyInteracted = true;
            if (playAnimation != null)
            {
                Observable.Timer(TimeSpan.FromSeconds(playAnimationDelay)).Subscribe(_ =>
                {
                    playAnimation.Play();
                }).AddTo(this);
            }

            if (playAudio != null)
            {
                // A zero delay plays the audio synchronously at subscription instead of waiting
                // for a timer tick.
                if (Mathf.Approximately(playAudioDelay, 0))
                {
                    playAudio.Play();
                }
                else
                {
                    Observable.Timer(TimeSpan.FromSeconds(playAudioDelay)).Subscribe(_ =>
                    {
                        playAudio.Play();
                    }).AddTo(this);
                }
            }

            if (toggleCamera != null)
            {
                Observable.Timer(TimeSpan.FromSeconds(changeCameraDelay))
                    .AsUnitObservable()
                    .Do(_ =>
                    {
                        // The inner assignment enables the toggle camera and yields true, so the
                        // main camera is disabled; the later Do reverses both after
                        // changeCameraDuration.
                        mainCamera.enabled = !(toggleCamera.enabled = true);
                    })
                    .Delay(TimeSpan.FromSeconds(changeCameraDuration))
                    .Do(_ => { mainCamera.enabled = !(toggleCamera.enabled = false); })
                    .Subscribe().AddTo(this);
            }

            // Completion time is the largest delay among the assigned features plus the camera
            // hold. For example, animation at 1 s, audio at 0.5 s and camera at 0.5 s held 2 s
            // gives 1 + 2 = 3 s. With none assigned, it completes after zero seconds.
            var time = 0f;
            var delays = new List<float>();
            if (playAnimation != null) delays.Add(playAnimationDelay);
            if (playAudio != null) delays.Add(playAudioDelay);
            if (toggleCamera != null)
            {
                delays.Add(changeCameraDelay);
                time = changeCameraDuration;
            }

            var maxDelay = 0f;
            if (delays.Count > 0)
            {
                maxDelay = delays.Max();
            }
            
            Observable.Timer(TimeSpan.FromSeconds(maxDelay + time))
                .AsUnitObservable()
                .Subscribe(observer)
                .AddTo(this);

            // These player calls and OnInteracted run at subscription, before any of the timers
            // above fire.
            player.LookAtAnimated(Tile.GetTileAtPoint(transform.position).position, 0.3f);
            player.anim.SetTrigger(Player.Keys.onInteract);
            player.anim.SetInteger(Player.Keys.interactionType, 0);

            OnInteracted?.Invoke();

            // Disposing the subscription does not cancel the timers, which are bound to this
            // component instead.
            return Disposable.Empty;
        });
    }
}
