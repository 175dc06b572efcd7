/*
 * Shows one found clue as an image, a title and a body, and keeps the index of the stage it came
 * from.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Menus.MainMenu.Clues
{
    public class ChapterClueDisplay : MonoBehaviour
    {
        [SerializeField]
        private Image image = default;
        [SerializeField]
        private TextMeshProUGUI titleText = default;
        [SerializeField]
        private TextMeshProUGUI bodyText = default;

        [ReadOnly, ShowInInspector, HideInEditorMode]
        public ClueFile clueFile { get; private set; }

        /// <summary>
        /// Index of the stage in its chapter's stage array, counting skipped stages; the clues menu
        /// adds 1 to show it as a level number.
        /// </summary>
        public int stageIndex { get; private set; }

        public void Contructor(ClueFile clueFile, int stageIndex)
        {
            this.clueFile = clueFile;
            this.stageIndex = stageIndex;

            SetClue(clueFile);
        }

        private void SetClue(ClueFile clue)
        {
            image.sprite = clue.image;
            titleText.text = clue.titleText;
            bodyText.text = clue.bodyText;
        }
    }
}
