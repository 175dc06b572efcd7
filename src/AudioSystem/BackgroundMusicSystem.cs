/*
 * Cross-fades looping background music as scenes load. The constructor creates one persistent,
 * silent, already-playing AudioSource for the main menu, tutorial and hardcore clips and one for
 * each chapter's music, and records each clip's volume as its full fade level. Initialize must run
 * after construction: it hooks scene loads and fades to the source chosen for the active scene.
 * The source is chosen by rules on build index and scene name. Fading ramps every other source to
 * zero and the chosen one to its recorded volume.
 */
using System.Collections.Generic;
using System.Linq;
using AudioSystemV2;
using DG.Tweening;
using ApplicationSetup.Stages;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace AudioSystem
{
    public class BackgroundMusicSystem : IInitializable
    {
        readonly AudioSource mainMenu;
        readonly AudioSource tutorial;
        readonly AudioSource hardcore;
        /// <summary>
        /// Used as the duration in seconds of each linear fade.
        /// </summary>
        const float FADE_SPEED = 2f;
        readonly AudioSource[] allSources;
        readonly AllStages allStages;
        readonly Dictionary<AudioSource, float> maxVolForSources;
        /// <summary>
        /// Add throws ArgumentException if the same chapter appears twice in allStages.chapters.
        /// </summary>
        readonly Dictionary<Chapter, AudioSource> chapterToSources;

        AudioSource currentAudioSource;

        public BackgroundMusicSystem([Inject(Id = "music.mainMenu" )] IAudioClipV2 clipMainMenu, [Inject(Id = "music.tutorial")] IAudioClipV2 clipTutorial, [Inject(Id = "music.harcore")] IAudioClipV2 clipHardcore, AllStages allStages)
        {
            this.allStages = allStages;
            maxVolForSources = new Dictionary<AudioSource, float>();
            chapterToSources = new Dictionary<Chapter, AudioSource>();

            mainMenu = Create(clipMainMenu);
            tutorial = Create(clipTutorial);
            hardcore = Create(clipHardcore);
            
            maxVolForSources.Add(mainMenu, clipMainMenu.volume);
            maxVolForSources.Add(tutorial, clipTutorial.volume);
            maxVolForSources.Add(hardcore, clipHardcore.volume);
            
            
            foreach (var chapter in allStages.chapters)
            {
                var source = Create(chapter.music);
                float vol = chapter.music.volume;
                maxVolForSources.Add(source, vol);
                chapterToSources.Add(chapter,source);
            }

            // Holds the three fixed sources followed by the chapter sources; every fade walks this
            // whole array.
            allSources =
            new AudioSource[]{ mainMenu,tutorial,hardcore}
            .Concat(chapterToSources.Select(pair => pair.Value)).ToArray();
        }
        
        public void Initialize()
        {
            // Every later scene load chooses the music again.
            SceneManager.sceneLoaded += (scene, mode) => FadeAudioToScene(scene);
            FadeAudioToScene(SceneManager.GetActiveScene());
        }
        
        void FadeAudioToScene(Scene scene)
        {
            currentAudioSource = DetectAudioToScene(scene);
            FadeAudioToSource(currentAudioSource);
        }

        AudioSource DetectAudioToScene(Scene scene)
        {
            // Build indices 0 to 2 always choose the main menu, before any name check. "Ending"
            // returns null so that all music fades out. "load screen" returns the current source,
            // so the music already playing continues through loading.
            if (scene.buildIndex <= 2) return mainMenu;
            switch (scene.name)
            {
                case "Tutorial":
                    return tutorial;
                case "Ending":
                    return null;
                case "load screen":
                    return currentAudioSource;
                default:
                    return FindChapterAudio(scene);
            }
        }

        public AudioSource FindChapterAudio(Scene scene)
        {
            // Takes the first chapter that has a non-null stage with the scene's build index; a
            // scene in no chapter falls back to the hardcore music.
            var stageChapter = allStages.chapters.FirstOrDefault(chapter=> chapter.stages.Any(stage=> stage != null && stage.buildIndex == scene.buildIndex));

            if(stageChapter == null)
                return hardcore;
            
            return chapterToSources[stageChapter];
        }

        void FadeAudioToSource(AudioSource target)
        {
            // All fades start at once and each runs from the source's current volume; a null
            // target leaves every source fading to silence.
            allSources
            .Where(source=> source != target)
            .ForEach(source => source.DOFade(0f, FADE_SPEED).SetEase(Ease.Linear));

            if(target == null) return;
            float maxVol = maxVolForSources[target];
            target.DOFade(maxVol, FADE_SPEED).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Every source starts at volume 0 and keeps looping across scene loads, so music is
        /// switched by volume alone and each track goes on from wherever its playback has reached.
        /// </summary>
        static AudioSource Create(IAudioClipV2 clip)
        {
            var result = new GameObject($"BackgroundMusic ({clip.clip.name})").AddComponent<AudioSource>();
            result.clip = clip.clip;
            result.loop = true;
            result.volume = 0f;
            result.Play();
            Object.DontDestroyOnLoad(result.gameObject);
            return result;
        }
    }
}
