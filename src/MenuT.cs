using System;
using UniRx;
using UnityEngine;

/// <summary>
/// A menu with one instance at a time. Open creates it from its prefab (through MenuManager) when
/// there is none, or reuses the one already in the scene, and pushes it on the menu stack.
/// </summary>
public abstract class Menu<T> : Menu where T : Menu<T>
{
    /// <summary>
    /// Set by Awake and again by Open, so callers can write fields right after Open returns;
    /// null once the menu is closed with DestroyWhenClosed or destroyed.
    /// </summary>
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void Open()
    {
        if (instance == null)
        {
            instance = MenuManager.instance.CreateInstance<T>();
        }

        MenuManager.instance.OpenMenu(instance);
    }

    /// <summary>
    /// Opens the menu with DisableMenusUnderneath set for this opening: true hides the menus under
    /// it until it closes.
    /// </summary>
    public static void Open(bool disableMenusUnderneath)
    {
        if (instance == null)
        {
            instance = MenuManager.instance.CreateInstance<T>();
        }

        instance.DisableMenusUnderneath = disableMenusUnderneath;
        MenuManager.instance.OpenMenu(instance);
    }

    /// <summary>
    /// Does nothing when the menu is not open.
    /// </summary>
    public static void Close()
    {
        var menu = instance;

        if (menu == null || MenuManager.instance == null || !MenuManager.instance.IsOpen(menu))
        {
            return;
        }

        // Forgotten before the close is reported, since Destroy waits for the end of the frame and
        // a listener that opens this menu again must get a new one.
        if (menu.DestroyWhenClosed)
        {
            instance = null;
        }

        MenuManager.instance.CloseMenu(menu);
    }

    /// <summary>
    /// Emits once and completes the next time this menu closes.
    /// </summary>
    public IObservable<Unit> OnClosedAsObservable()
    {
        return MenuManager.instance.OnMenuClosedAsObservable()
            .First(menu => menu == this)
            .AsUnitObservable();
    }

    public override void OnBackPressed()
    {
        Close();
    }
}
