/*
 * Zenject signal that carries whether hardcore mode is now on.
 */
using Zenject;

public class HardcoreModeChangedSignal : Signal<HardcoreModeChangedSignal, bool> {}
