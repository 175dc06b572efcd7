/*
 * Lists the clues found in one chapter as pages of a horizontal scroll snap. Show opens the menu
 * and calls Contructor, which rebuilds one ChapterClueDisplay for each stage whose score data
 * reports a found clue. Touch or mouse swipes move the scroll. Each page change rewrites a
 * localized chapter and level label from the visible display.
 */
using System.Collections.Generic;
using ApplicationSetup.Stages;
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;
using Sirenix.OdinInspector;
using Renbevan.LocalizationTool;
using Extensions;

namespace Menus.MainMenu.Clues
{
    public class ChapterCluesFoundMenu : Menu<ChapterCluesFoundMenu>
    {
        [SerializeField]
        private ChapterClueDisplay chapterClueDisplayPrefab = default;
        [SerializeField]
        private Transform cluesContainer = default;

        [Space, SerializeField]
        private TextMeshProUGUI chapterIndexText = default;
        [SerializeField]
        private HorizontalScrollSnap scrollController = default;

        [Space, SerializeField]
        private GameObject noCluesGO = default;
        [SerializeField]
        private GameObject hasCluesGO = default;

        private Chapter chapter;
        private Inventory inventory;

        private Vector2 initPoint;

        [ShowInInspector, DisableInEditorMode, InlineEditor]
        private List<ChapterClueDisplay> clueDisplayList = new List<ChapterClueDisplay>();

        public void Contructor(Chapter chapter, Inventory inventory)
        {
            this.chapter = chapter;
            this.inventory = inventory;

            // Clearing both first keeps the list in step with the container when the menu is
            // filled again.
            cluesContainer.RemoveChildren();
            clueDisplayList.Clear();

            for (int i = 0; i < chapter.stages.Length; i++)
            {
                Stage stage = chapter.stages[i];
                if (stage == null) continue;
                var scoreData = stage.GetScoreData(inventory);

                if (!scoreData.clueFound) continue;

                ChapterClueDisplay chapterClueDisplay =
                    Instantiate(chapterClueDisplayPrefab, cluesContainer, false);

                // Passes i rather than the list position, so a clue from the fifth stage keeps
                // stageIndex 4 even when earlier stages are skipped.
                chapterClueDisplay.Contructor(stage.clueFile, i);
                clueDisplayList.Add(chapterClueDisplay);
            }

            if (clueDisplayList.Count > 0)
            {
                // Sets the label for the first page directly; when no clue was found, the label is
                // left unchanged.
                OnPageChanged(0);
            }
        }

        private void Start()
        {
            scrollController.OnSelectionPageChangedEvent.AddListener(OnPageChanged);
        }

        private void Update()
        {
            // Touch input takes priority; the mouse path runs only while no finger is down.
            if(Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);

                switch(touch.phase)
                {
                    case TouchPhase.Began:
                        initPoint = touch.position;
                        break;

                    case TouchPhase.Ended:
                        Calculate(initPoint, touch.position);
                        break;
                }
            }
            else
            {
                if(Input.GetMouseButtonDown(0))
                {
                    initPoint = Input.mousePosition;
                }
                
                if(Input.GetMouseButtonUp(0))
                {
                    Calculate(initPoint, Input.mousePosition);
                }
            }
        }

        private void Calculate(Vector2 init, Vector2 end)
        {
            // Start minus end, so a drag to the left gives a positive x.
            var velocity = init - end;

            // Drags of 20 pixels or less count as taps and do nothing.
            if (velocity.magnitude <= 20)
                return;

            // Example: a drag from x 300 to x 200 gives x 100 and moves to the next screen.
            if (velocity.x > 0)
            {
                scrollController.NextScreen();
            }
            else
            {
                scrollController.PreviousScreen();
            }
        }

        private void OnPageChanged(int i)
        {
            string chaptLocalized = LocalizationService.GetString("Generic/chapt");
            string levelLocalized = LocalizationService.GetString("Generic/level");

            // Both numbers are shown 1-based: chapter index 0 and stage index 4 read as chapter 1
            // / level 5.
            chapterIndexText.text = $"{chaptLocalized} {chapter.index + 1} / {levelLocalized} {clueDisplayList[i].stageIndex + 1}";
        }

        public static void Show(Chapter chapter, Inventory inventory)
        {
            Open();
            instance.Contructor(chapter, inventory);
        }
    }
}
