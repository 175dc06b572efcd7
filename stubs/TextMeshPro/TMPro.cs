// Stand-in for TextMeshPro (TMPro): TMP_Text/TextMeshProUGUI, TMP_InputField and TMP_FontAsset keep their values; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_FontAsset : ScriptableObject { }

    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        public virtual string text { get => m_text; set => m_text = value; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = string.Empty;
        /// <summary>
        /// Setting text raises no change event here, while TextMeshPro's input field fires
        /// onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
}
