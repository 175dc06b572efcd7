using System;
using System.Linq;
using ApplicationSetup.Stages;
using AudioSystemV2;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The build-scene list and the stage catalog built on it. The list follows what the code assumes:
/// 0 boot (ObbLoader loads 1), 1 intro (IntroScene loads 2), 2 main menu (QuitToMainMenuService,
/// Ending, TutorialGameManager; BackgroundMusicSystem plays the menu music up to 2), then the levels
/// from 3 on, since SceneLoader keys its loading-screen tutorials by build index - 2 (key 1, the
/// first tutorial, is the first level) and MainMenuScene maps its level buttons to index + 3. The
/// hardcore levels follow the story levels; "load screen", "Tutorial" and "Ending", found by name,
/// close the list. A chapter has the eight stages that ChapterDisplay and MainMenu count, and either
/// eight hardcore stages or none (SceneBuildIndexUtilService reads them at the story stage's position).
/// </summary>
public static class StageAssets
{
    const int StagesPerChapter = 8;

    // Chapter key (for its localization keys and music), price (0: free) and whether it has hardcore stages.
    static readonly (string key, int price, bool hardcore)[] chapters = { ("home", 0, true), ("industry", 500, false) };

    static string Level(int chapter, int stage) { return $"Chapter {chapter + 1} Level {stage + 1}"; }

    static string HardcoreLevel(int chapter, int stage) { return $"Chapter {chapter + 1} Hardcore {stage + 1}"; }

    [ResourceAsset(ScenesFromBuildSettings.SAVE_PATH)]
    static Object BuildScenes()
    {
        var stages = Enumerable.Range(0, StagesPerChapter);
        var levels = chapters.SelectMany((chapter, c) => stages.Select(s => Level(c, s)));
        var hardcoreLevels = chapters.SelectMany((chapter, c) => chapter.hardcore ? stages.Select(s => HardcoreLevel(c, s)) : new string[0]);

        var asset = ScriptableObject.CreateInstance<ScenesFromBuildSettings>();
        asset.cachedScenesNames = new[] { "Boot", "Intro", "MainMenu" }
            .Concat(levels)
            .Concat(hardcoreLevels)
            .Concat(new[] { "load screen", "Tutorial", "Ending" })
            .ToArray();
        return asset;
    }

    [ResourceAsset("AllStages")]
    static Object AllStagesAsset()
    {
        var scenes = Resources.Load<ScenesFromBuildSettings>(ScenesFromBuildSettings.SAVE_PATH).cachedScenesNames;
        var allStages = ScriptableObject.CreateInstance<AllStages>();
        allStages.chapters = chapters.Select((setup, c) =>
        {
            var chapter = ScriptableObject.CreateInstance<Chapter>()
                .Set("m_chapterUniqueId", "chapter." + setup.key)
                .Set("m_title", "Chapters/" + setup.key);
            chapter.name = "Chapter " + (c + 1);
            chapter.index = c;
            chapter.isPaidChapter = setup.price > 0;
            chapter.price = setup.price;
            chapter.thumbnailImage = Blank(setup.key, 512, 512);
            chapter.music = Resources.Load<ScriptableAudioV2>("Audio/music." + setup.key);
            chapter.stages = Enumerable.Range(0, StagesPerChapter).Select(s =>
            {
                var stage = ScriptableObject.CreateInstance<Stage>();
                stage.name = Level(c, s);
                stage.buildIndex = Array.IndexOf(scenes, stage.name);
                stage.clueFile = ScriptableObject.CreateInstance<ClueFile>()
                    .Set("titleKey", $"Clues/{setup.key} {s + 1} title")
                    .Set("bodyKey", $"Clues/{setup.key} {s + 1} body");
                stage.clueFile.image = Blank("clue " + setup.key + " " + (s + 1), 512, 512);
                return stage;
            }).ToArray();
            chapter.hardcoreStages = Enumerable.Range(0, setup.hardcore ? StagesPerChapter : 0).Select(s =>
            {
                var stage = ScriptableObject.CreateInstance<HardcoreStage>();
                stage.name = HardcoreLevel(c, s);
                stage.buildIndex = Array.IndexOf(scenes, stage.name);
                stage.challengeData = ScriptableObject.CreateInstance<HardcoreChallengeData>();
                stage.challengeData.maxTurns = 12 + 2 * s;
                stage.challengeData.maxTimeInSeconds = 60 + 15 * s;
                return stage;
            }).ToArray();
            return chapter;
        }).ToArray();
        return allStages;
    }

    static Sprite Blank(string name, int width, int height)
    {
        var sprite = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
