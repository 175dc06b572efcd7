// Stand-in for Sirenix Odin Inspector (Sirenix.OdinInspector): inspector attributes, empty here since no inspector is drawn.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small = 0, Medium = 22 }
    /// <summary>
    /// Only Error exists here, so its value is 0, while Odin's enum also has None, Info and Warning
    /// before it.
    /// </summary>
    public enum InfoMessageType { Error }
    public enum TitleAlignments { Left }
    public enum InlineEditorModes { GUIOnly, SmallPreview, LargePreview }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class OdinAttribute : Attribute { }

    /// <summary>
    /// Every attribute here is empty and every constructor ignores its arguments, so condition
    /// strings, member names and method names are never resolved or called, unlike Odin, which
    /// looks them up when it draws the inspector.
    /// </summary>
    public sealed class ShowInInspectorAttribute : OdinAttribute { }
    public sealed class ReadOnlyAttribute : OdinAttribute { }
    public sealed class DisableInEditorModeAttribute : OdinAttribute { }
    public sealed class HideInEditorModeAttribute : OdinAttribute { }
    public sealed class DrawWithUnityAttribute : OdinAttribute { }
    public sealed class TableListAttribute : OdinAttribute { }
    public sealed class ButtonAttribute : OdinAttribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name) { }
    }
    public sealed class ButtonGroupAttribute : OdinAttribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup") { }
    }
    public sealed class TitleAttribute : OdinAttribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }
    public sealed class TitleGroupAttribute : OdinAttribute { public TitleGroupAttribute(string title) { } }
    public sealed class FoldoutGroupAttribute : OdinAttribute { public FoldoutGroupAttribute(string groupName) { } }
    public sealed class ShowIfAttribute : OdinAttribute
    {
        public ShowIfAttribute(string condition, bool animate = true) { }
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) { }
    }
    public sealed class HideIfAttribute : OdinAttribute
    {
        public HideIfAttribute(string condition, bool animate = true) { }
        public HideIfAttribute(string condition, object optionalValue, bool animate = true) { }
    }
    public sealed class EnableIfAttribute : OdinAttribute { public EnableIfAttribute(string condition) { } }
    public sealed class DisableIfAttribute : OdinAttribute { public DisableIfAttribute(string condition) { } }
    public sealed class ListDrawerSettingsAttribute : OdinAttribute
    {
        public bool Expanded { get; set; }
        public bool ShowPaging { get; set; }
        public string ListElementLabelName { get; set; }
    }
    public sealed class ValueDropdownAttribute : OdinAttribute { public ValueDropdownAttribute(string memberName) { } }
    public sealed class RequiredAttribute : OdinAttribute
    {
        public RequiredAttribute() { }
        public RequiredAttribute(InfoMessageType messageType) { }
    }
    public sealed class OnValueChangedAttribute : OdinAttribute { public OnValueChangedAttribute(string methodName, bool includeChildren = false) { } }
    public sealed class MinMaxSliderAttribute : OdinAttribute { public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { } }
    public sealed class LabelTextAttribute : OdinAttribute { public LabelTextAttribute(string text) { } }
    public sealed class MinValueAttribute : OdinAttribute { public MinValueAttribute(double minValue) { } }
    public sealed class SuffixLabelAttribute : OdinAttribute { public SuffixLabelAttribute(string label, bool overlay = false) { } }
    public sealed class InlineEditorAttribute : OdinAttribute { public InlineEditorAttribute(InlineEditorModes inlineEditorMode = InlineEditorModes.GUIOnly) { } }
    public sealed class AssetListAttribute : OdinAttribute { public string Path { get; set; } }
    public sealed class CustomContextMenuAttribute : OdinAttribute { public CustomContextMenuAttribute(string menuItem, string methodName) { } }
    public sealed class ValidateInputAttribute : OdinAttribute
    {
        public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error) { }
    }

    /// <summary>
    /// This carries no text or value and has no constructor, unlike Odin's ValueDropdownItem, so a
    /// ValueDropdownList here holds only empty entries.
    /// </summary>
    public struct ValueDropdownItem<T> { }

    public class ValueDropdownList<T> : System.Collections.Generic.List<ValueDropdownItem<T>> { }
}
