/*
 * Provides the shared base for guard entities and the patrol data that drives them. Human_V2 holds
 * death and stun state, the injected icons and the required components. It lets the player take
 * down a living guard by interaction, computes which tiles a guard sees, and stores and restores
 * its state each turn for rewinding. HumanBrain steps through a cyclic list of Loop steps, each an
 * idle, a walk or a rotation, and its index is part of the stored turn data.
 */
using System;
using System.Collections;
using System.Linq;
using Interactables;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;


namespace Entities.Human
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Detector))]
    [RequireComponent(typeof(Collider))]
    public abstract class Human_V2 : Entity, IEntity, IEnemy, IInteractable, IZombieEnemy
    {
        private const string KEY_HUMAN = "Human (Base)";
        
        [TitleGroup(KEY_HUMAN)]
        public HumanBrain brainLoop;
        
        [TitleGroup(KEY_HUMAN)] [SerializeField]
        private BodyParts m_bodyParts;


        [TitleGroup(KEY_HUMAN)] [ReadOnly, ShowInInspector]
        public bool isDead { get; protected set; }

        [TitleGroup(KEY_HUMAN)] [ReadOnly, ShowInInspector]
        public bool isStunned => stunCount > 0;

        [Inject] protected GameIcons icons { get; private set; }

        public Detector detector { get; private set; }
        public Animator animator { get; private set; }
        public Collider collider { get; private set; }

        public BodyParts bodyParts => m_bodyParts;
        
        /// <summary>
        /// Both follow death: a dead guard can share a tile and can no longer be interacted with.
        /// </summary>
        public bool canJoinTile => isDead;
        public bool alreadyInteracted => isDead;
        public abstract event Action OnInteracted;

        Transform IEntity.transform => transform;

        protected int stunCount;

        protected virtual void Awake()
        {
            animator = GetComponent<Animator>();
            detector = GetComponent<Detector>();
            collider = GetComponent<Collider>();

            ShowInteractIcon(false);
        }

        protected override void Start()
        {
            base.Start();

            // Parents the icons to the guard while keeping their world position, so they follow
            // the guard as it moves.
            icons.transform.SetParent(transform, true);
        }

        protected virtual void Die()
        {
            // Disabling the collider takes the body out of collisions and physics queries. Each
            // DieBy method ends here unless it is overridden.
            isDead = true;
            collider.enabled = false;
            
            icons.HideAll();
        }

        public virtual void DieBySuffocated() => Die();
        public virtual void DieByKnife() => Die();
        public virtual void DieByZombie(global::Zombie zombie) => Die();
        public virtual void DieByFallOnHole() => Die();

        public abstract IObservable<Unit> ProcessTurn();

        public abstract bool SkipTurnAnimation();

        [Button(ButtonSizes.Small)]
        public abstract void Stun();

        public abstract void GetShot();

        /// <summary>
        /// Returns the run of valid tiles straight ahead from origin, then the left and right
        /// neighbours not walled off from the origin tile. For example, three tiles ahead and an
        /// open left side give four tiles. A point off the grid gives an empty array.
        /// </summary>
        protected Tile[] CalculateVisibleTiles(Vector3 origin, Vector3 direction)
        {
            // Rotating about the up axis by -90 and +90 degrees turns the facing direction to its
            // left and right.
            var leftDirection = Quaternion.AngleAxis(-90f, Vector3.up) * direction;
            var rightDirection = Quaternion.AngleAxis(90f, Vector3.up) * direction;

            var originTile = Tile.GetTileAtPoint(origin);
            if (originTile == null) return new Tile[0];
            
            var leftNeighbor = originTile.GetNeighborFromDirection(leftDirection);
            var rightNeighbor = originTile.GetNeighborFromDirection(rightDirection);

            var sequence = originTile.GetSequencialValidTiles(direction);
            
            var neighborsTiles = new[] {leftNeighbor, rightNeighbor}
                .Where(t => t != null && !HasWall(originTile, t))
                .ToArray();
            
            var tiles = new Tile[sequence.Length + neighborsTiles.Length];
            
            Array.Copy(sequence, tiles, sequence.Length);
            Array.Copy(neighborsTiles, 0, tiles, sequence.Length, neighborsTiles.Length);
            
            return tiles;
        }

        public void ShowInteractIcon(bool state)
        {
            // The kill icon never shows on a dead guard, and nothing happens while icons is null.
            if(icons != null) icons.ShowKillIcon(state && !isDead);
        }

        public IObservable<Unit> InteractObservable()
        {
            // The player reached this guard unseen and takes it down from behind.
            if (!isDead) DieBySuffocated();
            
            return Observable.ReturnUnit();
        }

        /// <summary>
        /// These keys must match the ones read in OnRewindTurn, whose casts expect these exact
        /// value types.
        /// </summary>
        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            hashtable["isDead"] = isDead;
            hashtable["transform.position"] = transform.position;
            hashtable["transform.eulerAngles"] = transform.eulerAngles;
            hashtable["collider.enabled"] = collider.enabled;
            hashtable["brainLoop.loopIndex"] = brainLoop.loopIndex;
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            isDead = (bool) hashtable["isDead"];
            transform.position = (Vector3)hashtable["transform.position"];
            transform.eulerAngles = (Vector3)hashtable["transform.eulerAngles"];
            collider.enabled = (bool)hashtable["collider.enabled"];
            brainLoop.loopIndex = (int)hashtable["brainLoop.loopIndex"];
        }

        public abstract Tile[] GetVisibleTiles();

        public override void SetOutline(bool state) => base.SetOutline(state && !isDead);
    }


    [Serializable]
    public class HumanBrain
    {
        public Loop[] loops;

        public HumanBrain(params Loop[] loops) => this.loops = loops;

        [ShowInInspector, HideInEditorMode]
        public int loopIndex { get; set; }

        public Loop currentLoop
        {
            get
            {
                if (loops.Length == 0) return Loop.Empty();
                
                // An index past the end wraps to 0 instead of throwing.
                if (loopIndex >= loops.Length)
                    loopIndex = 0;
                
                return loops[loopIndex];
            }
        }
        
        /// <summary>
        /// Returns the current loop, then advances the index with wrap-around. With three loops and
        /// index 2, it returns loops[2] and leaves the index at 0.
        /// </summary>
        public Loop GetLoop()
        {
            var loop = currentLoop;
            
            loopIndex = 1 + loopIndex;
            if (loopIndex >= loops.Length)
                loopIndex = 0;
            
            return loop;
        }
        
        /// <summary>
        /// Steps back one from the current index and wraps index 0 to the last loop. After a
        /// GetLoop call, this is the loop GetLoop just returned. An empty list gives a default Idle
        /// loop.
        /// </summary>
        public Loop GetPreviousLoop()
        {
            if (loops.Length == 0) return new Loop();

            var prev = loopIndex - 1;
            if (prev < 0) prev = loops.Length - 1;
            
            return loops[prev];
        }
    }

    [Serializable]
    public class Loop
    {
        public enum Type
        {
            Idle,
            Walk,
            Rotate,
        }

        public enum RotateDirection
        {
            Left = 0,
            Right = 1,
            _180 = 2,
        }
        
        public Type loopType;

        [ShowIf(nameof(loopType), Type.Rotate)]
        public RotateDirection rotateDirection;
        
        public static Loop Rotate(RotateDirection direction) => new Loop {loopType = Type.Rotate, rotateDirection = direction};
        public static Loop Empty() => new Loop {loopType = Type.Idle};
        public static Loop Walk() => new Loop {loopType = Type.Walk};
    }
}
