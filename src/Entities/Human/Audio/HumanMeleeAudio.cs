/*
 * Plays a melee guard's sounds based on the HumanMelee component on the same object. Start
 * subscribes to the guard's death, attack and detection events and to the turn signal, and Update
 * drives footsteps and idle muttering every frame. Footsteps use a walk sound group picked by
 * raycasting down onto tagged ground. That group is stored as an override that falls back to the
 * default group. Idle muttering fires after a random wait spent standing still, detection sounds
 * play at most once between turn changes, and each event sound stops any muttering clip in
 * progress.
 */
using AudioSystem;
using AudioSystem.Ground;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;


namespace Entities.Human.Audio
{
	[RequireComponent(typeof(HumanMelee))]
	public class HumanMeleeAudio : MonoBehaviour
    {

        /// <summary>
        /// Seconds the guard must stand still before an idle clip plays. A new wait is drawn
        /// between these bounds after each clip.
        /// </summary>
        [Header("Idle")]
        [SerializeField] private float minIdleWait = 20f;
        [SerializeField] private float maxIdleWait = 60f;


        [Header("Attack")]
        [SerializeField] private AudioClip attackClip;


        [Header("Death")] 
        [FormerlySerializedAs("deathClip")] 
        [SerializeField] private AudioClip dieSuffocatedClip;
        [SerializeField] private AudioClip dieByZombieClip;
        [SerializeField] private AudioGroup dieByHoleClip;
        [SerializeField] private AudioClip dieByShotClip;


		[Header("Detected")]
		[SerializeField] private AudioClip[] playerDetectedClips;
		
		
		[Header("Movement")]
		[SerializeField] private AudioGroup metalWalkSound;
		[SerializeField] private AudioGroup grassWalkSound;
		[SerializeField] private AudioGroup defaultWalkSound;
		[SerializeField] private AudioClip[] idleClips;
		
		
		[Header("Audio Sources")]
		[SerializeField] private AudioSource mainAudioSource;
		[SerializeField] private AudioSource idleAudioSource;
		[SerializeField] private AudioSource walkAudioSource;
		
		
		[Inject] private TurnChangedSignal turnChangedSignal;
		
		
		/// <summary>
		/// Set by CheckGroundSound before each step. It is null when the ray hit nothing, which
		/// lets walkClip fall back to the default group.
		/// </summary>
		private AudioGroup m_walkClipOverride;
		
		private HumanMelee human;


		private float walkingSoundWaitTimer;
		private float timeInIdle;
		private float waitTimeToSpeak;
		/// <summary>
		/// True after a detection sound until the next turn change, so repeated detections within
		/// one turn stay silent.
		/// </summary>
		private bool ignoreDetectionSound;


        private AudioGroup walkClip => m_walkClipOverride ?? defaultWalkSound;


		private void Awake()
		{
			human = GetComponent<HumanMelee>();
		}


		private void Start()
		{
			turnChangedSignal += OnTurnChanged;

			human.OnDie += OnDie;
			human.OnAttackPlayer += OnAttackPlayer;
			human.OnDetectPlayer += OnDetectPlayer;

			waitTimeToSpeak = Random.Range(minIdleWait, maxIdleWait);
		}


		private void Update()
		{
			// Pitch follows the time scale, so at a time scale of 0.5 every source plays at half
			// pitch, in step with the slowed game.
			mainAudioSource.pitch = walkAudioSource.pitch = idleAudioSource.pitch = Time.timeScale;

			// A dead or stunned guard neither walks nor mutters, but event sounds still play
			// through their handlers.
			if (human.isDead || human.isStunned)
			{
				return;
			}

			WalkSound();
			IdleSound();
		}


		private void OnTurnChanged([NotNull] GameManager.Turn turn) => ignoreDetectionSound = false;


