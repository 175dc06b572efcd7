/*
 * Drives an Animator for a ranged human by writing hashed parameters: each public action sets the
 * integer that selects a variant and fires the trigger that starts it. Parameter hashes are
 * computed once in Key, and the Animator is fetched lazily on first use and then cached. Odin
 * attributes expose several actions as inspector buttons that are enabled only in play mode.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Entities.Human.Animation
{
    /// <summary>
    /// Guarantees that the Animator the lazy getter looks up exists on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(global::UnityEngine.Animator))]
    public class HumanRangedAnimation : MonoBehaviour
    {
        public Animator animator
        {
            get
            {
                // Cached after the first GetComponent call so later parameter writes skip the
                // lookup.
                return m_animator ?? (m_animator = GetComponent<Animator>());
            }
        }
        
        internal static class Key
        {
            public static readonly int onDie              = global::UnityEngine.Animator.StringToHash("onDie");
            public static readonly int deathTypeIndex     = global::UnityEngine.Animator.StringToHash("deathTypeIndex");
            public static readonly int deathFallDirection = global::UnityEngine.Animator.StringToHash("deathFallDirection");

            public static readonly int onAttack = global::UnityEngine.Animator.StringToHash("onAttack");
            public static readonly int attackType = global::UnityEngine.Animator.StringToHash("attackTypeIndex");

            public static readonly int onTurn = global::UnityEngine.Animator.StringToHash("onTurn");
            public static readonly int onTurnWithShotReaction = global::UnityEngine.Animator.StringToHash("onTurnWithShotReaction");
            public static readonly int turnDirection      = global::UnityEngine.Animator.StringToHash("turnDirection");

            public static readonly int onIdleVariation = global::UnityEngine.Animator.StringToHash("onIdleVariation");
            public static readonly int idleVariationIndex     = global::UnityEngine.Animator.StringToHash("IdleVariationIndex");

            public static readonly int gotShot = global::UnityEngine.Animator.StringToHash("gotShot");
            
            public static readonly int onStunned         = global::UnityEngine.Animator.StringToHash("onStunned");
            public static readonly int isStunned         = global::UnityEngine.Animator.StringToHash("isStunned");
        }

        /// <summary>
        /// These values go straight into attackTypeIndex, leaving 0 for the ranged shot set by
        /// AttackShoot.
        /// </summary>
        public enum AttackDirection
        {
            Forward = 1,
            Left = 2,
            Right = 3
        }

        private global::UnityEngine.Animator m_animator;

        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnLeft()
        {
            // turnDirection uses -1 for left, 1 for right and 0 for no turn.
            animator.SetInteger(Key.turnDirection, -1);
            animator.SetTrigger(Key.onTurn);
        }

        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnRight()
        {
            animator.SetInteger(Key.turnDirection, 1);
            animator.SetTrigger(Key.onTurn);
        }

        public void TurnLeftWithShotReaction()
        {
            animator.SetInteger(Key.turnDirection, -1);
            animator.SetTrigger(Key.onTurnWithShotReaction);
        }

        public void ShotReactionWithoutTurn()
        {
            // A turnDirection of 0 plays the shot reaction in place, without turning.
            animator.SetInteger(Key.turnDirection, 0);
            animator.SetTrigger(Key.onTurnWithShotReaction);
        }
        
        public void TurnRightWithShotReaction()
        {
            animator.SetInteger(Key.turnDirection, 1);
            animator.SetTrigger(Key.onTurnWithShotReaction);
        }
        
        [Button(ButtonSizes.Small), DisableInEditorMode]
        public void AttackShoot()
        {
            animator.SetInteger(Key.attackType, 0);
            animator.SetTrigger(Key.onAttack);
        }

        public void AttackMelee(AttackDirection attackDirection)
        {
            // The enum value is the index, so Forward writes 1, Left 2 and Right 3.
            animator.SetInteger(Key.attackType, (int) attackDirection);
            animator.SetTrigger(Key.onAttack);
        }

        [Button(ButtonSizes.Small), DisableInEditorMode]
        public void RunIdleVariation()
        {
            // Random.Range with int bounds excludes the upper bound, so the index is 0 or 1.
            RunIdleVariation(UnityEngine.Random.Range(0, 2));
        }

        public void RunIdleVariation(int index)
        {
            animator.SetTrigger(Key.onIdleVariation);
            animator.SetInteger(Key.idleVariationIndex, index);
        }

        public void DieSuffocated()
        {
            animator.SetTrigger(Key.onDie);
            // deathTypeIndex selects the death variant: 0 here, 1 in DieShot, 2 in DieZombie.
            animator.SetInteger(Key.deathTypeIndex, 0);
        }

        public void DieShot(Direction fallDirection)
        {
            animator.SetTrigger(Key.onDie);
            animator.SetInteger(Key.deathTypeIndex, 1);
            // The Direction enum's integer value is written as is, so the controller's
            // fall-direction conditions depend on that enum's ordering.
            animator.SetInteger(Key.deathFallDirection, (int) fallDirection);
        }

        public void DieZombie()
        {
            animator.SetTrigger(Key.onDie);
            animator.SetInteger(Key.deathTypeIndex, 2);
        }

        public void Stunned(bool state)
        {
            // Entering the stun fires onStunned once and holds isStunned true; leaving only clears
            // the bool and fires no trigger.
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

        /// <summary>
        /// Inspector buttons that forward to the public actions above.
        /// </summary>
        [ButtonGroup("Die")]
        [DisableInEditorMode]
        private void _DieByHuman()
        {
            DieSuffocated();
        }

        [ButtonGroup("attack melee")]
        [DisableInEditorMode]
        private void _AttackForward()
        {
            AttackMelee(AttackDirection.Forward);
        }
        [ButtonGroup("attack melee")]
        [DisableInEditorMode]
        private void _AttackLeft()
        {
            AttackMelee(AttackDirection.Right);
        }
        [ButtonGroup("attack melee")]
        [DisableInEditorMode]
        private void _AttackRight()
        {
            AttackMelee(AttackDirection.Left);
        }
    }
}
