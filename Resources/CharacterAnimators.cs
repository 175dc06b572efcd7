using System.Linq;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// The animator controllers of the characters and the breakable tile, in their plainest working
/// form: the parameters the code sets, the states it names or waits for, and placeholder clips
/// whose lengths and root motion (walks and turns) stand in for the missing animations.
/// </summary>
public static class CharacterAnimators
{
    /// <summary>
    /// Reports the exit of a state to Extensions.OnStateExitAsObservable(Animator).
    /// </summary>
    static StateMachineBehaviour ExitTrigger() => ScriptableObject.CreateInstance<ObservableStateMachineTrigger>();

    /// <summary>
    /// A transition from any state that a dead character no longer takes.
    /// </summary>
    static RuntimeAnimatorController Alive(this RuntimeAnimatorController c, string to, params string[] when) =>
        c.AnyTransition(to, when.Append("!isDead").ToArray());

    /// <summary>
    /// One terminal death state per value of the death type parameter.
    /// </summary>
    static RuntimeAnimatorController Deaths(this RuntimeAnimatorController c, string typeParameter, params string[] states)
    {
        for (var i = 0; i < states.Length; i++)
            c.State(states[i], 1.5f).AnyTransition(states[i], "onDie", typeParameter + "==" + i);
        return c;
    }

    [ResourceAsset("Animators/Player")]
    static Object PlayerController() =>
        new RuntimeAnimatorController("Player")
            .Bool("is_walking").Trigger("onInteract").Int("interactionType").Trigger("onAttack").Int("attackType")
            .Trigger("onUseItem").Int("itemType").Bool("isPushing").Trigger("onDie").Int("deathType").Bool("isDead")
            .State("Idle", 2f, true)
            .State("Walk", 0.8f, true, behaviours: ScriptableObject.CreateInstance<JohnMovementBehaviour>())
            .State("Push", 0.8f, true)
            .State("Attack", 0.6f)
            .State("Use Item", 0.8f)
            .State("Interact", 1f)
            .State("Dead", 1.5f)
            .AnyTransition("Dead", "onDie")
            .Alive("Attack", "onAttack").Alive("Use Item", "onUseItem").Alive("Interact", "onInteract")
            .Transition("Idle", "Walk", "is_walking").Transition("Walk", "Idle", "!is_walking")
            .Transition("Idle", "Push", "isPushing").Transition("Push", "Idle", "!isPushing")
            .ExitTransition("Attack", "Idle").ExitTransition("Use Item", "Idle").ExitTransition("Interact", "Idle");

    /// <summary>
    /// Walks and turns move the zombie by root motion; both end inside the second that
    /// Zombie.MoveRoutine and RotateRoutine wait before snapping to the grid.
    /// </summary>
    [ResourceAsset("Animators/Zombie")]
    static Object ZombieController()
    {
        var c = new RuntimeAnimatorController("Zombie")
            .Trigger("onTurnLeft").Trigger("onTurnRight").Trigger("onTurn180").Trigger("onWalk").Int("walkIndex")
            .Bool("isStuned").Trigger("onAttack").Bool("isEating").Trigger("onDie").Bool("isDead").Int("deathType").Int("death_fall_direction")
            .State("Idle", 2f, true)
            .Deaths("deathType", "Die Combo A", "Die Combo B", "Die Stab", "Die Shot", "Die Gas", "Die Fall On Hole")
            .Alias("Die Gas", 1006973463)
            .State("Kill", 1.5f, behaviours: ExitTrigger())
            .State("Eat Loop", 2f, true)
            .State("Stunned", 1f, true)
            .State("Turn Left", 1f, tag: "turn", turn: -90f)
            .State("Turn Right", 1f, tag: "turn", turn: 90f)
            .State("Turn 180", 1f, tag: "turn", turn: 180f)
            .Alive("Kill", "onAttack").Alive("Stunned", "isStuned")
            .Alive("Turn Left", "onTurnLeft").Alive("Turn Right", "onTurnRight").Alive("Turn 180", "onTurn180")
            .ExitTransition("Kill", "Eat Loop").Transition("Eat Loop", "Idle", "!isEating").Transition("Stunned", "Idle", "!isStuned")
            .ExitTransition("Turn Left", "Idle").ExitTransition("Turn Right", "Idle").ExitTransition("Turn 180", "Idle");
        // A walk sets off in place (a zombie snaps onto its tile in the quarter second after Start),
        // then covers its tiles.
        c.State("Walk Start", 0.3f, tag: "walk").Alive("Walk Start", "onWalk");
        for (var tiles = 1; tiles <= 3; tiles++)
        {
            var walk = "Walk " + tiles;
            c.State(walk, 0.6f, tag: "walk", move: Vector3.forward * tiles)
                .ExitTransition("Walk Start", walk, 1f, "walkIndex==" + (tiles - 1)).ExitTransition(walk, "Idle");
            for (var step = 0; step < tiles; step++) c.Event(walk, 0.6f * (step + 0.5f) / tiles, "PlayWalkSound");
        }
        return c;
    }

