using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class PaginationShit : MonoBehaviour
    {
        public Image graphic;
        [SerializeField] private bool m_isOn;
        public bool isOn
        {
            get => m_isOn;
            set
            {
                m_isOn = value;
                SetState(value);
            }
        }
        public Sprite activeSprite;

        void Reset()
        {
            graphic = GetComponent<Image>();
        }
        #if UNITY_EDITOR
        void OnValidate()
        {
            SetState(isOn);
        }
        #endif

        void SetState(bool state)
        {
            if (graphic != null)
            {
                graphic.overrideSprite = state ? activeSprite : null;
            }
        }
    }
}
