/*
 * Runs the loading screen. The static LoadScene calls record the target build index and then
 * switch to the "load screen" scene, whose SceneLoader reads that index in Start. Start loads a
 * tutorial prefab from Resources under Loadscreen/ and instantiates it. It then starts loading the
 * target in the background with activation held back, and updates the slider until two seconds
 * have passed in the loading scene, when it lets the target activate. The tutorial is picked from
 * a fixed key-to-name table, compared against the furthest level recorded in the injected
 * inventory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Extensions;
using Zenject;

public class SceneLoader : MonoBehaviour
{
    [SerializeField] Slider progressSlider;

    [Inject] Inventory inventory;
    
    /// <summary>
    /// This is static so the index set by LoadScene survives the switch into the loading scene,
    /// where a new SceneLoader instance reads it.
    /// </summary>
    static int nextScene;
    
    AsyncOperation op;

    IEnumerator Start()
    {
        // The build index is shifted down by 2 to get the level index, e.g. build index 7 asks for
        // level 5.
        var tutorialToLoadKey = GetTutorialToLoad(nextScene - 2);
        var path = string.Format("Loadscreen/{0}", tutorialToLoadKey);
        var tutorialResource = Resources.LoadAsync(path);
        yield return tutorialResource;
        
        Instantiate(tutorialResource.asset);
        
        op = SceneManager.LoadSceneAsync(nextScene);
        // Holding activation keeps the target from replacing the loading screen until the delay
        // ends; meanwhile Unity's progress stops at 0.9.
        op.allowSceneActivation = false;

        // Time.timeSinceLevelLoad counts from the loading scene's start, so the tutorial stays
        // visible for at least two seconds even when loading finishes sooner.
        while (Time.timeSinceLevelLoad < 2f)
        {
            progressSlider.value = op.progress;
            yield return null;
        }
        
        op.allowSceneActivation = true;
    }

    void OnDestroy()
    {
        // Runs as the loading scene is torn down, releasing assets such as the tutorial resource
        // that nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    public string GetTutorialToLoad(int levelIndex)
    {
        // Level index 68 gets the first tutorial before the inventory is consulted at all.
        if (levelIndex == 68)
        {
            return "Tutorial 1 - Kill Zombies from Behind";
        }
        
        // With no stage data in the inventory, the furthest level defaults to 1.
        var furthestLevelIndex = 1;

        if (inventory.stageData.Length > 0)
        {
            furthestLevelIndex = inventory.stageData.Max(data => data.levelIndex) - 2; //-2 = remove the 2 common levels between all chapters
        }
        
        var tutorialsToLoad = GetAllTutorialsToLoad();
        
        // A tutorial keyed exactly to a level beyond the furthest one reached takes priority, e.g.
        // furthest 3 and level 4 gives "Tutorial 3 - Pistol".
        if (levelIndex > furthestLevelIndex && tutorialsToLoad.Any(pair => pair.Key == levelIndex))
        {
            return tutorialsToLoad.First(pair => pair.Key == levelIndex).Value;
        }
        
        // Random.value lies between 0 and 1, so this branch is taken about 30% of the time.
        if (Random.value > 0.7f)
        {
            //decide to show the "Tutorial 10 - Double action with collectables" every now and then
            return "Tutorial 10 - Double action with collectables";
        }
        
        // Caps the random pick at the furthest level reached, so only tutorials already met can
        // show; e.g. furthest 5 allows keys 1 to 5. The first tutorial is always allowed.
        var maxIndexToLoad = Mathf.Max(1, Mathf.Min(furthestLevelIndex, tutorialsToLoad.Max(pair => pair.Key)));
        return tutorialsToLoad.Where(pair => pair.Key <= maxIndexToLoad).Random().Value;
    }
    
    /// <summary>
    /// Keys are level indices and do not follow the tutorial numbers, and the array is not sorted
    /// by key (key 9 comes before key 2); the callers only search it by key or take its maximum.
    /// </summary>
    public static KeyValuePair<int, string>[] GetAllTutorialsToLoad()
    {
        var t1 = new KeyValuePair<int, string>(
            1, 
            "Tutorial 1 - Kill Zombies from Behind"
        );
        var t5 = new KeyValuePair<int, string>(
            2, 
            "Tutorial 5 - Double Kill"
        );
        var t2 = new KeyValuePair<int, string>(
            3, 
            "Tutorial 2 - Push Box"
        );
        var t3 = new KeyValuePair<int, string>(
            4, 
            "Tutorial 3 - Pistol"
        );
        var t9 = new KeyValuePair<int, string>(
            5, 
            "Tutorial 9 - Zombie stop at boxes"
        );
        var t10 = new KeyValuePair<int, string>(
            6, 
            "Tutorial 10 - Double action with collectables"
        );
        var t4 = new KeyValuePair<int, string>(
            9, 
            "Tutorial 4 - Use Brick"
        );
        var t6 = new KeyValuePair<int, string>(
            17, 
            "Tutorial 6 - Holes"
        ); //once in map 17
        var t7 = new KeyValuePair<int, string>(
            19, 
            "Tutorial 7 - Ranged Humans"
        );
        var t8 = new KeyValuePair<int, string>(
            20, //once in map 20 ("Tutorial 8 - Zombies Kill Humans")
            "Tutorial 8 - Zombies Kill Humans"
        );

        return new[]{t1, t2, t3, t4, t5, t6, t7, t8, t9, t10};
    }

    public static void LoadScene(string sceneName)
    {
        // The name is resolved to a build index through ScenesFromBuildSettings' cached name list,
        // then loaded through the overload below.
        LoadScene(ScenesFromBuildSettings.GetSceneIndexByName(sceneName));
    }
    
    public static void LoadScene(int sceneIndex)
    {
        nextScene = sceneIndex;
        // The loading scene is opened by name; its SceneLoader then picks up nextScene in Start.
        SceneManager.LoadScene("load screen");
    }
}
