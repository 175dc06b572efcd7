/*
 * Zenject signal whose payload is the entity that moved.
 */
using Zenject;

public class EntityMoveSignal : Signal<EntityMoveSignal, IEntity> { }
