/*
 * Zenject signal that carries the Entity the player killed.
 */
using Zenject;

public class PlayerKillsSignal : Signal<PlayerKillsSignal, Entity> { }
