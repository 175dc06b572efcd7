using UnityEngine;
using UnityEngine.UI;

namespace Menus.MainMenu
{
    /// <summary>
    /// Sound on or off, kept in PlayerPrefs "game volume" as the main menu reads it, and the way to
    /// the languages menu.
    /// </summary>
    public class SettingsMenu : SimpleMenu<SettingsMenu>
    {
        const string VolumeKey = "game volume";

        [SerializeField] Button soundButton;
        [SerializeField] GameObject soundOnGO;
        [SerializeField] GameObject soundOffGO;

        [Space]
        [SerializeField] Button languagesButton;
        [SerializeField] Button closeButton;

        void Start()
        {
            soundButton.onClick.AddListener(ToggleSound);
            languagesButton.onClick.AddListener(LanguagesMenu.Show);
            closeButton.onClick.AddListener(Close);

            UpdateSoundIcon();
        }

        void ToggleSound()
        {
            // Only 0 (muted) and 1 (full) are stored, like the main menu expects.
            int volume = PlayerPrefs.GetInt(VolumeKey, 1) == 1 ? 0 : 1;
            PlayerPrefs.SetInt(VolumeKey, volume);
            AudioListener.volume = volume;

            UpdateSoundIcon();
        }

        void UpdateSoundIcon()
        {
            bool isOn = PlayerPrefs.GetInt(VolumeKey, 1) == 1;
            soundOnGO.SetActive(isOn);
            soundOffGO.SetActive(!isOn);
        }
    }
}
