using UnityEngine;

/// <summary>
/// The icons shown over an entity or an interactable.
/// </summary>
public interface IGameIcons
{
    Transform transform { get; }

    void ShowQuestionMarkIcon(bool state);
    void ShowAlertIcon(bool state);
    void ShowStunIcon(bool state);
    void ShowInteractionIcon(bool state);
    void ShowKillIcon(bool state);
    void ShowPadlockIcon(bool state);
    void HideAll();
}
