using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The stack of open menus of a scene. Menus are created from the prefab at Resources
/// "Menus/&lt;menu type name&gt;" through the scene container, so their [Inject] members are set.
/// Only the top menu gets MyUpdate and the back key.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public const string PrefabsFolder = "Menus/";

    private static MenuManager current;

    /// <summary>
    /// A scene without one, like the entity tests' (they place only the HUD), gets one on its own
    /// GameObject, injected by the scene's context.
    /// </summary>
    public static MenuManager instance
    {
        get
        {
            if (current == null && FindObjectOfType<SceneContext>() is SceneContext context)
                context.Container.Inject(new GameObject("MenuManager").AddComponent<MenuManager>());
            return current;
        }
        private set => current = value;
    }

    [Inject] private DiContainer container;
    // Declared by the project context; a test scene may leave it out.
    [InjectOptional] private MenuStateChangedSignal menuStateChanged;

    private readonly List<Menu> menuStack = new List<Menu>();
    private readonly Subject<Menu> onMenuClosed = new Subject<Menu>();

    public Menu topMenu => menuStack.LastOrDefault();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    private void Update()
    {
        // Menus destroyed without Close, by a scene load for instance, leave the stack here.
        menuStack.RemoveAll(menu => menu == null);

        var top = topMenu;
        if (top == null)
        {
            return;
        }

        top.MyUpdate();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            top.OnBackPressed();
        }
    }

    public T CreateInstance<T>() where T : Menu
    {
        var prefab = Resources.Load<GameObject>(PrefabsFolder + typeof(T).Name);

        if (prefab == null)
        {
            throw new ArgumentException($"No menu prefab at Resources \"{PrefabsFolder}{typeof(T).Name}\"");
        }

        return container.InstantiatePrefab(prefab, prefab.transform.position, prefab.transform.rotation, null).GetComponent<T>();
    }

    public bool IsOpen(Menu menu)
    {
        return menuStack.Contains(menu);
    }

    /// <summary>
    /// Opening a menu that is already open moves it to the top.
    /// </summary>
    public void OpenMenu(Menu menu)
    {
        menuStack.Remove(menu);

        if (menu.DisableMenusUnderneath)
        {
            // Stops at the first menu that hides its own underneath; the ones below it are hidden
            // already.
            for (int i = menuStack.Count - 1; i >= 0; i--)
            {
                menuStack[i].gameObject.SetActive(false);

                if (menuStack[i].DisableMenusUnderneath)
                    break;
            }
        }

        menuStack.Add(menu);
        menu.gameObject.SetActive(true);

        menuStateChanged?.Fire(menu, true);
    }

    public void CloseMenu(Menu menu)
    {
        int index = menuStack.IndexOf(menu);
        if (index < 0)
        {
            return;
        }

        menuStack.RemoveAt(index);

        // Shows again what this menu hid, unless a menu still above it hides it too.
        if (menu.DisableMenusUnderneath && !menuStack.Skip(index).Any(m => m.DisableMenusUnderneath))
        {
            for (int i = index - 1; i >= 0; i--)
            {
                menuStack[i].gameObject.SetActive(true);

                if (menuStack[i].DisableMenusUnderneath)
                    break;
            }
        }

        if (menu.DestroyWhenClosed)
            Destroy(menu.gameObject);
        else
            menu.gameObject.SetActive(false);

        menuStateChanged?.Fire(menu, false);
        onMenuClosed.OnNext(menu);
    }

    /// <summary>
    /// Emits every menu this manager closes, right after it leaves the stack.
    /// </summary>
    public IObservable<Menu> OnMenuClosedAsObservable()
    {
        return onMenuClosed;
    }
}
