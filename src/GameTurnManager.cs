/*
 * Runs the turn loop as a Zenject-managed object: the player end-turn signal fires the Enemies
 * turn change and starts the enemy phase, and when every enemy's turn terminates it fires the
 * Player turn change and starts the player's turn. Enemies and rewindables are held in hash sets,
 * so duplicate entries in the constructor arrays collapse to one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.Human;
using ModestTree;
using UniRx;
using Zenject;

public class GameTurnManager : IInitializable
{
    public IEntity player;
    public HashSet<IEnemy> enemies;
    public HashSet<ITurnRewindable> turnRewindables;
    [Inject] private TurnChangedSignal turnChangedSignal;
    [Inject] private PlayerEndTurnSignal playerEndTurnSignal;
    
    /// <summary>
    /// Copy of enemies taken at phase start; each enemy removes itself when its turn terminates,
    /// leaving only those still to be skipped.
    /// </summary>
    private HashSet<IEnemy> processingTurnEnemies;
    private IDisposable processEnemiesTurnDisposable;

    public GameTurnManager(IEntity player, ITurnRewindable[] turnRewindables, IEnemy[] enemies)
    {
        this.player = player;
        this.turnRewindables = new HashSet<ITurnRewindable>(turnRewindables);
        this.enemies = new HashSet<IEnemy>(enemies);
    }
    
    public void Initialize()
    {
        // Listening starts here rather than in the constructor because the signal fields are
        // injected after construction.
        playerEndTurnSignal.Listen(PlayerTurnEnd);
    }

    public void ProcessPlayerTurn()
    {
        // Subscribing starts the player's turn; the subscription is not kept.
        player.ProcessTurn().Subscribe();
    }

    public void ProcessEnemiesTurn()
    {
        processingTurnEnemies = enemies.ToHashSet();
        // No ordering by type is applied here; EnemiesTurnEnd runs once WhenAll terminates.
        processEnemiesTurnDisposable = enemies.Select(enemy =>
                enemy.ProcessTurn().DoOnTerminate(() => { processingTurnEnemies.Remove(enemy); })
            ).WhenAll()
            .DoOnTerminate(EnemiesTurnEnd).Subscribe();
    }

    void PlayerTurnEnd()
    {
        turnChangedSignal.Fire(GameManager.Turn.Enemies);
        ProcessEnemiesTurn();
    }

    void EnemiesTurnEnd()
    {
        turnChangedSignal.Fire(GameManager.Turn.Player);
        ProcessPlayerTurn();
    }

    public bool CanSkipTurn()
    {
        return enemies.All(e => !(e is Human_V2 && !e.isDead));
    }
    
    
    public bool SkipEnemiesTurn()
    {
        if (!CanSkipTurn()) return false;

        if (processEnemiesTurnDisposable != null)
        {
            processEnemiesTurnDisposable.Dispose();
            processEnemiesTurnDisposable = null;
        }

        var allFinished = true;

        // Human_V2 enemies are asked first, and a single false result makes the whole call return
        // false.
        foreach (var enemy in processingTurnEnemies.OrderByDescending(enemy => enemy is Human_V2).ToArray())
        {
            if (!enemy.SkipTurnAnimation())
            {
                allFinished = false;
            }
        }

        return allFinished;
    }
    public void SaveTurn()
    {
        // HashSet order is unspecified, so the order in which rewindables save or undo is not
        // fixed.
        foreach (var turnRewindable in turnRewindables)
        {
            turnRewindable.SaveTurnData();
        }
    }

    public void UndoLastTurn()
    {
        foreach (var turnRewindable in turnRewindables)
        {
            turnRewindable.UndoLastTurn();
        }
    }
}
