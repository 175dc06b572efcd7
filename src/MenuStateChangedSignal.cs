/*
 * Zenject signal that carries a Menu and a bool flag for its new state.
 */
using Zenject;

public class MenuStateChangedSignal : Signal<MenuStateChangedSignal, Menu, bool> { }
