/*
 * Implements a pickup that grants money, a clue, life or bullets. Interacting marks it used and
 * plays the player's pickup animation. After 1.5 seconds it hides the icon and shine, grants the
 * reward and raises OnPlayerInteract, then the observable completes. The id keys persistent
 * progress: if it is already stored when Start runs, money is cut to a tenth and life or bullet
 * pickups pay money instead. Life and bullet rewards store the id at once, and any collected
 * pickup also stores it on the first stage-completed signal after collection.
 */
using System;
using System.Collections;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

using Zenject;
using AudioSystem;

namespace Interactables
{
    [RequireComponent(typeof(BoxCollider))]
    public class Collectable : Interactable
    {
        /// <summary>
        /// Key into collectableProgress; GenerateNewID fills it with a fresh GUID, and pickups
        /// sharing an id share saved progress.
        /// </summary>
        public string id;

        [Inject] private Player player;

        [Title("Reward")]
        [FormerlySerializedAs("customRewardType")]
        public RewardType rewardType;
        [ShowIf("rewardType", RewardType.Money, true)]
        public ParticleSystem moneyCollectionParticle;
        [ShowIf("rewardType", RewardType.Clue, true)]
        [AssetList(Path = "Project/App/Clues")]
        public ClueFile clueFile;
        [ShowIf("rewardType", RewardType.Life, true)] [MinValue(1)] public int life = 1;
        [ShowIf("rewardType", RewardType.Bullet, true)] public int bullets = 1;

        [Inject] private IInventory inventory;
        /// <summary>
        /// Used only to set the clue-found flag.
        /// </summary>
        [Obsolete] [Inject] private TemporaryInventory temporaryInventory;
        [Inject] private AudioManager audioSystem;

        [Title("Interaction")]
        [FormerlySerializedAs("toDisable")]
        [FormerlySerializedAs("shineObjectToDisable")]
        public GameObject brilhoGameObject;
        public override event System.Action OnPlayerInteract;
        [FormerlySerializedAs("m_interactableIcon")]
        public GameObject interactionIcon;
        [SerializeField] private bool m_canJoinTile = false;
        [Inject] private StageCompletedSignal stageCompletedSignal;
        [Inject] private ICollectableProgress collectableProgress;
        /// <summary>
        /// Set once in Start from saved progress, so collecting during this run does not change it.
        /// </summary>
        private bool reduceEarnings;
        /// <summary>
        /// Integer Random.Range excludes the maximum, so a money reward is 32 to 45 coins before
        /// any reduction.
        /// </summary>
        private const int minCoins = 32;
        private const int maxCoins = 46;

        public override bool canJoinTile => m_canJoinTile;

        protected override void Start()
        {
            base.Start();

            var collider = GetComponent<BoxCollider>();
            if (collider != null)
            {
                // The Y size is raised to 10 at runtime, over the 0.8 cube set by Reset.
                collider.size = collider.size.WithY(10);
            }

            gameObject.layer = Layers.interactable;
            reduceEarnings = collectableProgress.HasKey(id);

            if (rewardType == RewardType.Clue && clueFile == null)
            {
                Debug.LogError("Coleta de pista não pode estar com o arquivo de pista vazio", this);
            }

            stageCompletedSignal.AsObservable
                .First(_ => alreadyInteracted)
                .Subscribe(_ =>
                {
                    Save();
                })
                .AddTo(this);
            
            ShowInteractIcon(false);
        }

        private void Save()
        {
            collectableProgress.StoreKey(id);
        }

        protected override void Reset()
        {
            base.Reset();

            gameObject.layer = Layers.interactable;

            GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        }

