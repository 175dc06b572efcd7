namespace Renbevan.LocalizationTool
{
/// <summary>
/// What a LocalizeBehaviourBase refreshes from the current language: the font, the text, or both.
/// </summary>
public enum LocalizeMode
{
    FontAndText,
    FontOnly,
    TextOnly
}
}
