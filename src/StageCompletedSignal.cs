/*
 * Zenject signal with no payload, raised when a stage is completed.
 */
using Zenject;

public class StageCompletedSignal : Signal<StageCompletedSignal> { }
