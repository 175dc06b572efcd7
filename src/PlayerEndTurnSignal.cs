/*
 * Zenject signal with no payload, for the player ending a turn.
 */
using Zenject;

public class PlayerEndTurnSignal : Signal<PlayerEndTurnSignal> { }
