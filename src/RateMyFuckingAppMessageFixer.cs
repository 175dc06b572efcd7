/*
 * Set up by Zenject, it configures when the rate-my-app prompt appears and supplies localized
 * dialog text. Initialize sets the prompt timing and registers itself as delegate. The plugin then
 * calls OnBeforeShowingRateMyAppDialog, which fills the title, message and button labels from
 * localization keys.
 */
using Renbevan.LocalizationTool;
using UniRx;
using UnityEngine;
using VoxelBusters.NativePlugins;
using IInitializable = Zenject.IInitializable;

public class RateMyFuckingAppMessageFixer : IInitializable, IRateMyAppDelegate
{
	public void Initialize()
	{
		var settings = NPSettings.Utility.RateMyApp;
		settings.ShowFirstPromptAfterHours = 1;
		settings.SuccessivePromptAfterHours = 1;
		settings.SuccessivePromptAfterLaunches = 3;
		if (NPBinding.Utility.RateMyApp != null)
		{
			NPBinding.Utility.RateMyApp.Delegate = this;
		}
	}

	public bool CanShowRateMyAppDialog()
	{
		// Never vetoes the dialog.
		return true;
	}

	public void OnBeforeShowingRateMyAppDialog()
	{
		var settings = NPSettings.Utility.RateMyApp;
		settings.Title = LocalizationService.GetString("AppEvaluation/title");
		settings.Message = LocalizationService.GetString("AppEvaluation/body");
		settings.DontAskButtonText = LocalizationService.GetString("AppEvaluation/never");
		settings.RemindMeLaterButtonText = LocalizationService.GetString("AppEvaluation/later");
		settings.RateItButtonText = LocalizationService.GetString("AppEvaluation/yes");
	}
}
