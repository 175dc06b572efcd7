/*
 * Interactable that gives the player a pistol once. On interaction it hides its icon and graphics,
 * sets gotPistol and adds three bullets in the temporary inventory, plays an item show-off
 * animation aimed at the pistol button, and then shows a dialog. Its used state starts from the
 * persistent inventory and is stored and restored with each turn, so a rewind brings the pistol
 * graphics back.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Zenject;

public class CollectPistolTrigger : Interactable
{
    [SerializeField]
    private DialogData dialog;

    [Space, SerializeField]
    private GameObject pistolGraphics;
    
    [SerializeField]
    private GameObject interactionIcon;

    [SerializeField]
    private GameObject dummyPistolPrefab;

    [Inject]
    private TemporaryInventory temporaryInventory;

    [Inject]
    private IInventory inventory;

    public override bool canJoinTile
    {
        get
        {
            return true;
        }
    }

    protected override void Start()
    {
        base.Start();
        // The trigger starts out used if the inventory already has the pistol, so a collected
        // pistol does not reappear.
        alreadyInteracted = inventory.gotPistol;

        interactionIcon.SetActive(false);


        if (alreadyInteracted)
        {
            pistolGraphics.SetActive(false);
        }
    }

    public override IObservable<UniRx.Unit> InteractObservable()
    {
        // A repeated interaction completes at once with a single unit and has no side effects.
        if (alreadyInteracted)
        {
            return UniRx.Observable.ReturnUnit();
        }


        return UniRx.Observable.Create<UniRx.Unit>(observer =>
        {
            // These effects run when the observable is subscribed, not when InteractObservable
            // returns it.
            alreadyInteracted = true;
            interactionIcon.SetActive(false);
            pistolGraphics.SetActive(false);

            temporaryInventory.gotPistol = true;
            // This adds to any bullets already held rather than setting the count.
            temporaryInventory.bullets += 3;


            return ItemShowOffMenu.Show()
                .SetPrefab(dummyPistolPrefab)
                .SetFinalUIPos(() => Menu<InGameUI>.instance.usePistolButton.transform.position)
                .RunAsObservable()
                .ContinueWith(_ => DialogMenu.ShowAsObservable(dialog))
                .Subscribe(observer);
        });
    }

    public override void ShowInteractIcon(bool state){
        // The icon can only be shown while the pistol is still uncollected.
        interactionIcon.SetActive(!alreadyInteracted && state);
    }


    protected override void OnStoreTurnData(Hashtable hashtable)
    {
        base.OnStoreTurnData(hashtable);
        hashtable["pistolGraphics"] = pistolGraphics.activeSelf;
        hashtable["alreadyInteracted"] = alreadyInteracted;
    }

    protected override void OnRewindTurn(Hashtable hashtable)
    {
        base.OnRewindTurn(hashtable);
        pistolGraphics.SetActive((bool)hashtable["pistolGraphics"]);
        alreadyInteracted = (bool)hashtable["alreadyInteracted"];
    }
}
