/*
 * Interaction contract: tile-sharing and already-used flags, an icon toggle, and interaction
 * signalled by event or UniRx observable.
 */
using UnityEngine;
using UniRx;
using System;

namespace Interactables
{
    public interface IInteractable
    {
        bool canJoinTile { get; }
        bool alreadyInteracted { get; }

        event Action OnInteracted;
        void ShowInteractIcon(bool state);
        
        IObservable<Unit> InteractObservable();
    }
}
