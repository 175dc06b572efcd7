/*
 * Derives the game language from the device's system language on every access: Portuguese maps to
 * Portuguese, all others to English.
 */
using UnityEngine;

public static class PlayerData
{
    public static Language language
    {
        get
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Portuguese:
                    return Language.Portuguese;
                default:
                    return Language.English;
            }
        }
    }

}
