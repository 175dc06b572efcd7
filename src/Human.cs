/*
 * Entity with body parts and a guarded death that raises OnDie, which is also exposed as an
 * observable.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

[Obsolete]
public class Human : Entity
{
    public event Action OnDie;

    [SerializeField]
    private BodyParts m_bodyParts;
    public BodyParts bodyParts => m_bodyParts;

    [Inject]
    private IGameManager gameManager;

    public virtual bool isDead { get; protected set; }

    [ButtonGroup("Death"), DisableInEditorMode, DisableIf(nameof(isDead))]
    private void Die()
    {
        Die(gameObject);
    }

    public virtual void Die([CanBeNull] GameObject origin)
    {
        // Ignored once already dead or after the injected game manager reports the stage
        // completed, so repeated calls don't raise OnDie again.
        if (isDead || gameManager.isStageCompleted) return;

        isDead = true;
        OnDie?.Invoke();
    }

    public IObservable<Unit> OnDieAsObservable()
    {
        // Each subscription attaches a handler to OnDie and detaches it when disposed.
        return Observable.FromEvent(
            e => OnDie += e,
            e => OnDie -= e
        );
    }
}
