// Stand-in for VoxelBusters Native Plugins utility and rate-my-app (VoxelBusters.NativePlugins.Utility, RateMyApp,
// IRateMyAppDelegate, NPSettings): the review prompt follows the settings' hours and launch counts (kept in PlayerPrefs);
// a shown prompt is recorded in RateMyApp.Prompts as "title | message | rate | later | never".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public interface IRateMyAppDelegate
    {
        bool CanShowRateMyAppDialog();
        void OnBeforeShowingRateMyAppDialog();
    }

    public class RateMyApp
    {
        public class Settings
        {
            public string Title { get; set; } = "Rate My App";
            public string Message { get; set; } = "If you enjoy the app, would you take a moment to rate it?";
            public int ShowFirstPromptAfterHours { get; set; } = 2;
            public int SuccessivePromptAfterHours { get; set; } = 6;
            public int SuccessivePromptAfterLaunches { get; set; } = 5;
            public string RateItButtonText { get; set; } = "Rate It Now";
            public string RemindMeLaterButtonText { get; set; } = "Remind Me Later";
            public string DontAskButtonText { get; set; } = "No, Thanks";
        }

        const string LaunchesKey = "np-rate-launches", NextPromptKey = "np-rate-next-prompt";
        public IRateMyAppDelegate Delegate { get; set; }
        public readonly List<string> Prompts = new List<string>();

        // Built once per app start (world), which counts as a launch.
        internal RateMyApp() { PlayerPrefs.SetInt(LaunchesKey, PlayerPrefs.GetInt(LaunchesKey, 0) + 1); }

        public void AskForReview()
        {
            var settings = NPSettings.Utility.RateMyApp;
            var now = DateTime.UtcNow;
            if (!PlayerPrefs.HasKey(NextPromptKey))
            {
                PlayerPrefs.SetString(NextPromptKey, now.AddHours(settings.ShowFirstPromptAfterHours).ToString("o"));
                PlayerPrefs.SetInt(LaunchesKey, settings.SuccessivePromptAfterLaunches);
                return;
            }
            var next = DateTime.Parse(PlayerPrefs.GetString(NextPromptKey), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (now < next || PlayerPrefs.GetInt(LaunchesKey, 0) < settings.SuccessivePromptAfterLaunches) return;
            if (Delegate != null && !Delegate.CanShowRateMyAppDialog()) return;
            Delegate?.OnBeforeShowingRateMyAppDialog();
            // This stub only stores the prompt text in Prompts and writes it to the console,
            // whereas the plugin shows a native dialog with these buttons; here no button choice
            // is ever made, so nothing reacts to rate, later or never.
            Prompts.Add(string.Join(" | ", settings.Title, settings.Message, settings.RateItButtonText, settings.RemindMeLaterButtonText, settings.DontAskButtonText));
            Console.WriteLine("[RateMyApp] prompt: " + Prompts[Prompts.Count - 1]);
            PlayerPrefs.SetString(NextPromptKey, now.AddHours(settings.SuccessivePromptAfterHours).ToString("o"));
            PlayerPrefs.SetInt(LaunchesKey, 0);
        }
    }

    public class Utility
    {
        RateMyApp rateMyApp;
        public RateMyApp RateMyApp => rateMyApp ??= new RateMyApp();
    }

    public static class NPSettings
    {
        public class UtilitySettings
        {
            public RateMyApp.Settings RateMyApp { get; } = new RateMyApp.Settings();
        }

        public static UtilitySettings Utility { get; private set; } = new UtilitySettings();
        internal static void Reset() => Utility = new UtilitySettings();
    }
}
