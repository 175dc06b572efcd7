/*
 * Base for components whose trigger runs as an observable sequence.
 */
using System;
using UniRx;
using UnityEngine;

namespace Interactables
{
    public abstract class CustomTrigger : MonoBehaviour
    {
        public abstract IObservable<Unit> InvokeTrigger();
    }
}
