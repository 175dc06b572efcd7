using Interactables;
using Renbevan.LocalizationTool;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The level objects the player meets on the tiles. Each one is found by the raycast a tile sends
/// up its column (Tile.GetObject), so its collider sits on the root, beside the component, on the
/// interactable layer; the shapes follow what the components' own Reset would set.
/// </summary>
public static class InteractableAssets
{
    [ResourceAsset("Prefabs/BoxDraggable")]
    static Object Box()
    {
        var box = Root<BoxDraggable>("BoxDraggable");
        box.interactionIcon = Child(box, "Interaction Icon");
        return box.gameObject;
    }

    [ResourceAsset("Prefabs/Brick")]
    static Object Brick()
    {
        var brick = Root<Brick>("Brick");
        brick.interactionIcon = Child(brick, "Interaction Icon");
        brick.brickTransform = Child(brick, "Brick").transform;
        return brick.gameObject;
    }

    /// <summary>
    /// A money pickup; the other rewards are the same object with rewardType (and clueFile, life or
    /// bullets) set where it is placed. Every kind keeps the coin particles, since a repeated life
    /// or bullet pickup pays money. The id stands for the one each placed pickup generates.
    /// </summary>
    [ResourceAsset("Prefabs/Collectable")]
    static Object Collectable()
    {
        var collectable = Root<Collectable>("Collectable");
        collectable.id = "collectable";
        collectable.moneyCollectionParticle = Child(collectable, "Coins").AddComponent<ParticleSystem>();
        collectable.brilhoGameObject = Child(collectable, "Brilho");
        collectable.interactionIcon = Child(collectable, "Interaction Icon");
        return collectable.gameObject;
    }

    [ResourceAsset("Prefabs/Door")]
    static Object Door()
    {
        var door = Root<Door>("Door").Set("targetAngle", 90f);
        door.interactionIcon = Child(door, "Interaction Icon");
        door.doorTransform = Child(door, "Door").transform;
        door.brilho = Child(door, "Brilho");
        return door.gameObject;
    }

    /// <summary>
    /// An iron-bar door that swings 90 degrees; its end point and opening animation are there for
    /// the move and animation modes.
    /// </summary>
    [ResourceAsset("Prefabs/DoorWithPadlock")]
    static Object DoorWithPadlock()
    {
        var door = Root<DoorWithPadlock>("DoorWithPadlock");
        door.brilhoGameObject = Child(door, "Brilho");
        door.doorType = Interactables.DoorWithPadlock.DoorType.IronBar;
        door.openMode = Interactables.DoorWithPadlock.OpenMode.OnlyRotate;
        door.openAngle = 90;
        door.doorTransform = Child(door, "Door").transform;
        door.openEndPoint = Child(door, "Open End Point").transform;
        door.openEndPoint.localPosition = Vector3.right;
        door.openAnimation = Clip(door.doorTransform.gameObject, "open", 1f);
        return door.gameObject;
    }

    [ResourceAsset("Prefabs/KeyCollectable")]
    static Object KeyCollectable()
    {
        var key = Root<KeyCollectable>("KeyCollectable");
        key.GetComponent<BoxCollider>().center = Vector3.up * 0.5f;
        key.brilhoGameObject = Child(key, "Brilho");
        return key.gameObject;
    }

    /// <summary>
    /// The key that ItemShowOffMenu flies to the HUD key button (GlobalContext's "keyPrefab").
    /// </summary>
    [ResourceAsset("Prefabs/Key")]
    static Object Key()
    {
        return new GameObject("Key");
    }

    /// <summary>
    /// The exit: a trigger the player's collider enters, and the point one tile ahead it walks to.
    /// </summary>
    [ResourceAsset("Prefabs/EndStageTrigger")]
    static Object EndStageTrigger()
    {
        var trigger = new GameObject("EndStageTrigger").AddComponent<EndStageTrigger>();
        var collider = trigger.GetComponent<BoxCollider>();
        collider.isTrigger = true;
        collider.size = Vector3.one * 0.8f;
        var exit = Child(trigger, "Player final point").transform;
        exit.localPosition = Vector3.forward;
        return trigger.Set("exitPos", exit).gameObject;
    }

