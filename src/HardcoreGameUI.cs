/*
 * Holds the hardcore HUD texts for the move counter and the timer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class HardcoreGameUI : MonoBehaviour
{
	public TextMeshProUGUI moveCounterText;
	public TextMeshProUGUI timerText;
}
