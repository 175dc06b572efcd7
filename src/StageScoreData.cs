/*
 * Serializable record of one level's progress. Its score gives one point each for finishing,
 * finding the clue and killing every enemy, for a range of 0 to 3.
 */
using System;
using UnityEngine;

[Serializable]
public struct StageScoreData
{
    [Header("Setup")]
    public int levelIndex;

    [Header("Stage progress")]
    public bool finished;
    public bool clueFound;
    public bool killedAllEnemies;

    public StageScoreData(int levelIndex, bool finished, bool clueFound, bool killedAllEnemies)
    {
        this.levelIndex = levelIndex;
        this.finished = finished;
        this.clueFound = clueFound;
        this.killedAllEnemies = killedAllEnemies;
    }

    public int score
    {
        get
        {
            int score = 0;
            if (finished)
                score++;
            if (clueFound)
                score++;
            if (killedAllEnemies)
                score++;
            return score;
        }
    }

    /// <summary>
    /// This is the starting record for a level with nothing achieved, so its score is 0.
    /// </summary>
    public static StageScoreData GetEmpty(int level)
    {
        return new StageScoreData(level, false, false, false);
    }
}
