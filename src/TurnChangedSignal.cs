/*
 * Zenject signal that carries the GameManager.Turn that is now active.
 */
using Zenject;

public class TurnChangedSignal : Signal<TurnChangedSignal, GameManager.Turn> { }
