/*
 * Declares a menu base class with two inspector flags for menus lower in the stack, a serializable
 * button entry whose root object falls back to the button's own GameObject, and a generic menu
 * whose static Show, ShowAsObservable and Hide pass straight through to the Open and Close it
 * inherits.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class NavigationButtonEntry
{
    [SerializeField]
    private GameObject m_rootContainer;

    [Required]
    public UnityEngine.UI.Button button;

    /// <summary>
    /// Gives the serialized root container when one is assigned, and otherwise the button's own
    /// GameObject.
    /// </summary>
    public GameObject rootGameObject
    {
        get
        {
            if (m_rootContainer != null)
            {
                return m_rootContainer;
            }

            return button.gameObject;
        }
    }
}
    
    
public abstract class Menu: MonoBehaviour
{
    [FoldoutGroup("Menu")]
    [Tooltip("Disable menus that are under this one in the stack")]
    public bool DisableMenusUnderneath;

    [FoldoutGroup("Menu")]
    [Tooltip("Destroy the Game Object when menu is closed (reduces memory usage)")]
    public bool DestroyWhenClosed = true;

    public abstract void OnBackPressed();
    private void Update()
    {
    }

    public virtual void MyUpdate()
    {
        
    }
}
    public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T> {

        /// <summary>
        /// Opens the menu.
        /// </summary>
        public static void Show()
        {
            Open();
        }

        /// <summary>
        /// Opens the menu and returns an observable that will complete when the menu closes.
        /// </summary>
        public static IObservable<UniRx.Unit> ShowAsObservable()
        {
            Open();
            // Open runs before instance is read, so the returned observable is taken from whatever
            // instance Open leaves set.
            return instance.OnClosedAsObservable();
        }

        /// <summary>
        /// Closes the menu.
        /// </summary>
        public static void Hide()
        {
            Close();
        }
    }
