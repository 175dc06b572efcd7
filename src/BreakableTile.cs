using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Entities;
using DG.Tweening;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

public class
    BreakableTile : Tile, ITurnRewindable {
    [SerializeField]
    [Title("Breakable Tile")]
    SpriteRenderer brokenSpriteRenderer = default;
    [SerializeField]
    SpriteMask brokenSpriteMask = default;
    [SerializeField]
     Sprite[] breakStepsSprites = default;
    [SerializeField]
    GameObject glowGO = default;

    [Header("Audio")]
    [SerializeField]
    AudioSource audio = default;
    [SerializeField]
    AudioClip[] breakClip = default;
    [SerializeField]
    AudioClip[] fullBreakClip = default;

    [SerializeField]
    [Range(0, maxBreakSteps)]
    [OnValueChanged(nameof(UpdateSimpleBreakSprites))]
    int m_breakSteps = 0;
    public int breakSteps {
        get => m_breakSteps;
        // Clamps to 0..maxBreakSteps. SetBreakStep and the internal increments write m_breakSteps
        // directly and skip this clamp.
        set => m_breakSteps = Mathf.Clamp(value, 0, maxBreakSteps);
    }
    public const int maxBreakSteps = 2;
    
    public bool isFullyBreaked => breakSteps >= maxBreakSteps;

    [CanBeNull]
    public IEntity entityOverMe { get; private set; }

    int prevBreakStep;

    [Inject]
    EntityMoveSignal entityMoveSignal;

    Animator anim;

    protected override void Awake() {
        anim = GetComponent<Animator>();
        base.Awake();
        // Starts in step with the serialized value, so a tile placed already cracked does not
        // replay a break in its first Update.
        prevBreakStep = breakSteps;
    }

    protected void Start() {
        entityMoveSignal += OnEntityMove;
        glowGO.SetActive(m_breakSteps < maxBreakSteps);
    }

    const float ENTITY_MINIMUM_DISTANCE = 0.5f;


    readonly Stack<Hashtable> previousTurnDatas = new Stack<Hashtable>();

    protected override void Update() {
        base.Update();
        // Only an increase that OnEntityMove did not make, as from SetBreakStep, animates and plays
        // the break sound here. A lower value, as after an undo, changes nothing here.
        if (m_breakSteps > prevBreakStep) {
            UpdateSimpleBreakSprites();
            PlayBreakSound();
            prevBreakStep = m_breakSteps;
        }
    }

    private void PlayBreakSound() {
        var sounds = isFullyBreaked ? fullBreakClip : breakClip;
        // Random.Range with ints excludes the upper bound, so any clip can be picked. Both clip
        // arrays must be non-empty.
        AudioClip chosedClip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        audio.PlayOneShot(chosedClip);
    }

    void OnEntityMove(IEntity entity) {
        if (entity.isDead) return;

        //When an entity moves over the breakable tile
        if (entity != entityOverMe && Vector3.Distance(entity.position, transform.position) < ENTITY_MINIMUM_DISTANCE) {
            entityOverMe = entity;
            if (breakSteps < maxBreakSteps) {
                m_breakSteps++;
                // The step's sound plays here, and Update, seeing no rise, does not animate it again.
                PlayBreakSound();
                prevBreakStep = m_breakSteps;
                if (isFullyBreaked) {
                    // The final crack is animated one second late. m_breakSteps is already at max,
                    // so the entity falls below at once. AddTo ends the timer with this component.
                    Observable.Timer(TimeSpan.FromSeconds(1f)).Subscribe(_ => {
                        AnimateBreakLevel();
                    }).AddTo(this);                    
                } else {
                    AnimateBreakLevel();
                }
            }
            // This also drops an entity that steps onto a tile that is already fully broken.
            if (breakSteps >= maxBreakSteps) {
                entity.DieByFallOnHole();
            }
        }

        //When the entity move away from the breakable tile
        if (entityOverMe != null &&
            Vector3.Distance(entity.position, transform.position) > ENTITY_MINIMUM_DISTANCE) {
            entityOverMe = null;
        }
    }

    private void AnimateBreakLevel() {
        anim.SetTrigger(Animator.StringToHash("onBreak"));
        // The Animator level is one above the step. After the first crack, step 1 sends breakLevel
        // 2.
        anim.SetInteger(Animator.StringToHash("breakLevel"), m_breakSteps + 1);
        glowGO.SetActive(m_breakSteps < maxBreakSteps);
        // Indexed by step without a bounds check, so breakStepsSprites needs maxBreakSteps + 1
        // entries.
        brokenSpriteMask.sprite = breakStepsSprites[m_breakSteps];
    }

    void UpdateSimpleBreakSprites() {
        if (m_breakSteps < breakStepsSprites.Length) {
            Debug.Log("BreakableTile.m_breakSteps:" + m_breakSteps);
            // In play mode, a rise animates. Editor edits and undo lowering the step set both
            // sprites directly.
            if (m_breakSteps > prevBreakStep && Application.isPlaying) {
                AnimateBreakLevel();
            } else {
                glowGO.SetActive(m_breakSteps < maxBreakSteps);
                brokenSpriteMask.sprite = breakStepsSprites[m_breakSteps];
                brokenSpriteRenderer.sprite = breakStepsSprites[m_breakSteps];
            }
        }
    }

    /// <summary>
    /// Takes any value unclamped and does not refresh sprites. Update shows it only if it is higher
    /// than the last seen step.
    /// </summary>
    public void SetBreakStep(int step) {
        m_breakSteps = step;
    }

    public override void Show() {
        // A fully broken tile never raises showCount, so it never shows a highlight.
        if (breakSteps < maxBreakSteps) {
            base.Show();
        }
    }


    public void UndoLastTurn() {
        //Remove the entity on the breakable tile, because while rewinding we may get a new source of truth over the enemy position.
        entityOverMe = null;

        // Each undo needs an earlier SaveTurnData. The first snapshot stays, as an entity's does.
        Hashtable savedTurnData = previousTurnDatas.Count == 1 ? previousTurnDatas.Peek() : previousTurnDatas.Pop();
        m_breakSteps = prevBreakStep = (int) savedTurnData["prevBreakStep"];
        UpdateSimpleBreakSprites();

        SaveTurnUtility.RestoreAnimationState(savedTurnData, anim);
    }

    public void SaveTurnData() {
        //save the break steps count
        Hashtable turnData = new Hashtable();
        // The key must match the one read in UndoLastTurn.
        turnData["prevBreakStep"] = breakSteps;
        
        //Fetch the Animator current's state
        
        SaveTurnUtility.SaveAnimationData(turnData, anim);

        previousTurnDatas.Push(turnData);
    }    
}
