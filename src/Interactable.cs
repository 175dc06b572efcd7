/*
 * Base for entities the player can interact with. An interaction is raised as two C# events, and
 * OnPlayerInteract can also be read as a UniRx observable. Whether the entity was already
 * interacted with is saved in the per-turn hashtable, so rewinding a turn restores it. Subclasses
 * supply the icon display and their own interaction observable.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

[SelectionBase]
public abstract class Interactable : Entity, Interactables.IInteractable {
    public virtual event Action OnPlayerInteract;
    public event Action OnInteracted;

    public virtual bool canJoinTile { get; protected set; }

    [ShowInInspector]
    [ReadOnly]
    public virtual bool alreadyInteracted { get; protected set; }

    public virtual IObservable<Unit> OnPlayerInteractAsObservable() {
        // Each subscription attaches a handler to OnPlayerInteract, and disposing it detaches that
        // handler.
        return Observable.FromEvent(
            e => OnPlayerInteract += e,
            e => OnPlayerInteract -= e);
    }

    public virtual void EmitInteractionEvent() {
        // OnPlayerInteract fires before OnInteracted, and events with no subscribers are skipped.
        if (OnPlayerInteract != null) OnPlayerInteract();
        if (OnInteracted != null) OnInteracted();
    }

    protected override void Reset() {
        base.Reset();
        var boxCollider = GetComponent<BoxCollider>();

        if (boxCollider != null) boxCollider.size = Vector3.one * 0.8f;
    }

    protected override void OnRewindTurn(Hashtable hashtable) {
        base.OnRewindTurn(hashtable);
        // If the key is missing, the lookup yields null, and unboxing null to bool throws.
        alreadyInteracted = (bool) hashtable["already interacted"];
        // Any interact icon is hidden after a rewind.
        ShowInteractIcon(false);
    }

    protected override void OnStoreTurnData(Hashtable hashtable) {
        base.OnStoreTurnData(hashtable);
        hashtable["already interacted"] = alreadyInteracted;
    }

    public abstract void ShowInteractIcon(bool state);
    public abstract IObservable<Unit> InteractObservable();
}
