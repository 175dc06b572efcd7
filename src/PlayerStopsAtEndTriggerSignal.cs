/*
 * Zenject signal with no payload, for the player stopping on the end trigger.
 */
using Zenject;

public class PlayerStopsAtEndTriggerSignal : Signal<PlayerStopsAtEndTriggerSignal> { }
