/*
 * Plays a ranged guard's sounds based on the HumanRanged component on the same object. Start
 * subscribes to death and attack events. Update keeps the sources' pitch on the time scale and,
 * unless the guard is dead or stunned, plays a random idle clip after a random wait. That wait
 * counts all time, walking included, and restarts after each idle clip and each attack.
 */
using AudioSystem;
using UnityEngine;
using UnityEngine.Serialization;


namespace Entities.Human.Audio
{
	[RequireComponent(typeof(HumanRanged))]
	public class HumanRangedAudio : MonoBehaviour
    {

        [Header("Idle")]
        [SerializeField] private float minIdleWait = 20f;
        [SerializeField] private float maxIdleWait = 60f;


        [Header("Attack")]
        [SerializeField] private AudioClip fireWeaponClip;
        [SerializeField] private AudioClip meleeAttackClip;


        [Header("Death")]
        [FormerlySerializedAs("suffocatedDeathClip")]
        [SerializeField] private AudioClip dieSuffocatedClip;
        [FormerlySerializedAs("gotShotDeathClip")]
        [SerializeField] private AudioClip dieShotClip;

		
		/// <summary>
		/// Idle clips, one of which is picked at random whenever the wait elapses.
		/// </summary>
		[SerializeField] private AudioClip[] resmungosClips;
		
		
		[Header("Audio Sources")]
		[SerializeField] private AudioSource mainAudioSource;
		[SerializeField] private AudioSource idleAudioSource;
		
		
		private HumanRanged human;
		
		
		private float waitTimeToSpeak;
		private float timeInIdle;
		
		
		private void Awake()
		{
			human = GetComponent<HumanRanged>();
		}


		private void Start()
		{
			human.OnDie += OnDie;
			human.OnAttackPlayer += OnAttackPlayer;

			waitTimeToSpeak = Random.Range(minIdleWait, maxIdleWait);
		}


		private void Update()
		{
			mainAudioSource.pitch = idleAudioSource.pitch = Time.timeScale;

			if (human.isDead || human.isStunned)
			{
				return;
			}

			IdleSound();
		}


        private void IdleSound()
        {
            timeInIdle += Time.deltaTime;
            if (timeInIdle >= waitTimeToSpeak)
            {
                timeInIdle = 0;
                // A new wait is drawn each time, so with the defaults the next clip comes 20 to 60
                // seconds later.
                waitTimeToSpeak = Random.Range(minIdleWait, maxIdleWait);

                var clip = resmungosClips[Random.Range(0, resmungosClips.Length)];

                idleAudioSource.clip = clip;
                idleAudioSource.Play();
            }
        }


		/// <summary>
		/// The flag picks the clip: a ranged attack plays the weapon clip and any other attack
		/// plays the melee clip. Idle muttering is cut and its wait restarts.
		/// </summary>
		private void OnAttackPlayer(Player player, bool hasRangedAttack, Direction direction)
		{
			timeInIdle = 0;
			idleAudioSource.Stop();
			
			mainAudioSource.PlayOneShot(hasRangedAttack ? fireWeaponClip : meleeAttackClip);
		}


		private void OnDie(DeathType deathType)
		{
            AudioClip clip = null;

		    switch (deathType)
		    {
		        case DeathType.Suffocated:
		            clip = dieSuffocatedClip;
		            break;

		        case DeathType.Knife:
		        case DeathType.Shot:
		            clip = dieShotClip;
		            break;

		        default:
		            // Only suffocation and shot (which a knife death shares) have clips; any other
		            // cause is logged and plays nothing.
		            Debug.LogException(new System.ArgumentOutOfRangeException(nameof(deathType), deathType, $"Humano Ranged não tem som de morte para \"{typeof(DeathType)}.{deathType}\""));
		            break;
		    }

            if(clip != null)
			{
				mainAudioSource.PlayOneShot(clip);
			}
		}
	}
}
