// The start: boots the game's project context, loads one small level built in code, plays it by
// tapping paths as a player would and prints what the game logs and how the level ends.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("== Boot and load " + DemoLevel.SceneName);
        DemoLevel.Load();
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        var zombie = UnityEngine.Object.FindObjectOfType<Zombie>();
        var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();

        Console.WriteLine("== Turn 1: the player walks one tile; the zombie walks away");
        DemoLevel.WalkPath(new Vector3(1, 0, 1));
        Host.RunUntil(() => player.isMyTurn, 10f);
        Console.WriteLine($"player at {player.position}, zombie at {zombie.transform.position}");

        Console.WriteLine("== Turn 2: the player catches the zombie from behind");
        DemoLevel.WalkPath(new Vector3(1, 0, 2), new Vector3(1, 0, 3));
        Host.RunUntil(() => player.isMyTurn || player.isDead, 10f);
        Console.WriteLine($"zombie dead: {zombie.isDead}, player at {player.position}");

        Console.WriteLine("== Turn 3: the player walks to the exit");
        DemoLevel.WalkPath(new Vector3(1, 0, 4), new Vector3(1, 0, 5));
        Host.RunUntil(() => gameManager.isStageCompleted || player.isDead, 10f);
        Host.RunSeconds(2f);

        Console.WriteLine(gameManager.isStageCompleted
            ? $"== Level completed: score {gameManager.GetStageScoreData().score} of 3"
            : player.isDead ? "== The player died" : "== The level did not end");
    }
}
