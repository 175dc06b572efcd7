/*
 * Zenject signal that carries a PlayerUsedItem payload for an item the player used.
 */
using Zenject;

public class PlayerItemUsedSignal : Signal<PlayerItemUsedSignal, PlayerUsedItem> { }
