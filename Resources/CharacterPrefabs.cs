/*
 * Builds the character, tile and icon prefabs from code. Each ResourceAsset method makes a
 * GameObject, adds its game component and fills the component's fields through chained Set calls;
 * each call names a field and returns the component. Character gives every actor the same
 * layer-tagged box collider. Setup then sets the existing Animator's controller and adds an
 * outlined model that becomes the outline renderer list. Tiles share MakeTile, which adds the
 * collider, the highlight sprite and six animation sheets before a subtype adds its own parts.
 */
using System.Linq;
using AudioSystem;
using Entities.Human;
using Entities.Human.Audio;
using Entities.Human.SkipTurn;
using UnityEngine;

#pragma warning disable 612, 618 // Zombie's base Human and the sound groups are the legacy (obsolete) ones.

/// <summary>
/// The prefabs of the characters, the tiles and the overhead icons, in their plainest working
/// form. Tiles are one unit wide; characters stand on a tile's centre with a collider that the
/// guards' rays (at the tile's height) and the zombies' rays (one unit above) both hit. Art is a
/// blank placeholder: one sprite per sheet, silent clips of a given length, an outline material.
/// </summary>
public static class CharacterPrefabs
{
    /// <summary>
    /// Passing false to SetParent keeps the new object's default local transform, so the child sits
    /// at its parent's origin. Pass active false for parts that start hidden, such as the muzzle
    /// flash.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every character clip lasts one second, and Clips keeps the names in the order given.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1f);

    static AudioClip[] Clips(params string[] names) => names.Select(Clip).ToArray();

    /// <summary>
    /// Makes a legacy group whose sounds are named after their clips, in the order given.
    /// </summary>
    static AudioGroup Group(string name, params string[] clips) =>
        new AudioGroup {name = name, audios = clips.Select(c => new Audio {name = c, clip = Clip(c)}).ToArray()};