        private void OnDetectPlayer()
		{
			if (ignoreDetectionSound)
			{
				return;
			}

			// The int overload of Random.Range excludes its upper bound, so the index stays within
			// the array.
			var clip = playerDetectedClips[Random.Range(0, playerDetectedClips.Length)];

			// Cuts off any idle muttering so it doesn't overlap the reaction.
			idleAudioSource.Stop();
			mainAudioSource.PlayOneShot(clip);

			ignoreDetectionSound = true;
		}


        private void OnDie(DeathType deathType)
        {
            idleAudioSource.Stop();

            AudioClip clip = null;
            switch (deathType)
            {
                case DeathType.Suffocated:
                    clip = dieSuffocatedClip;
                    break;

                case DeathType.Zombie:
                    clip = dieByZombieClip;
                    break;

                case DeathType.Knife:
                case DeathType.Shot:
                    clip = dieByShotClip;
                    break;

                case DeathType.FallInHole:
                    clip = (AudioClip)dieByHoleClip;
                    break;

                default:
                    // An unhandled cause is logged rather than thrown, and clip stays null so
                    // nothing plays.
                    Debug.LogException(new System.ArgumentOutOfRangeException(nameof(deathType), deathType, $"Humano Melee não tem som de morte para \"{typeof(DeathType)}.{deathType}\""));
                    break;
            }

            if (clip != null)
            {
                mainAudioSource.PlayOneShot(clip);
            }
        }


        private void OnAttackPlayer(Player player, Direction direction)
		{
			idleAudioSource.Stop();
			mainAudioSource.PlayOneShot(attackClip);
		}


        private void IdleSound()
        {
            // Only time spent standing still and calm counts, so alerting or walking restarts the
            // wait.
            if (human.inAlert || human.isWalking)
            {
                timeInIdle = 0;
            }
            else
            {
                timeInIdle += Time.deltaTime;
            }


            if (timeInIdle >= waitTimeToSpeak)
            {
                timeInIdle = 0;
                waitTimeToSpeak = Random.Range(minIdleWait, maxIdleWait);


                var clip = idleClips[Random.Range(0, idleClips.Length)];

                idleAudioSource.clip = clip;
                idleAudioSource.Play();
            }
        }


		private void WalkSound()
		{
			walkingSoundWaitTimer += Time.deltaTime;
			// The timer keeps running while the guard stands, so the first step after a stop
			// sounds at once. During a walk, steps sound every 0.3 s, which is about every 18th
			// frame at 60 fps.
			if (!human.isWalking || human.isDead || walkingSoundWaitTimer < 0.3f)
			{
				return;
			}

			// Refreshes the override from the ground underfoot before the group is pointed at the
			// walk source and played.
			CheckGroundSound();

			walkClip.audioSource = walkAudioSource;
			walkClip.Play();

			walkingSoundWaitTimer = 0;
		}
		
		
		private void CheckGroundSound()
		{
			// Only the groundSound layer is cast against, starting one unit above the guard so the
			// ray begins over the ground collider it is meant to hit.
			var didHit = Physics.Raycast(transform.position + Vector3.up, Vector3.down, out var hit, float.MaxValue, 1 << Layers.groundSound);
			AudioGroup walkSound = null;

			if (didHit)
			{
				var groundCollider = hit.collider;
				var groundSound = groundCollider.GetComponent<GroundSound>();
				if (groundSound != null)
				{
					switch (groundSound.soundType)
					{
						case GroundSoundType.Default:
						case GroundSoundType.Concrete:
							walkSound = defaultWalkSound;
							break;

						case GroundSoundType.Grass:
							walkSound = grassWalkSound;
							break;

						case GroundSoundType.Metal:
							walkSound = metalWalkSound;
							break;

						default:
							// An unmapped ground type throws, so neither this step's sound nor the
							// rest of this frame's Update runs.
							throw new System.ArgumentOutOfRangeException();
					}
				}
			}

			m_walkClipOverride = walkSound;
		}
	}
}
