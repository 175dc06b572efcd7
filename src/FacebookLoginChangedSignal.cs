/*
 * Zenject signal that carries the new Facebook login state as a bool.
 */
using Zenject;

public class FacebookLoginChangedSignal : Signal<FacebookLoginChangedSignal, bool> { }
