using System;
using AudioSystem;
using DG.Tweening;
using Entities.Human;
using Extensions;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;
using Zenject;

#pragma warning disable 649
namespace Interactables
{
	/// <summary>
	/// Control panel that disables its kill collider and particles while it shows a cutscene camera
	/// until the lever animation ends.
	/// </summary>
	public class PainelIndustria : Interactable
	{
		[SerializeField]
		private GameObject interactionIcon;
		[SerializeField]
		private Camera cutsceneCamera;
		[SerializeField]
		private Camera mainCamera;

		[Space]
		[SerializeField]
		private Animation alavancaAnim;
		[SerializeField]
		private ControlPanelRunnerBase otherAnim;
		
		[Space]
		[SerializeField] 
		private ParticleSystem[] particles;
		[SerializeField] private Collider killCollider;
		
		[Space]
		[SerializeField] private GameObject brilhoGO;
		
		[Header("Audio")]
		public ScriptableAudioClip painelLoopClip;
		public ScriptableAudioClip painelDisabledClip;
		
		private AudioManager audioSystem;
		private Player player;
		
		private AudioSource painelLoopAudioSource;
		private AudioSource painelDisabledAudioSource;
		
		public override bool canJoinTile => false;
		
		/// <summary>
		/// Audio sources are created in the injection method, so it must run before Start. The loop
		/// starts playing at once.
		/// </summary>
		[Inject]
		public void Constructor(AudioManager audioSystem, Player player)
		{
			this.audioSystem = audioSystem;
			this.player = player;

			painelLoopAudioSource = gameObject.AddComponent<AudioSource>();
			if (painelLoopClip != null)
			{
				painelLoopAudioSource.clip = painelLoopClip;
			}
			else
			{
				painelLoopAudioSource.clip = audioSystem.GetAudioClip("painel loop");
			}

			painelLoopAudioSource.loop = true;
			painelLoopAudioSource.Play();

			painelDisabledAudioSource = gameObject.AddComponent<AudioSource>();
			painelDisabledAudioSource.loop = false;
			painelDisabledAudioSource.playOnAwake = false;

			if (painelDisabledClip != null)
			{
				painelDisabledAudioSource.clip = painelDisabledClip;
			}
			else
			{
				painelDisabledAudioSource.clip = audioSystem.GetAudioClip("painel desligando");
			}
		}
		
		protected override void Start()
		{
			base.Start();
			ShowInteractIcon(false);
		}

		protected override void Reset()
		{
			base.Reset();
			mainCamera = Camera.main;
		}
		
		public override IObservable<Unit> InteractObservable()
		{
			// The stream emits and completes only after the camera returns: after the first lever
			// clip's length, or after 2 s when there is no lever animation.
			return Observable.Create<Unit>(observer =>
			{
				ShowInteractIcon(false);
				alreadyInteracted = true;

				player.LookAtAnimated(GetTile().position);
				player.anim.SetTrigger(Player.Keys.onInteract);
				player.anim.SetInteger(Player.Keys.interactionType, 0);
				
				audioSystem.Play("desligar painel industria");
			
				ToggleToCutsceneCamera();
				painelDisabledAudioSource.Play();
				painelLoopAudioSource.DOFade(0, 1);

				if (alavancaAnim != null)
				{
					alavancaAnim.Play();
				}

				if (killCollider != null)
				{
					killCollider.enabled = false;
				}

				if (brilhoGO != null)
				{
					brilhoGO.SetActive(false);
				}

				if (otherAnim != null)
				{
					otherAnim.Run();
				}

				if (particles.Length > 0)
				{
					// The particles stop emitting 1.5 s after the interaction, so a turn saved in
					// that window still records them as emitting.
					Observable.Timer(1.5f.ToTimeSpan())
						.Subscribe(_ =>
						{
							particles.ForEach(p => p.enableEmission = false);
						});
				}

				Observable.Timer(alavancaAnim.TrueNull() ? 2.ToTimeSpan() : alavancaAnim.GetClips()[0].length.ToTimeSpan())
					.AsUnitObservable()
					.Do(_ =>
					{
						ToggleToMainCamera();
					})
					.Subscribe(observer);

				// Timers are not tied to the subscription, so disposing it does not cancel them.
				return Disposable.Empty;
			});
		}
		
		/// <summary>
		/// After the first interaction the icon is left in whatever state it had.
		/// </summary>
		public override void ShowInteractIcon(bool state)
		{
			if (!alreadyInteracted)
			{
				interactionIcon.SetActive(state);
			}
		}
		
		void ToggleToMainCamera()
		{
			mainCamera.enabled = true;
			cutsceneCamera.gameObject.SetActive(false);
		}
		void ToggleToCutsceneCamera()
		{
			mainCamera.enabled = false;
			cutsceneCamera.gameObject.SetActive(true);
		}
		
		protected override void OnStoreTurnData(System.Collections.Hashtable hashtable)
		{
			base.OnStoreTurnData(hashtable);
			
			if (killCollider)
			{
				hashtable["killCollider"] = killCollider.enabled;
			}

			if (brilhoGO)
			{
				hashtable["brilhoGO"] = brilhoGO.activeSelf;
			}

			if (particles.Length > 0)
			{
				// Only the first particle system's emission is saved; on rewind that value is
				// applied to all of them.
				hashtable["particles"] = particles[0].enableEmission;
			}
		}
		protected override void OnRewindTurn(System.Collections.Hashtable hashtable)
		{
			base.OnRewindTurn(hashtable);
			
			if(killCollider != null)
			{
				// This assumes that every saved hashtable has the key, which holds only while
				// killCollider was set when the data was stored.
				killCollider.enabled = (bool)hashtable["killCollider"];
			}

			if (brilhoGO != null)
			{
				brilhoGO.SetActive((bool)hashtable["brilhoGO"]);
			}

			if (particles.Length > 0)
			{
				var emissionEnabled = (bool)hashtable["particles"];
				foreach (var p in particles)
				{
					p.enableEmission = emissionEnabled;
				}
			}
		}
	}
}
#pragma warning restore 649