    /// <summary>
    /// Cuts one 64-pixel-high texture into frames side by side, each with its pivot at the centre.
    /// With frames = 3 the texture is 192 wide, the sprites start at x 0, 64 and 128, and they are
    /// named "... 0" to "... 2".
    /// </summary>
    static Sprite[] Sheet(string name, int frames = 1)
    {
        var texture = new Texture2D(64 * frames, 64) {name = name};
        return Enumerable.Range(0, frames).Select(i =>
        {
            var sprite = Sprite.Create(texture, new Rect(64 * i, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name + " " + i;
            return sprite;
        }).ToArray();
    }

    /// <summary>
    /// Guards see along their row and the tiles on both sides, as Human_V2.CalculateVisibleTiles.
    /// </summary>
    static Detector.DirectionToDetect[] Sight() => new[]
    {
        new Detector.DirectionToDetect(Direction.Forward, 100),
        new Detector.DirectionToDetect(Direction.Left, 1),
        new Detector.DirectionToDetect(Direction.Right, 1)
    };

    static GameObject Character(string name, int layer)
    {
        var go = new GameObject(name) {layer = layer};
        var box = go.AddComponent<BoxCollider>();
        // From the object's origin the box spans y -0.5 to 1.5, so a ray at the tile's height (0)
        // and a ray one unit above (1) both pass through it.
        box.center = new Vector3(0f, 0.5f, 0f);
        // At 0.8 wide and deep, the box stays inside a one-unit tile.
        box.size = new Vector3(0.8f, 2f, 0.8f);
        return go;
    }

    static T Setup<T>(T entity) where T : Entity
    {
        // Reads the Animator already on the object and looks up its controller under Animators/
        // plus the object's name, for example Animators/Player.
        entity.GetComponent<Animator>().runtimeAnimatorController =
            Resources.Load<RuntimeAnimatorController>("Animators/" + entity.gameObject.name);
        var model = Child(entity.gameObject, "Model").AddComponent<MeshRenderer>();
        // The outline material is named after the character, and this model renderer is the only
        // entry in outlineRenderes.
        model.sharedMaterial = new Material(Shader.Find("Character Outline")) {name = entity.gameObject.name};
        return entity.Set("outlineRenderes", new Renderer[] {model});
    }

    [ResourceAsset("Prefabs/Player")]
    static Object PlayerPrefab()
    {
        var go = Character("Player", Layers.player);
        // A kinematic body gives the exit and the interiors their trigger messages.
        go.AddComponent<Rigidbody>().isKinematic = true;
        Setup(go.AddComponent<Player>());
        return go;
    }

    [ResourceAsset("Prefabs/Zombie")]
    static Object ZombiePrefab()
    {
        var go = Character("Zombie", Layers.zombie);
        // The walk sound is a ScriptableAudioGroup asset that holds a two-step group, while the
        // attack and die sounds are plain clips.
        var walkSound = ScriptableObject.CreateInstance<ScriptableAudioGroup>();
        walkSound.audioGroup = Group("zombie walk", "zombie step 1", "zombie step 2");
        // Both icons are active children of the zombie, and sfc is an AudioSource on the zombie
        // itself.
        var zombie = Setup(go.AddComponent<Zombie>())
            .Set("interactionIcon", Child(go, "Interaction Icon")).Set("stunIcon", Child(go, "Stun Icon"))
            .Set("sfc", go.AddComponent<AudioSource>()).Set("walkSound", walkSound)
            .Set("attackClip", Clip("zombie attack")).Set("dieClip", Clip("zombie die"));
        // brainLoop starts as an empty array rather than null.
        zombie.brainLoop = new ZombieLoop[0];
        return go;
    }

    [ResourceAsset("Prefabs/HumanMelee")]
    static Object HumanMeleePrefab()
    {
        var go = Character("HumanMelee", Layers.human);
        // The brain is set on the component that Setup returns. The Detector is fetched only after
        // HumanMelee has been added, and it gets the Sight directions: forward 100, left 1 and
        // right 1.
        Setup(go.AddComponent<HumanMelee>()).brainLoop = new HumanBrain();
        go.GetComponent<Detector>().directionsToDetect = Sight();
        // Three separate AudioSources let the main, idle and walk sounds play at the same time.
        // The walk groups differ by floor: metal, grass or default.
        go.AddComponent<HumanMeleeAudio>()
            .Set("attackClip", Clip("melee attack")).Set("dieSuffocatedClip", Clip("melee die suffocated"))
            .Set("dieByZombieClip", Clip("melee die by zombie")).Set("dieByHoleClip", Group("melee die by hole", "melee fall"))
            .Set("dieByShotClip", Clip("melee die by shot")).Set("playerDetectedClips", Clips("melee detected 1", "melee detected 2"))
            .Set("metalWalkSound", Group("melee walk metal", "melee step metal"))
            .Set("grassWalkSound", Group("melee walk grass", "melee step grass"))
            .Set("defaultWalkSound", Group("melee walk", "melee step"))
            .Set("idleClips", Clips("melee idle 1", "melee idle 2"))
            .Set("mainAudioSource", go.AddComponent<AudioSource>()).Set("idleAudioSource", go.AddComponent<AudioSource>())
            .Set("walkAudioSource", go.AddComponent<AudioSource>());
        return go;
    }

    [ResourceAsset("Prefabs/HumanRanged")]
    static Object HumanRangedPrefab()
    {
        var go = Character("HumanRanged", Layers.human);
        // The worn helmet is a child of the guard, but the dropped helmet is a separate root
        // GameObject kept in helmetPrefab. The muzzle flash starts inactive.
        Setup(go.AddComponent<HumanRanged>())
            .Set("selfHelmetGameObject", Child(go, "Helmet")).Set("helmetPrefab", new GameObject("Dropped Helmet"))
            .Set("shotSpashGameObject", Child(go, "Muzzle Flash", false))
            .brainLoop = new HumanBrain();
        // The skip-turn component is added after the brain is set, and then the Detector gets the
        // same sight as the melee guard.
        go.AddComponent<HumanRangedSkipTurn>();
        go.GetComponent<Detector>().directionsToDetect = Sight();
        // A ranged guard has no walk sounds, only a main and an idle source.
        go.AddComponent<HumanRangedAudio>()
            .Set("fireWeaponClip", Clip("ranged shot")).Set("meleeAttackClip", Clip("ranged melee attack"))
            .Set("dieSuffocatedClip", Clip("ranged die suffocated")).Set("dieShotClip", Clip("ranged die shot"))
            .Set("resmungosClips", Clips("ranged idle 1", "ranged idle 2"))
            .Set("mainAudioSource", go.AddComponent<AudioSource>()).Set("idleAudioSource", go.AddComponent<AudioSource>());
        return go;
    }

    /// <summary>
    /// The icons are siblings; GameIcons shows the root bubble while any of them is on.
    /// </summary>
    [ResourceAsset("Prefabs/GameIcons")]
    static Object GameIconsPrefab()
    {
        // The Animation has a single half-second clip.
        var go = new GameObject("GameIcons");
        var anim = go.AddComponent<Animation>();
        anim.clip = new AnimationClip("Icon Pop", 0.5f);
        var icons = go.AddComponent<GameIcons>().Set("anim", anim);
        // Each pair gives a field name and a child name; all seven children, the bubble included,
        // start active.
        foreach (var (field, name) in new[] {("rootGO", "Bubble"), ("interactionGO", "Interaction"), ("stunGO", "Stun"),
                     ("atentionGO", "Alert"), ("questionGO", "Question Mark"), ("killGO", "Kill"), ("padlockGO", "Padlock")})
            icons.Set(field, Child(go, name));
        return go;
    }

    static T MakeTile<T>(GameObject go) where T : Tile
    {
        // The collider is 0.2 high around the origin, so its top is at 0.1. The highlight at 0.11
        // sits just above it, turned 90° about x so that it lies flat.
        go.layer = Layers.tile;
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
        var highlight = Child(go, "Highlight").AddComponent<SpriteRenderer>();
        highlight.transform.localPosition = Vector3.up * 0.11f;
        highlight.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        // Every sheet has one frame, since Sheet defaults to one.
        return go.AddComponent<T>().Set("spriteRenderer", highlight).Set("defaultAnimation", Sheet("tile default"))
            .Set("selectedAnimation", Sheet("tile selected")).Set("comboAnimation", Sheet("tile combo"))
            .Set("targetAnimation", Sheet("tile target")).Set("visibleByEnemyHuman", Sheet("tile eye"))
            .Set("arrowAnimation", Sheet("tile arrow"));
    }

    [ResourceAsset("Prefabs/Tile")]
    static Object TilePrefab()
    {
        var go = new GameObject("Tile");
        MakeTile<Tile>(go);
        return go;
    }

    [ResourceAsset("Prefabs/BreakableTile")]
    static Object BreakableTilePrefab()
    {
        var go = new GameObject("BreakableTile");
        // Unlike the characters, this tile gets its Animator here, with the controller loaded from
        // Animators/BreakableTile.
        go.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/BreakableTile");
        // The three break-step frames are named "tile break steps 0" to "tile break steps 2".
        // breakClip holds two crack variations and fullBreakClip holds one clip.
        MakeTile<BreakableTile>(go)
            .Set("brokenSpriteRenderer", Child(go, "Broken").AddComponent<SpriteRenderer>())
            .Set("brokenSpriteMask", Child(go, "Broken Mask").AddComponent<SpriteMask>())
            .Set("breakStepsSprites", Sheet("tile break steps", 3)).Set("glowGO", Child(go, "Glow"))
            .Set("audio", go.AddComponent<AudioSource>())
            .Set("breakClip", Clips("tile crack 1", "tile crack 2")).Set("fullBreakClip", Clips("tile break"));
        return go;
    }
}
