// Stand-in for UnityEngine.UI selectables (Selectable, Button, Slider) and ScrollRect (Unity UI): state kept, clicks run through EventSystems handlers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Animator animator => GetComponent<Animator>();

        // Enabled CanvasGroups on this object and its parents with interactable false block it, as in Unity.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unity stops this walk at a group with ignoreParentGroups set. Here every ancestor
            // group counts.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public partial class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity also ignores clicks from any button but the left one. PointerEventData here
            // has no button, so every click passes.
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public partial class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        public RectTransform content { get => m_Content; set => m_Content = value; }
    }
}