        [Button]
        private void GenerateNewID()
        {
            id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Presentation only: the sound group and popup for a reward that GiveReward has already
        /// granted.
        /// </summary>
        private void OnCollect(RewardType rewardType)
        {
            switch (rewardType)
            {
                case RewardType.Money:
                    PlayCoinsAnimation();
                    audioSystem.PlayGroup("coleta moeda/vida");
                    break;

                case RewardType.Clue:
                    audioSystem.PlayGroup("coleta pista");
                    ClueFoundMenu.Show(clueFile);
                    break;

                case RewardType.Life:
                    audioSystem.PlayGroup("coleta moeda/vida");
                    LifeFoundMenu.Show(transform.position);
                    break;

                case RewardType.Bullet:
                    audioSystem.PlayGroup("coleta item");

                    BulletFoundMenu.Show(transform.position);
                    break;

                default:
                    break;
            }
        }

        private void PlayCoinsAnimation()
        {
            // Spawns a copy of the particle under this object, in addition to the Play call in
            // GiveReward; a pickup with no coin particles has none to spawn.
            if (moneyCollectionParticle == null) return;
            var particle = Instantiate(moneyCollectionParticle, transform);
            particle.Play();
        }

        public enum RewardType
        {
            Money,
            Clue,
            Life,
            Bullet
        }

        public override IObservable<Unit> InteractObservable()
        {
            if (alreadyInteracted)
            {
                return Observable.ReturnUnit();
            }

            return Observable.Create<Unit>(observer =>
            {
                alreadyInteracted = true;
                player.anim.SetTrigger(Player.Keys.onInteract);
                // Sets interaction type 1 on the animator, where GenericInteractableTrigger sets
                // 0.
                player.anim.SetInteger(Player.Keys.interactionType, 1);
                player.LookAtAnimated(transform.position, 0.3f);

                // The reward waits 1.5 s after the animation trigger; the observer receives one
                // value and completion only after the Do has run.
                return Observable.Timer(TimeSpan.FromSeconds(1.5)).AsUnitObservable()
                    .Do(_ =>
                    {
                        ShowInteractIcon(false);

                        if (brilhoGameObject != null)
                            brilhoGameObject.SetActive(false);

                        // Clue and money pickups are never converted; a previously saved life or
                        // bullet pickup yields a reduced money reward instead.
                        if (reduceEarnings && (rewardType == RewardType.Life || rewardType == RewardType.Bullet))
                        {
                            GiveReward(RewardType.Money);
                        }
                        else
                        {
                            GiveReward(rewardType);
                        }

                        OnPlayerInteract?.Invoke();
                    })
                    .Subscribe(observer);
            });
        }

        public void GiveReward(RewardType rewardType)
        {
            switch (rewardType)
            {
                case RewardType.Money:
                    int coins = UnityEngine.Random.Range(minCoins, maxCoins);
                    // For example, a roll of 40 with reduceEarnings gives RoundToInt(4.0) = 4
                    // coins.
                    if (reduceEarnings) coins = Mathf.RoundToInt(coins * 0.1f);
                    inventory.AddMoney(coins);
                    // moneyCollectionParticle plays for any Money reward, including converted
                    // lives and bullets, where one is assigned.
                    if (moneyCollectionParticle != null)
                        moneyCollectionParticle.Play();
                    OnCollect(RewardType.Money);
                    break;

                case RewardType.Clue:
                    // Clue progress is stored only by the stage-completed subscription in Start,
                    // not here.
                    temporaryInventory.clueFound = true;
                    OnCollect(RewardType.Clue);
                    break;

                case RewardType.Life:
                    inventory.life += life;
                    OnCollect(RewardType.Life);
                    // Life and bullets store the id immediately, so they convert to money the next
                    // time Start runs, even without the stage being completed.
                    Save();
                    break;

                case RewardType.Bullet:
                    inventory.AddBullet(bullets);
                    OnCollect(RewardType.Bullet);
                    Save();
                    break;

                default:
                    // Logs instead of throwing, so the Do in InteractObservable still raises
                    // OnPlayerInteract.
                    Debug.LogException(new ArgumentOutOfRangeException(nameof(rewardType)));
                    break;
            }
        }

        public override void ShowInteractIcon(bool state)
        {
            if (interactionIcon != null)
            {
                interactionIcon.SetActive(!alreadyInteracted && state);
            }
        }

        public override IObservable<Unit> OnPlayerInteractAsObservable()
        {
            return Observable.FromEvent(e => OnPlayerInteract += e, e => OnPlayerInteract -= e);
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);

            // Shine visibility follows alreadyInteracted after the base rewind handling.
            if (brilhoGameObject != null)
                brilhoGameObject.SetActive(!alreadyInteracted);
        }
    }
}
