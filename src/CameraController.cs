/*
 * Drives a scene camera through three modules: follow, drag and cinematic. Injection builds the
 * modules once and hands them the shared camera, player and Setup. The Start coroutine then starts
 * the modules, waits one second before Update does anything, and links drag and player events to
 * the follow module's dontFollowPlayer flag. Each frame Update takes a single path by priority:
 * cinematic first, then panorama, then normal play with dragging and clamping.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class CameraController : MonoBehaviour
{
    [SerializeField] private BoxCollider camLimiter;
    [SerializeField] private Vector3 panoramaPos;

    [ShowInInspector] private FollowModule followModule;
    [ShowInInspector] private DragModule dragModule;
    [ShowInInspector] private CinematicModule cinematicModule;

    /// <summary>
    /// Created in InitializeModules and shared by reference with all three modules, so changing a
    /// flag here affects every module at once.
    /// </summary>
    public Setup setup;

    public class Setup
    {
        public Setup(bool followPlayer, bool playerCanMoveCamera)
        {
            this.followPlayer = followPlayer;
            this.playerCanMoveCamera = playerCanMoveCamera;
        }

        public bool followPlayer { get; set; }
        public bool playerCanMoveCamera { get; set; }
    }

    private Player player;
    private Camera cam;
    private bool canMove;
    private bool modulesInitialized;
    private InputService inputService;

    [SerializeField] private float height = 12f;

    /// <summary>
    /// Called by Zenject. The flag keeps a repeated injection from rebuilding the modules and
    /// discarding their state.
    /// </summary>
    [Inject]
    public void Contruct(Player player, Camera cam, InputService inputSystem)
    {
        this.cam = cam;
        this.player = player;
        inputService = inputSystem;

        if (!modulesInitialized)
        {
            InitializeModules();
        }
    }

    /// <summary>
    /// Expects InitializeModules to have run, since it dereferences all three modules. Drag starts
    /// before follow, whose Start subscribes to the drag module's begin event.
    /// </summary>
    IEnumerator Start()
    {
        dragModule.Start();
        followModule.Start();
        cinematicModule.Start();

        yield return new WaitForSeconds(1f);
        canMove = true;

        // The first drag update while following is on switches following off. The filter avoids
        // rewriting the flag on every later drag frame. Following resumes when the player begins
        // to move.
        dragModule.OnDragUpdateObservable()
                  .Where(_ => followModule.dontFollowPlayer == false)
                  .Subscribe(_ =>
                  {
                      followModule.dontFollowPlayer = true;
                  })
                  .AddTo(this);

        player.OnBeginMove += _ =>
        {
            followModule.dontFollowPlayer = false;
        };
    }

    /// <summary>
    /// Makes the follow module hold its target until the player is back inside its bounds or near a
    /// screen edge. It is skipped while the modules don't exist yet.
    /// </summary>
    private void OnEnable()
    {
        if (followModule != null)
        {
            followModule.dontClampUntilPlayerCentralizeSelf = true;
        }
    }

    private void Update()
    {
        if (!canMove)
        {
            return;
        }

        if (cinematicModule.inCinematicMode)
        {
            cinematicModule.Update();
        }
        else if (followModule.isOnPanoramaMode)
        {
            followModule.Update();
        }
        else
        {
            // While the player is drawing a walk path or starting a box move, the camera can't be
            // dragged or clamped, but following still runs.
            if (!player.isCreatingWalkPath && player.state != PlayerState.BeginMoveBox)
            {
                dragModule.Update();
                followModule.ClampCamera();
            }
            followModule.Update();
        }
    }

    [CanBeNull]
    public CameraModule GetModule(Type moduleType)
    {
        foreach (var module in new CameraModule[] { followModule, cinematicModule, dragModule })
        {
            if (module.GetType() == moduleType)
            {
                return module;
            }
        }
        return null;
    }

    [CanBeNull]
    public T GetModule<T>() where T : CameraModule
    {
        return GetModule(typeof (T)) as T;
    }

    private void InitializeModules()
    {
        // Follow is built before drag because drag keeps a reference to it. height and panoramaPos
        // are value types, so later edits to these serialized fields don't reach an existing
        // follow module.
        followModule = new FollowModule(camLimiter, height, panoramaPos);
        cinematicModule = new CinematicModule();
        dragModule = new DragModule(followModule, inputService);

        // Falls back to the main camera and a scene search when injection supplied nothing.
        if (cam == null)
        {
            cam = Camera.main;
        }

        if (player == null)
        {
            player = FindObjectOfType<Player>();
        }

        setup = new Setup(true, true);

        cinematicModule.setup = followModule.setup = dragModule.setup = setup;
        cinematicModule.camera = followModule.camera = dragModule.camera = cam;
        cinematicModule.player = followModule.player = dragModule.player = player;

        modulesInitialized = true;
    }

    [Button(ButtonSizes.Small), UsedImplicitly]
    private void SavePositionToPanoramaMode()
    {
        // Editor button that stores the current camera position as the panorama target.
        panoramaPos = transform.position;
    }

    [Button(ButtonSizes.Small), UsedImplicitly]
    private void SaveHeight()
    {
        // Editor button that stores the current camera height as the follow height.
        height = transform.position.y;
    }
}
