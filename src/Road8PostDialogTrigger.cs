/*
 * Plays the assigned timeline the first time a DialogMenu closes; First ends the subscription
 * after that match, and AddTo ties it to this object's lifetime.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UniRx;
using UnityEngine.Events;

public class Road8PostDialogTrigger : MonoBehaviour
{
    public PlayableDirector playableDirector;

    void Start()
    {
        MenuManager.instance.OnMenuClosedAsObservable()
            .First(menu => menu is DialogMenu)
            .Subscribe(_ => Triggered())
            .AddTo(this);
    }

    void Triggered()
    {
        playableDirector.Play();
    }
}