    [ResourceAsset("Prefabs/CollectPistolTrigger")]
    static Object CollectPistolTrigger()
    {
        var dialog = ScriptableObject.CreateInstance<DialogData>();
        dialog.name = "Pistol Dialog";
        dialog.dialogs = new[] { new LocalizedString { key = "Dialogs/pistol found" } };
        var pistol = Root<CollectPistolTrigger>("CollectPistolTrigger");
        return pistol.Set("dialog", dialog)
            .Set("pistolGraphics", Child(pistol, "Pistol"))
            .Set("interactionIcon", Child(pistol, "Interaction Icon"))
            .Set("dummyPistolPrefab", new GameObject("Pistol"))
            .gameObject;
    }

    /// <summary>
    /// The lever panel: pulling it plays the lever, shows its cutscene camera, stops the sparks,
    /// switches off the kill zone and runs the gate animation beside it. The scene's main camera
    /// (mainCamera) is set where the panel is placed.
    /// </summary>
    [ResourceAsset("Prefabs/PainelIndustria")]
    static Object PainelIndustria()
    {
        var panel = Root<PainelIndustria>("PainelIndustria");
        var gate = Child(panel, "Gate").AddComponent<ControlPanelLegacyAnimation>();
        gate.Set("anim", Clip(gate.gameObject, "open gate", 2f)).Set("disableGameObject", Child(gate, "Gate Blocker"));
        var killZone = Child(panel, "Kill Zone").AddComponent<BoxCollider>();
        killZone.isTrigger = true;
        killZone.size = Vector3.one * 0.8f;
        return panel.Set("interactionIcon", Child(panel, "Interaction Icon"))
            .Set("cutsceneCamera", Child(panel, "Cutscene Camera", false).AddComponent<Camera>())
            .Set("alavancaAnim", Clip(Child(panel, "Alavanca"), "alavanca", 1.5f))
            .Set("otherAnim", gate)
            .Set("particles", new[] { Child(panel, "Sparks").AddComponent<ParticleSystem>() })
            .Set("killCollider", killZone)
            .Set("brilhoGO", Child(panel, "Brilho"))
            .gameObject;
    }

    /// <summary>
    /// The hospital computer: using it shows its camera while the door animation plays, and
    /// switches on the exit object (a level points endStageTrigger at its own exit).
    /// </summary>
    [ResourceAsset("Prefabs/PcHospitalTrigger")]
    static Object PcHospitalTrigger()
    {
        var pc = Root<PcHospitalTrigger>("PcHospitalTrigger");
        var collider = pc.GetComponent<BoxCollider>();
        collider.size = new Vector3(0.8f, 1, 0.8f);
        collider.center = Vector3.up * 0.5f;
        pc.glowGameObject = Child(pc, "Glow");
        pc.triggerData = new PcHospitalTrigger.TriggerData
        {
            camera = Child(pc, "Cutscene Camera", false).AddComponent<Camera>(),
            endStageTrigger = Child(pc, "End Stage Trigger", false),
            legacyAnimation = Clip(Child(pc, "Porta"), "abrir porta", 2f),
        };
        return pc.gameObject;
    }

    /// <summary>
    /// A lever (as the Prison 8 gates use): its event runs at once, the lever animation plays and a
    /// cutscene camera (disabled until then) replaces the main one for two seconds.
    /// </summary>
    [ResourceAsset("Prefabs/GenericInteractableTrigger")]
    static Object GenericInteractableTrigger()
    {
        var trigger = Root<GenericInteractableTrigger>("GenericInteractableTrigger");
        trigger.OnInteract = new UnityEvent();
        trigger.playAnimation = Clip(Child(trigger, "Alavanca"), "alavanca", 1f);
        trigger.toggleCamera = Child(trigger, "Cutscene Camera").AddComponent<Camera>();
        trigger.toggleCamera.enabled = false;
        return trigger.gameObject;
    }

    /// <summary>
    /// A root on the interactable layer with a 0.8 box collider. An Entity's outline list is
    /// empty, as the inspector leaves an unfilled array.
    /// </summary>
    static T Root<T>(string name) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider)) { layer = Layers.interactable };
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        var component = go.AddComponent<T>();
        if (component is Entity)
        {
            component.Set("outlineRenderes", new Renderer[0]);
        }
        return component;
    }

    static GameObject Child(Component parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A legacy Animation whose one clip (blank, of the given length) is its default.</summary>
    static Animation Clip(GameObject target, string clipName, float length)
    {
        var animation = target.AddComponent<Animation>();
        animation.clip = new AnimationClip(clipName, length);
        return animation;
    }
}
