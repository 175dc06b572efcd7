/*
 * Links a story-mode scene build index to its clue file and looks up the player's progress for
 * that scene in the inventory's stage records.
 */
using HardcoreMode;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace ApplicationSetup.Stages
{
	[CreateAssetMenu(menuName = "Stage/HistoryMode")]
	public class Stage : ScriptableObject
	{
		[ValueDropdown("StageToBuildIndex")]
		public int buildIndex;

		public ClueFile clueFile;

		public bool IsCompleted(Inventory inventory)
		{
			return this.GetScoreData(inventory).finished;
		}

		public StageScoreData GetScoreData(Inventory inventory)
		{
			// With no matching record, an empty score for this build index is returned instead.
			// Callers therefore always get a value, and IsCompleted reads its finished flag.
			int index = Array.FindIndex<StageScoreData>(inventory.stageData, (StageScoreData data) => data.levelIndex == this.buildIndex);
			if (index >= 0)
			{
				return inventory.stageData[index];
			}
			return StageScoreData.GetEmpty(this.buildIndex);
		}

		private static ValueDropdownList<int> StageToBuildIndex()
		{
			return new ValueDropdownList<int>();
		}
	}
}
