/*
 * Runs the main-menu tutorial. On start it takes the first unfinished case: it highlights story
 * mode for the mechanics tutorial, or it gives a tour of life production and then the daily
 * reward. If both are finished, it hides the overlay. To focus a button, it moves the overlay go
 * and the button under the button's Menu as the last two children so they draw on top. UndoFocus
 * later puts the button back where it was.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Zenject;

public class TutorialMainMenu : MonoBehaviour
{
    public GameObject go;
    public MainMenu mainMenu;
    [Inject] private LifeProduction lifeProduction;
    [Inject] private Inventory inventory;
    [Inject] private RewardCollectedSignal rewardCollectedSignal;
    [SerializeField] private bool m_skipMechanicsTutorial;
    [SerializeField] private bool m_skipMenuTutorial;

    public bool skipMechanicsTutorial => false;
    public bool skipMenuTutorial => false;

    private IEnumerator Start()
    {
        // The menu tour comes only after the mechanics flag is set, which happens when the player
        // leaves the tutorial stage.
        if (!inventory.tutorialGameMechanics && !skipMechanicsTutorial)
            yield return StartCoroutine(ShowMechanicsTutorial());
        else if (!inventory.tutorialMenuNavigation && !skipMenuTutorial)
            yield return StartCoroutine(ShowMainMenuTour());
        else
            go.SetActive(false);
    }

    private IEnumerator ShowMechanicsTutorial()
    {
        mainMenu.currentStageText.text = "Tutorial";
        SetFocus(mainMenu.navigationButtons.storyMode);
        yield return null;
    }
    
    private IEnumerator ShowMainMenuTour()
    {
        // Autosave stays off during the tour. It is turned back on and saved once both steps
        // finish.
        inventory.autoSave = false;
        // Deleting these keys before Load makes life production start from a clean state.
        PlayerPrefs.DeleteKey("life production: finalized time");
        PlayerPrefs.DeleteKey("life production: is producing life");
        lifeProduction.Load();
        yield return StartCoroutine(ShowLifeProduction());
        yield return StartCoroutine(ShowDailyReward());
        inventory.tutorialMenuNavigation = true;
        inventory.autoSave = true;
        inventory.Save();
        go.SetActive(false);
    }
    
    private IEnumerator ShowLifeProduction()
    {
        var navs = mainMenu.navigationButtons;
        // Turns off every navigation button so that only the highlighted one can be clicked.
        foreach (var nav in navs.entries)
            nav.button.interactable = false;
        var defaultProductionDuration = lifeProduction.productionDuration;
        // The short five-second duration matches the wait below. The original value is put back
        // afterwards.
        lifeProduction.productionDuration = TimeSpan.FromSeconds(5);
        var lifeProductionFocus = SetFocus(navs.lifeProduction);
        var lifeProductionButton = navs.lifeProduction.button;
        lifeProductionButton.interactable = true;
        // Waits for exactly one click, then blocks the button while production runs.
        yield return lifeProductionButton.OnClickAsObservable().Take(1).StartAsCoroutine();
        lifeProductionButton.interactable = false;
        yield return new WaitForSeconds(5);
        lifeProductionButton.interactable = true;
        // After the five seconds, waits for a second click before restoring everything.
        yield return lifeProductionButton.OnClickAsObservable().Take(1).StartAsCoroutine();
        lifeProductionButton.interactable = false;
        lifeProduction.productionDuration = defaultProductionDuration;
        UndoFocus(lifeProductionFocus);
        // Moves the overlay to the back so it no longer covers the menu during the three-second
        // pause.
        go.transform.SetAsFirstSibling();
        yield return new WaitForSeconds(3);

        foreach (var nav in navs.entries)
            nav.button.interactable = true;
    }
    
    private IEnumerator ShowDailyReward()
    {
        var nav = mainMenu.navigationButtons;
        // Sets the last reward three days back, then checks the chest animation again against that
        // date.
        inventory.lastDailyReward = DateTime.Now.AddDays(-3);
        mainMenu.CheckDailyRewardChestAnimation();
        var dailyRewardFocus = SetFocus(nav.dailyReward);
        // Continues after the first reward-collected signal.
        yield return rewardCollectedSignal.AsObservable.Take(1).StartAsCoroutine();
        UndoFocus(dailyRewardFocus);
        go.transform.SetAsFirstSibling();
    }

    private FocusData SetFocus(NavigationButtonEntry navButtonEntry)
    {
        return SetFocus(navButtonEntry.rootGameObject);
    }
    
    private FocusData SetFocus(GameObject targetGO)
    {
        var focusData = new FocusData(targetGO);
        // Looks for the Menu on the target or one of its parents, so the target must sit under a
        // Menu.
        var menu = targetGO.GetComponentInParent<Menu>();
        // Passing true keeps the objects where they are on screen while their parent changes.
        go.transform.SetParent(menu.transform, true);
        targetGO.transform.SetParent(menu.transform, true);
        go.transform.SetAsLastSibling();
        // The target is moved last, so it draws above the overlay.
        targetGO.transform.SetAsLastSibling();
        return focusData;
    }

    private void UndoFocus(FocusData focusData)
    {
        // Only the target goes back. The overlay stays under the menu and is pushed back by
        // SetAsFirstSibling.
        focusData.target.transform.SetParent(focusData.originalParent,true);
        focusData.target.transform.SetSiblingIndex(focusData.hierarchyIndex);
    }

    /// <summary>
    /// Records the parent and sibling index before SetFocus moves the target, so UndoFocus can
    /// restore them.
    /// </summary>
    private class FocusData{
        public GameObject target;
        public Transform originalParent;
        public int hierarchyIndex;

        public FocusData(GameObject target) {
            this.target = target;
            originalParent = target.transform.parent;
            hierarchyIndex = target.transform.GetSiblingIndex();
        }
    }
}
