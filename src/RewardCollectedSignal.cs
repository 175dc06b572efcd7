/*
 * Zenject signal with no payload, raised when a reward is collected.
 */
using Zenject;

public class RewardCollectedSignal : Signal<RewardCollectedSignal> { }
