using System;
using System.Linq;

/// <summary>
/// One zombie turn: its actions run in order. A zombie cycles through its loops, one per turn.
/// </summary>
[Serializable]
public class ZombieLoop
{
    public ZombieAction[] actions = new ZombieAction[0];

    /// <summary>
    /// One loop per action, so each action takes a turn of its own.
    /// </summary>
    public static ZombieLoop[] Create(params ZombieAction[] actions) =>
        actions.Select(action => new ZombieLoop {actions = new[] {action}}).ToArray();
}
