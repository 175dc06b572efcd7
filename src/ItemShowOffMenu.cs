/*
 * Presents an item in front of the camera, then flies it to a screen position. A ShowSetup builder
 * collects the item, rotation, target and destroy flag, and Run or RunAsObservable opens the menu
 * and passes the setup to DoShit. DoShit pops the item in and spins it. It waits for two seconds
 * or for a release of Escape, the mouse or a touch, then moves and shrinks the item to finalPos
 * and closes.
 */
using System;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class ItemShowOffMenu : Menu<ItemShowOffMenu>
{
    private new Camera camera;

    protected override void Awake()
    {
        base.Awake();
        camera = Camera.main;
    }

    public void DoShit(ShowSetup showSetup)
    {
        var itemGO = showSetup.itemGO;
        var currentScale = itemGO.transform.localScale;
           
        itemGO.transform.localScale = Vector3.zero;
        itemGO.transform.DOScale(currentScale, .5f);
        itemGO.transform.position = new Vector3(0f, 0f, 3f);
        // For an item with no parent, the world position set above equals its local position, so
        // keeping local values places it 3 units in front of the camera.
        itemGO.transform.SetParent(camera.transform, false);

        itemGO.transform.UpdateAsObservable()
            .Subscribe(_ =>
            {
                // Turns 50 degrees per second about rotateDirection; AddTo ends the rotation when
                // the item is destroyed.
                itemGO.transform.Rotate(showSetup.rotateDirection * Time.deltaTime * 50, Space.World);
            })
            .AddTo(itemGO);

        // First takes whichever comes first, the 2 second timer or an input release, so the exit
        // tween runs once.
        Observable
            .Merge(
                Observable.Timer(TimeSpan.FromSeconds(2)),
                Observable.EveryUpdate().Where(_ => Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButtonUp(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            .First()
            .Subscribe(_ =>
            {
                var final = showSetup.finalPos;

                DOTween.Sequence()
                    .Append(itemGO.transform.DOLocalMove(final, .5f))
                    .Join(itemGO.transform.DOScale(0, .6f))
                    .OnComplete(() =>
                    {
                        if (showSetup.destroyItemOnEnd)
                            Destroy(itemGO);
                        // The menu closes only after the flight ends (the item destroyed unless
                        // DestroyOnEnd(false) kept it); ShowAsObservable completes on that close.
                        Close();
                    });
            });
    }

    public static ShowSetup Show()
    {
        return ShowSetup.Create();
    }

    public static void Show(ShowSetup showSetup)
    {
        Open();
        instance.DoShit(showSetup);
    }

    public static IObservable<Unit> ShowAsObservable(ShowSetup showSetup)
    {
        // Create delays Show until subscription, then emits one Unit and completes when
        // MenuManager reports an ItemShowOffMenu closing.
        return Observable.Create<Unit>(observer =>
        {
            Show(showSetup);

            return MenuManager.instance.OnMenuClosedAsObservable()
                .First(menu => menu is ItemShowOffMenu)
                .AsUnitObservable()
                .Subscribe(observer);
        });
    }

    /// <summary>
    /// Empty so the back action cannot cut the show short; only DoShit closes this menu.
    /// </summary>
    public override void OnBackPressed() { }
}

public class ShowSetup
{
    public GameObject itemGO
    {
        get;
        private set;
    }

    public Vector3 finalPos => GetFinalPos();

    private Func<Vector3> finalPosGetter;
    public Vector3 rotateDirection = Vector3.up;

    public bool destroyItemOnEnd
    {
        get;
        private set;
    }

    public Camera targetCamera
    {
        get;
        private set;
    }

    public ShowSetup()
    {
        targetCamera = Camera.main;
        destroyItemOnEnd = true;
    }

    public static ShowSetup Create()
    {
        return new ShowSetup();
    }

    public ShowSetup SetItem(GameObject item, bool isPrefab = true)
    {
        // A prefab is instantiated as a copy; with isPrefab false the given object itself is moved
        // and, by default, destroyed at the end.
        if(isPrefab)
            itemGO = GameObject.Instantiate(item);
        else
            itemGO = item;

        return this;
    }

    public ShowSetup SetPrefab(GameObject itemPrefab)
    {
        return SetItem(itemPrefab, true);
    }

    /// <summary>
    /// Has to be called before the show ends, because finalPos invokes finalPosGetter.
    /// </summary>
    public ShowSetup SetFinalUIPos(Func<Vector3> finalPosGetter)
    {
        targetCamera = Camera.main;
        this.finalPosGetter = finalPosGetter;

        return this;
    }

    public ShowSetup SetRotateDirection(Vector3 direction)
    {
        rotateDirection = direction;

        return this;
    }

    public ShowSetup DestroyOnEnd(bool destroy = true)
    {
        destroyItemOnEnd = destroy;

        return this;
    }

    public void Run()
    {
        ItemShowOffMenu.Show(this);
    }

    public IObservable<Unit> RunAsObservable()
    {
        return ItemShowOffMenu.ShowAsObservable(this);
    }

    private Vector3 GetFinalPos()
    {
        // Turns the screen point into a world point 1 unit in front of targetCamera, then into
        // that camera's local space, which is the space DOLocalMove uses for an item parented to
        // the camera.
        var pos = targetCamera.ScreenToWorldPoint(finalPosGetter.Invoke() + (Vector3.forward));

        return targetCamera.transform.InverseTransformPoint(pos);
    }
}
