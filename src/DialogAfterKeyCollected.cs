/*
 * After the linked key is collected, waits for the next ItemShowOffMenu to close and, half a
 * second later, shows the dialog.
 */
using System;
using UnityEngine;
using Interactables;
using SdkIntegration;
using UniRx;

public class DialogAfterKeyCollected : MonoBehaviour
{
    [Sirenix.OdinInspector.Required]
    public KeyCollectable keyCollectable;
    [Sirenix.OdinInspector.Required]
    public DialogData dialogData;

    private void Start()
    {
        keyCollectable.OnInteracted += KeyCollectable_OnInteracted;
    }

    private void KeyCollectable_OnInteracted()
    {
        MenuManager.instance.OnMenuClosedAsObservable()
            .First(menu => menu is ItemShowOffMenu)
            .Delay(System.TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => {
                DialogMenu.Show(dialogData, true);
            });
    }
}
