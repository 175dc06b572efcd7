/*
 * Drives the main menu. The level buttons highlight themselves and choose a scene, and a load
 * button opens the chosen scene. A toggle cycles which stage panel is visible, and the backdrop
 * cross-fades to a random different image every eight seconds. The load button is enabled only
 * while a scene is chosen and the inventory has life left. That check runs again whenever the
 * inventory's life stream emits or the chosen index changes. All Rx subscriptions are disposed
 * with this object.
 */
using DG.Tweening;
using Renbevan.LocalizationTool;
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class MainMenuScene : MonoBehaviour
{
	[SerializeField]
	private Button[] scenesAvailableButtons;

	[SerializeField]
	private Button loadSceneButton;

	private int sceneToLoad = -1;

	[Space, SerializeField]
	private GameObject[] stagesList;

    [SerializeField]
    private Button nextStageListButton;

    [Space, SerializeField]
	private GameObject[] backgrounds;

	private int stageIndex;

	private GameObject curBG;

	[Inject]
	private IInventory inventory;

	private void Start()
	{
        for (int i = 0; i < scenesAvailableButtons.Length; i++)
        {
            Button b = scenesAvailableButtons[i];
            b.GetComponent<Image>().color = Color.clear;
        }

        int j = 0;
        foreach (Button button in scenesAvailableButtons)
		{
            // The index is copied so each click handler keeps its own value instead of the final
            // value of the shared counter j.
            int selectedScene = j;
            Button curButton = button;
			button.onClick.AddListener(delegate
			{
                for (int i = 0; i < scenesAvailableButtons.Length; i++)
                {
                    Button sceneButton = scenesAvailableButtons[i];
					sceneButton.GetComponent<Image>().color = ( sceneButton == curButton ) ? Color.white : Color.clear;
                }
                // Button i maps to build index i + 3, so the first button chooses scene 3; the
                // initial -1 means nothing is chosen and keeps loading disabled.
                this.sceneToLoad = selectedScene + 3;
			});

            j++;
        }
		loadSceneButton.onClick.AddListener(delegate
		{
			LoadScene(sceneToLoad);
		});
		Observable.Merge(this.inventory.LifeAsObservable().AsUnitObservable(), from _ in this.ObserveEveryValueChanged((MainMenuScene m) => m.sceneToLoad, FrameCountType.Update, false)
		select Unit.Default).Subscribe(delegate(Unit _)
		{
			this.loadSceneButton.interactable = (this.sceneToLoad >= 0 && this.inventory.life > 0);
		}).AddTo(this);
		nextStageListButton.onClick.AddListener(delegate
		{
			// Wraps from the last panel back to 0, then activates only the panel at stageIndex and
			// hides the rest.
			if (++stageIndex >= stagesList.Length)
			{
				stageIndex = 0;
			}
			for (int k = 0; k < stagesList.Length; k++)
			{
				stagesList[k].gameObject.SetActive(k == stageIndex);
			}
		});
		Observable.Interval(TimeSpan.FromSeconds(8.0)).Subscribe(delegate(long _)
		{
			// The first tick treats backgrounds[0] as the shown image, and the next one is drawn
			// only from the others, so the backdrop always changes.
			if (curBG == null)
			{
				curBG = backgrounds[0];
			}
			GameObject nextBG = GetRandom((from b in backgrounds
			where b != curBG
			select b).ToArray<GameObject>());
			Image curImage = curBG.GetComponent<Image>();
			Image nextImage = nextBG.GetComponent<Image>();
			// Both fades start together and last two seconds, fading the old image out while the
			// new one fades in; curBG then tracks the visible image.
			curImage.DOFade(0f, 2f);
			nextImage.DOFade(1f, 2f);
			curBG = nextBG;
		}).AddTo(this);
	}

	public void LoadScene(int sceneIndex)
	{
		SceneLoader.LoadScene(sceneIndex);
	}

	private GameObject GetRandom(GameObject[] candidates)
	{
		return candidates[UnityEngine.Random.Range(0, candidates.Length)];
	}
}