    /// <summary>
    /// The guard's steps end on the exit of a state tagged "turn" or "walk" within the half second
    /// HumanMelee waits; the run is moved by EntityMovementStateMachine.
    /// </summary>
    [ResourceAsset("Animators/HumanMelee")]
    static Object HumanMeleeController()
    {
        var run = ScriptableObject.CreateInstance<EntityMovementStateMachine>();
        run.speed = 4f;
        return new RuntimeAnimatorController("HumanMelee")
            .Trigger("onIdleVariation").Int("IdleVariationIndex").Trigger("onTurn180").Trigger("onTurnLeft").Trigger("onTurnRight")
            .Trigger("onWalk").Trigger("onBrake").Bool("isRunning").Trigger("onBeginRun").Trigger("onAttack").Int("attackDirection")
            .Trigger("onDie").Bool("isDead").Int("deathTypeIndex").Int("deathFallDirection").Bool("inAlert")
            .Trigger("onDetectEnemy").Int("detectEnemyDirection").Trigger("onStunned").Bool("isStunned")
            .State("Idle", 2f, true)
            .Deaths("deathTypeIndex", "Suffocated", "Shot", "By Zombie", "Fall In Hole")
            .State("Idle Variation", 2f)
            .State("Turn Left", 0.4f, tag: "turn", turn: -90f, behaviours: ExitTrigger())
            .State("Turn Right", 0.4f, tag: "turn", turn: 90f, behaviours: ExitTrigger())
            .State("Turn 180", 0.4f, tag: "turn", turn: 180f, behaviours: ExitTrigger())
            .State("Walk", 0.45f, tag: "walk", move: Vector3.forward, behaviours: ExitTrigger())
            .State("Detected", 0.6f, tag: "detected")
            .State("Run", 0.6f, true, behaviours: run)
            .State("Brake", 0.3f)
            .State("Attack", 0.8f)
            .State("Stunned", 1f, true)
            .State("DontFound", 1f)
            .Alive("Attack", "onAttack").Alive("Stunned", "onStunned").Alive("Run", "onBeginRun").Alive("Detected", "onDetectEnemy")
            .Alive("Turn Left", "onTurnLeft").Alive("Turn Right", "onTurnRight").Alive("Turn 180", "onTurn180").Alive("Walk", "onWalk")
            .Transition("Idle", "Idle Variation", "onIdleVariation").Transition("Run", "Brake", "onBrake").Transition("Run", "Idle", "!isRunning")
            .Transition("Stunned", "Idle", "!isStunned")
            .ExitTransition("Idle Variation", "Idle").ExitTransition("Turn Left", "Idle").ExitTransition("Turn Right", "Idle")
            .ExitTransition("Turn 180", "Idle").ExitTransition("Walk", "Idle").ExitTransition("Detected", "Idle")
            .ExitTransition("Brake", "Idle").ExitTransition("Attack", "Idle").ExitTransition("DontFound", "Idle");
    }

    /// <summary>
    /// The ranged guard never walks; its quarter turns come from root motion and end before the
    /// half second after which HumanRanged snaps its yaw.
    /// </summary>
    [ResourceAsset("Animators/HumanRanged")]
    static Object HumanRangedController() =>
        new RuntimeAnimatorController("HumanRanged")
            .Trigger("onDie").Int("deathTypeIndex").Int("deathFallDirection").Trigger("onAttack").Int("attackTypeIndex")
            .Trigger("onTurn").Trigger("onTurnWithShotReaction").Int("turnDirection").Trigger("onIdleVariation").Int("IdleVariationIndex")
            .Trigger("onStunned").Bool("isStunned")
            .State("Idle", 2f, true)
            .Deaths("deathTypeIndex", "Suffocated", "Shot", "By Zombie")
            .State("Turn Left", 0.4f, tag: "turn", turn: -90f)
            .State("Turn Right", 0.4f, tag: "turn", turn: 90f)
            .State("Turn Left With Shot Reaction", 0.4f, tag: "turn", turn: -90f)
            .State("Turn Right With Shot Reaction", 0.4f, tag: "turn", turn: 90f)
            .State("Shot Reaction", 0.6f)
            .State("Shoot", 0.6f)
            .State("Melee Attack", 0.6f)
            .State("Idle Variation", 2f)
            .State("Stunned", 1f, true)
            .AnyTransition("Turn Left", "onTurn", "turnDirection<0").AnyTransition("Turn Right", "onTurn", "turnDirection>0")
            .AnyTransition("Turn Left With Shot Reaction", "onTurnWithShotReaction", "turnDirection<0")
            .AnyTransition("Turn Right With Shot Reaction", "onTurnWithShotReaction", "turnDirection>0")
            .AnyTransition("Shot Reaction", "onTurnWithShotReaction", "turnDirection==0")
            .AnyTransition("Shoot", "onAttack", "attackTypeIndex==0").AnyTransition("Melee Attack", "onAttack", "attackTypeIndex>0")
            .AnyTransition("Stunned", "onStunned").Transition("Stunned", "Idle", "!isStunned")
            .Transition("Idle", "Idle Variation", "onIdleVariation")
            .ExitTransition("Turn Left", "Idle").ExitTransition("Turn Right", "Idle").ExitTransition("Turn Left With Shot Reaction", "Idle")
            .ExitTransition("Turn Right With Shot Reaction", "Idle").ExitTransition("Shot Reaction", "Idle").ExitTransition("Shoot", "Idle")
            .ExitTransition("Melee Attack", "Idle").ExitTransition("Idle Variation", "Idle");

    /// <summary>
    /// BreakableTile sends breakLevel 2 for the crack and 3 for the hole.
    /// </summary>
    [ResourceAsset("Animators/BreakableTile")]
    static Object BreakableTileController() =>
        new RuntimeAnimatorController("BreakableTile")
            .Trigger("onBreak").Int("breakLevel")
            .State("Intact").State("Cracked", 0.5f).State("Broken", 1f)
            .AnyTransition("Cracked", "onBreak", "breakLevel==2").AnyTransition("Broken", "onBreak", "breakLevel==3");
}
