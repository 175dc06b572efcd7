/*
 * Links a hardcore-mode scene build index to its challenge data and reads the player's result for
 * that scene from the inventory. A stage counts as completed only when the inventory holds a score
 * record with a matching build index.
 */
using Extensions;
using HardcoreMode;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ApplicationSetup.Stages
{
	[CreateAssetMenu(menuName = "Stage/HardcoreMode")]
	public class HardcoreStage : ScriptableObject
	{
		[ValueDropdown("StageToBuildIndex")]
		public int buildIndex;

		[AssetList]
		public HardcoreChallengeData challengeData;

		private static ValueDropdownList<int> StageToBuildIndex()
		{
			return new ValueDropdownList<int>();
		}

		public HardcoreMode.HardcoreScoreData? GetScoreData(Inventory inventory)
		{
			// FindIndex gives -1 when no record matches, and that becomes a null result.
			int index = inventory.hardcoreStageData.FindIndex((HardcoreMode.HardcoreScoreData data) => data.levelBuildIndex == this.buildIndex);
			if (index <= -1)
			{
				return null;
			}
			return inventory.hardcoreStageData[index];
		}

		public bool IsCompleted(Inventory inventory)
		{
			return this.GetScoreData(inventory) != null;
		}
	}
}
