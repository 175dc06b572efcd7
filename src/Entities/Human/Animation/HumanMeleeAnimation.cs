/*
 * Drives a Unity Animator for a melee character by writing hashed parameters: triggers start
 * one-shot moves, bools hold ongoing states, and integers pick which variant a transition plays.
 * Awake caches the Animator, so every method except the guarded property getters needs Awake to
 * have run first. Callers use the public methods, and the inspector buttons run the same methods
 * by hand in play mode.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Entities.Human.Animation
{
    /// <summary>
    /// Animator wrapper for melee characters. The parameter names must match the controller.
    /// </summary>
    [RequireComponent(typeof(global::UnityEngine.Animator))]
    public class HumanMeleeAnimation : MonoBehaviour
    {
        /// <summary>
        /// The random pick uses an exclusive upper bound, so with 4 the indices are 0 to 3.
        /// </summary>
        public int idleMaxIndex = 4;
            
        public static class Key
        {
            public static readonly int onIdleVariation  = global::UnityEngine.Animator.StringToHash("onIdleVariation");
            public static readonly int idleVariationIndex     = global::UnityEngine.Animator.StringToHash("IdleVariationIndex");
            
            public static readonly int onTurn180                 = global::UnityEngine.Animator.StringToHash("onTurn180");
            public static readonly int onTurnLeft                = global::UnityEngine.Animator.StringToHash("onTurnLeft");
            public static readonly int onTurnRight               = global::UnityEngine.Animator.StringToHash("onTurnRight");

            public static readonly int onWalk             = global::UnityEngine.Animator.StringToHash("onWalk");
            public static readonly int onBrake            = global::UnityEngine.Animator.StringToHash("onBrake");
            public static readonly int isRunning          = global::UnityEngine.Animator.StringToHash("isRunning");
            public static readonly int onBeginRun         = global::UnityEngine.Animator.StringToHash("onBeginRun");

            public static readonly int onAttack           = global::UnityEngine.Animator.StringToHash("onAttack");
            public static readonly int attackDirection    = global::UnityEngine.Animator.StringToHash("attackDirection");
            public static readonly int gotShot            = global::UnityEngine.Animator.StringToHash("gotShot");

            public static readonly int onDie              = global::UnityEngine.Animator.StringToHash("onDie");
            public static readonly int isDead             = global::UnityEngine.Animator.StringToHash("isDead");
            public static readonly int deathTypeIndex     = global::UnityEngine.Animator.StringToHash("deathTypeIndex");
            public static readonly int deathFallDirection = global::UnityEngine.Animator.StringToHash("deathFallDirection");

            public static readonly int inAlert           = global::UnityEngine.Animator.StringToHash("inAlert");
            public static readonly int onDetectEnemy     = global::UnityEngine.Animator.StringToHash("onDetectEnemy");
            public static readonly int detectEnemyDirection = global::UnityEngine.Animator.StringToHash("detectEnemyDirection");

            public static readonly int onStunned         = global::UnityEngine.Animator.StringToHash("onStunned");
            public static readonly int isStunned         = global::UnityEngine.Animator.StringToHash("isStunned");
        }

        /// <summary>
        /// Null until Awake assigns it, so calls made earlier throw in every method except the two
        /// guarded getters.
        /// </summary>
        public Animator animator { get; private set; }
        
        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// A trigger stays set until a transition consumes it, so a turn requested while no turn
        /// transition is available waits to fire later.
        /// </summary>
        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnLeft()
        {
            animator.SetTrigger(Key.onTurnLeft);
        }
        
        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnRight()
        {
            animator.SetTrigger(Key.onTurnRight);
        }
        
        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void Turn180()
        {
            animator.SetTrigger(Key.onTurn180);
        }

        [ShowInInspector, DisableInEditorMode]
        public bool isRunning
        {
            // Guarded so the inspector can read it before Awake has run.
            get => animator != null && animator.GetBool(Key.isRunning);
            // Unlike the getter, the setter has no null guard.
            set => animator.SetBool(Key.isRunning, value);
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void BeginRun()
        {
            // isRunning is set before the trigger so the transition reads the new value; Brake
            // clears it afterwards.
            isRunning = true;
            animator.SetTrigger(Key.onBeginRun);
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void Brake()
        {
            // Clearing isRunning alongside the trigger keeps a running condition from taking the
            // character straight back into the run.
            animator.SetTrigger(Key.onBrake);
            isRunning = false;
        }
        
        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void Walk()
        {
            // Walk does not touch isRunning, so a character that is still running keeps that flag.
            animator.SetTrigger(Key.onWalk);
        }
        
        /// <summary>
        /// Shown in the inspector only while playing, unlike isRunning, which is shown but disabled
        /// in edit mode.
        /// </summary>
        [ShowInInspector, HideInEditorMode]
        public bool inAlert
        {
            get => animator != null && animator.GetBool(Key.inAlert);
            set => animator.SetBool(Key.inAlert, value);
        }

        public void Attack(AttackDirection direction)
        {
            // Running is stopped so the attack is not overridden by a run transition.
            isRunning = false;
            animator.SetTrigger(Key.onAttack);
            // The trigger and the direction are written in one call, so the animator reads them
            // together on its next update.
            animator.SetInteger(Key.attackDirection, (int) direction);
        }

        public void OnDetectEnemy(EnemyDetectedDirection direction)
        {
            // Only this method raises the alert, and nothing in this class lowers it; a caller
            // must set inAlert to false.
            inAlert = true;
            animator.SetTrigger(Key.onDetectEnemy);
            // The enum is sent as its integer value, so the controller's direction conditions must
            // match the enum's numbering.
            animator.SetInteger(Key.detectEnemyDirection, (int) direction);
        }

        public void DieSuffocated()
        {
            // Death types: 0 suffocated, 1 shot, 2 zombie, 3 fell in a hole. The controller must
            // use the same numbers.
            animator.SetInteger(Key.deathTypeIndex, 0);
            animator.SetTrigger(Key.onDie);
            // isDead is never reset in this class, so once set the death states stay reachable
            // until a caller clears the bool on the Animator.
            animator.SetBool(Key.isDead, true);
        }

        public void DieZombie()
        {
            // Uses death type 2, the zombie death.
            animator.SetInteger(Key.deathTypeIndex, 2);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }

        public void DieFallingHole()
        {
            // Uses death type 3, the fall into a hole.
            animator.SetInteger(Key.deathTypeIndex, 3);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }

        /// <summary>
        /// The fall direction is sent as the Direction enum's integer value.
        /// </summary>
        public void GotShot(Direction fallDirection)
        {
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
            // Here the index is written after the trigger, but all four values land before the
            // animator's next update, so the shot death (type 1) still sees its fall direction.
            animator.SetInteger(Key.deathTypeIndex, 1);
            animator.SetInteger(Key.deathFallDirection, (int) fallDirection);
        }

        /// <summary>
        /// The trigger starts the stun only once, while the bool holds it. Clearing it leaves the
        /// trigger unchanged.
        /// </summary>
        public void Stunned(bool state)
        {
            // A true call sets both values, and a repeated true call sets the trigger again.
            if (state)
            {
                animator.SetTrigger(Key.onStunned);
                animator.SetBool(Key.isStunned, true);
            }

            else
            {
                animator.SetBool(Key.isStunned, false);
            }
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void OnIdleVariation()
        {
            // With idleMaxIndex set to 1, the range is 0 to 0, so the same idle always plays.
            var randomIndex = UnityEngine.Random.Range(0, idleMaxIndex);
            OnIdleVariation(randomIndex);
        }

        public void OnIdleVariation(int index)
        {
            // The index is passed through unchecked. Setting it before the trigger means the
            // variation transition sees the chosen index.
            animator.SetInteger(Key.idleVariationIndex, index);
            animator.SetTrigger(Key.onIdleVariation);
        }
    }
}
