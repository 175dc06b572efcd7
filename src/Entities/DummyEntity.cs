/*
 * Minimal IEntity backed directly by its own transform: position, rotation and the interface's
 * transform all read and write the GameObject, and dying only sets a flag. Its turn completes at
 * once and its head is its own transform.
 */
using System;
using UniRx;
using UnityEngine;

namespace Entities
{
    public class DummyEntity : MonoBehaviour, IEntity
    {
        public event Action OnChangeTile;
        public bool isDead { get; set; }

        private BodyParts m_bodyParts;
        public BodyParts bodyParts
        {
            get
            {
                // Built on first access with the head pointing at this object's transform, then
                // reused on later reads.
                if (m_bodyParts == null)
                {
                    m_bodyParts = new BodyParts
                    {
                        head = transform
                    };
                }
                return m_bodyParts;
            }
        }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void Die()
        {
            isDead = true;
        }

        public IObservable<Unit> ProcessTurn()
        {
            // Emits a single Unit and completes, so anything waiting on this turn continues
            // immediately.
            return Observable.ReturnUnit();
        }

        public void DieByFallOnHole()
        {
            isDead = true;
        }

        public IObservable<Unit> OnChangeTileAsObservable()
        {
            // Each subscription attaches a handler to OnChangeTile and detaches it when disposed.
            return Observable.FromEvent(
                e => OnChangeTile += e,
                e => OnChangeTile -= e
            );
        }

        Transform IEntity.transform => transform;
    }
}
