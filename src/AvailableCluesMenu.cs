/*
 * Builds a paged viewer. On Start it loads one canvas prefab for each entry that
 * SceneLoader.GetAllTutorialsToLoad returns, parents it under the container hidden, and shows the
 * first. The next and previous buttons step a wrapping index through the pages, and Show
 * crossfades their CanvasGroups with DOTween.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;
using Zenject;

public class AvailableCluesMenu : Menu<AvailableCluesMenu>
{
    [Title("Actions")]
    [SerializeField]
    private Button nextButton = default;
    [SerializeField]
    private Button previousButton = default;
    [SerializeField]
    private Button closeButton = default;

    [Title("Transition Settings")]
    [SerializeField]
    private float transitionTime = default;
    [SerializeField]
    private Ease transitionEase = default;

    [Title("Spawn Settings")]
    [SerializeField]
    private Transform containerTransform = default;

    [Inject]
    private Inventory inventory;

    private List<Canvas> canvases;

    [CanBeNull]
    private Canvas currentCanvas;

    /// <summary>
    /// Points into canvases and starts at 0, which matches the first page shown in Start.
    /// </summary>
    private int canvasIndex;

    private void Start()
    {
        BindButtons();
        canvases = new List<Canvas>();

        var cluesStages = SceneLoader.GetAllTutorialsToLoad();

        foreach (var stage in cluesStages)
        {
            var canvasPrefab = Resources.Load<Canvas>("Loadscreen/" + stage.Value);

            var canvas = Instantiate(canvasPrefab);
            canvas.transform.SetParent(containerTransform);

            // Show fades through a CanvasGroup, so one is added when the prefab has none; alpha 0
            // keeps each page hidden until it is chosen.
            var group = canvas.GetComponent<CanvasGroup>();

            if(group == null)
                group = canvas.gameObject.AddComponent<CanvasGroup>();

            group.alpha = 0;
            canvases.Add(canvas);
        }

        // Needs at least one stage, or canvases[0] throws.
        currentCanvas = canvases[0];
        Show(currentCanvas);
    }

    private void BindButtons()
    {
        nextButton.onClick.AddListener(Next);
        previousButton.onClick.AddListener(Previous);
        closeButton.onClick.AddListener(Close);
    }

    [Button]
    public void Previous()
    {
        // Wraps to the last page: with 3 pages, index 0 becomes -1 and then 2.
        if(--canvasIndex < 0)
        {
            canvasIndex = canvases.Count - 1;
        }

        Show(canvases[canvasIndex]);
    }

    [Button]
    public void Next()
    {
        // Wraps to the first page: with 3 pages, index 2 becomes 3 and then 0.
        if(++canvasIndex >= canvases.Count)
        {
            canvasIndex = 0;
        }

        Show(canvases[canvasIndex]);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Asks Resources to unload assets that are no longer referenced, such as the page prefabs
        // loaded in Start.
        Resources.UnloadUnusedAssets();
    }

    private void Show(Canvas canvas)
    {
        if (currentCanvas != null)
        {
            var oldGroup = currentCanvas.GetComponent<CanvasGroup>();
            oldGroup.DOFade(0, transitionTime).SetEase(transitionEase);
        }

        var group = canvas.GetComponent<CanvasGroup>();
        group.DOFade(1, transitionTime).SetEase(transitionEase);

        currentCanvas = canvas;
    }

    public static void Show()
    {
        Open();
    }
}
