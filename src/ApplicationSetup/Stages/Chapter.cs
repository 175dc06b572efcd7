/*
 * Describes one chapter as an asset: whether it is paid and its price, a localized title key, a
 * thumbnail, music, and the normal and hardcore stages it contains. Display strings are looked up
 * through the localization service on every read. A stable integer id is derived from a serialized
 * GUID string that the inspector button generates.
 */
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using System;
using System.Linq;
using UnityEngine;

namespace ApplicationSetup.Stages
{
	[CreateAssetMenu(menuName = "Stages/Chapter")]
	public class Chapter : ScriptableObject
	{
        [SerializeField]
        private string m_chapterUniqueId;

		[Space]
		public bool isPaidChapter;

		[ShowIf("isPaidChapter", true)]
		public int price;

		[Space]
		[ValueDropdown("GetKeys")]
		[SerializeField]
		private string m_title;

		[InlineEditor(InlineEditorModes.LargePreview)]
		public Sprite thumbnailImage;

		public Stage[] stages;

		public HardcoreStage[] hardcoreStages;

		public AudioSystemV2.ScriptableAudioV2 music;

		public int index;

        public string title { get { return LocalizationService.GetString(m_title); } }

        /// <summary>
        /// index is zero-based, so a chapter with index 0 is shown as chapter 1.
        /// </summary>
        public string indexName { get { return LocalizationService.GetString("Generic/chapt") + " " + (index+1); } }

        /// <summary>
        /// Folds each character as hash*31+c, starting at 17 and wrapping on overflow. For "ab"
        /// that gives 17*31+97=624, then 624*31+98=19442.
        /// </summary>
        public int uniqueID { get { return m_chapterUniqueId.Aggregate(17, (hash, c) => hash * 31 + c); } }

        private string[] GetKeys()
        {
            var service = LocalizationService.instance;
            return service.defaultLanguage.phases.Select(p => p.key).ToArray();
        }

        [Button(ButtonSizes.Small)]
        private void GenerateRandomID()
        {
            this.m_chapterUniqueId = Guid.NewGuid().ToString();
        }
    }
}
