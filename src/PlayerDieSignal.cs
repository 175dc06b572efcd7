/*
 * Zenject signal fired when the player dies, carrying the DeathType.
 */
using Entities.Human;
using Zenject;

public class PlayerDieSignal : Signal<PlayerDieSignal, DeathType> { }
