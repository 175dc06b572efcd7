/*
 * Per-level hardcore limits: allowed turns (at least 1) and time in seconds.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Hardcore/Challenge Data")]
public class HardcoreChallengeData : ScriptableObject
{
	[MinValue(1)]
	public int maxTurns = 10;
	[SuffixLabel("sec"), LabelText("Max Time")]
	public float maxTimeInSeconds = 120;
}
