/*
 * Maps a scene build index to a chapter and a stage position by scanning the normal and hardcore
 * stage lists of every chapter in the injected stage table. Evaluate runs two independent scans:
 * one returns the chapter's own index field, and the other returns the stage's position within its
 * chapter's list. EvaluateCurrentScene feeds Evaluate the active scene's build index. A scene that
 * is not found yields -1 in either part, and only the chapter scan logs an error.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneBuildIndexUtilService
{
    readonly ApplicationSetup.Stages.AllStages allStages;

    public SceneBuildIndexUtilService(ApplicationSetup.Stages.AllStages allStages)
    {
        this.allStages = allStages;
    }
    
    [Pure]
    public ChapterAndLevel Evaluate(int sceneIndex)
    {
        return new ChapterAndLevel(GetChapterIndex(sceneIndex), GetStageIndex(sceneIndex));
    }
    
    [Pure]
    public int GetChapterIndex(int sceneIndex)
    {
        // The match returns the chapter's stored index field, not the loop position c, so the two
        // can differ if the table's index values are not sequential.
        for (var c = 0; c < allStages.chapters.Length; c++)
        {
            for (var s = 0; s < allStages.chapters[c].stages.Length; s++)
            {
                // A null normal-stage entry is skipped here, but the hardcore entry at the same
                // position is still checked below.
                if (allStages[c].stages[s] != null && allStages[c].stages[s].buildIndex == sceneIndex)
                {
                    return allStages[c].index;
                }
                
                var hardcores = allStages[c].hardcoreStages;
                // The hardcore stage is read at the same position s as the normal stage, so a
                // hardcore scene reports the same stage index as its normal counterpart.
                if (hardcores.Length > 0 && hardcores[s].buildIndex == sceneIndex)
                {
                    return allStages[c].index;
                }
            }
        }
        
        Debug.LogErrorFormat("Não foi encontrado nenhum capitulo com buildIndex \"{0}\"", sceneIndex);
        return -1;
    }

    [Pure]
    public int GetStageIndex(int sceneIndex)
    {
        for (var c = 0; c < allStages.Count; c++)
        {
            for (var s = 0; s < allStages[c].stages.Length; s++)
            {
                if (allStages[c].stages[s] != null && allStages[c].stages[s].buildIndex == sceneIndex)
                {
                    return s;
                }
                
                var hardcores = allStages[c].hardcoreStages;
                if (hardcores.Length > 0 && hardcores[s].buildIndex == sceneIndex)
                {
                    return s;
                }
            }
        }
        
        // Unlike GetChapterIndex, a miss here returns -1 without logging.
        return -1;
    }
    
    [Pure]
    public ChapterAndLevel EvaluateCurrentScene()
    {
        var sceneIndex = SceneManager.GetActiveScene().buildIndex;

        return Evaluate(sceneIndex);
    }
    
    [Serializable]
    public struct ChapterAndLevel
    {
        public int chapterIndex;
        public int levelIndex;
        
        public ChapterAndLevel(int chapterIndex, int levelIndex)
        {
            this.chapterIndex = chapterIndex;
            this.levelIndex = levelIndex;
        }
        
        public override string ToString()
        {
            // Both indices are shown one-based, e.g. chapterIndex 0 and levelIndex 2 print
            // "Chapter 1, Level 3".
            return string.Format("Chapter {0}, Level {1}", chapterIndex + 1, levelIndex + 1);
        }
    }
}
