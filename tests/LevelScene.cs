// Test helper: the scenes of a level, which are not written. Register(level) makes <Level>Lighting
// and <Level>Content, holding what GameController, RoundController and the rounds read from a level.
// Each round has a left and a right pusher (co-op: 2 players get one each; 3 share the left one,
// duplicated, and the right one is destroyed; 4 get the left and right ones and a duplicate of each)
// and a ground tagged Terrain; the pushed object of round freezeOnContactRound freezes on contact.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Register hands SceneManager builder lambdas, so no level object is made until a registered scene
/// is built.
/// </summary>
public static class LevelScene
{
    // Where each round's pushed object starts, relative to its target: beyond the target's fade
    // distance (4.5), as a round's pushed object starts away from its target.
    public static readonly Vector3 PushedOffset = new Vector3(0f, 0f, -6f);

    /// <summary>
    /// Rounds are numbered from 1, so the default freezeOnContactRound of 0 matches no round and
    /// nothing freezes on contact.
    /// </summary>
    public static void Register(LevelNames level, int rounds = 10, int freezeOnContactRound = 0)
    {
        // Names join the enum name and a suffix, so LevelNames.Bayon gives BayonLighting and
        // BayonContent.
        SceneManager.RegisterScene(level + "Lighting", () => new GameObject("Directional Light"));
        SceneManager.RegisterScene(level + "Content", () => BuildContent(level, rounds, freezeOnContactRound));
    }

    // The round kind of each level; Stonehenge has none of its own in the scripts, so it keeps the base one.
    static Type RoundType(LevelNames level)
    {
        switch (level)
        {
            case LevelNames.Aqueduct: return typeof(RoundInstanceAqueduct);
            case LevelNames.Bayon: return typeof(RoundInstanceBayon);
            case LevelNames.EasterIsland: return typeof(RoundInstanceEasterIsland);
            case LevelNames.GizaPyramid: return typeof(RoundInstancePyramid);
            case LevelNames.Colosseum: return typeof(RoundInstanceColosseum);
            default: return typeof(RoundInstance);
        }
    }

    static void BuildContent(LevelNames level, int rounds, int freezeOnContactRound)
    {
        GameObject root = new GameObject(level + "Level");
        LevelDefinition def = Add<LevelDefinition>(root);
        // The level's PSPool holds one ImpactPS particle system under the level root.
        Add<PSPool>(root).particleSystems.Add(Obj("ImpactPS", root.transform, Vector3.zero).AddComponent<ParticleSystem>());
        def.boundingCube = Obj("BoundingCube", root.transform, Vector3.zero);
        def.boundingCube.SetActive(false);
        def.centerOfMonumentPosition = Obj("MonumentCenter", root.transform, Vector3.zero).transform;
        def.monumentCameraAngle = 30f;
        def.monumentCameraDistance = 20f;
        def.endGameMaxAngle = 45f;
        def.monumentFogDistance = 40f;
        // Resources.Load returns null when no clip exists at that path, and the result is added to
        // levelTracks either way.
        def.levelTracks.Add(Resources.Load<AudioClip>("Audio/Music/" + level));
        def.godAnimationPrefabs.Add(God(root.transform, "Ra"));

        GameObject group = Obj("Customization", root.transform, new Vector3(0f, 0f, -20f));
        LevelCustomizationGroup custom = Add<LevelCustomizationGroup>(group);
        custom.cameraPosition = Obj("CameraPosition", group.transform, new Vector3(0f, 1.5f, 4f)).transform;
        custom.cameraPosition.localRotation = Quaternion.Euler(0f, 180f, 0f);
        custom.characters.Add(Humanoid<CustomizationHumanoidPusher>(group.transform, "Character", Vector3.zero));
        TeamColor[] colours = { TeamColor.White, TeamColor.Red, TeamColor.Blue, TeamColor.Green };
        for (int i = 0; i < 4; i++)
        {
            // Skin tone cycles through three values by i % 3, so players 1 and 4 share tone 0;
            // team colours run White, Red, Blue and Green.
            custom.defaultSettings.Add(new DefaultPlayerCustomizationSetting { skinTone = (SkinTone)(i % 3), teamColor = colours[i], hatID = HatID.NullHat });
            // Player 1 uses the group's own place, so only players 2 to 4 get extra positions, at
            // x 6, 12 and 18.
            if (i > 0)
                def.customizationGroupAdditionalPositions.Add(Obj("CoopPosition" + i, root.transform, new Vector3(6f * i, 0f, -20f)).transform);
        }
        def.customizationGroup = custom;

        Type roundType = RoundType(level);
        for (int i = 1; i <= rounds; i++)
            def.rounds.Add(Round(root.transform, roundType, level, i, i == freezeOnContactRound));

        // The game camera is made at the scene root, not under the level root, with its Camera and
        // fog fields wired in.
        GameObject cameraGO = new GameObject("GameCamera");
        GameCamera gameCamera = cameraGO.AddComponent<GameCamera>();
        gameCamera.camera = cameraGO.AddComponent<Camera>();
        gameCamera.fogScript = cameraGO.AddComponent<Kino.Fog>();
    }

    static RoundInstance Round(Transform parent, Type type, LevelNames level, int number, bool freezeOnContact)
    {
        // Round n sits at z = 30n, so round 3 is at 90; its Target lies at the round origin.
        GameObject go = Obj("Round" + number, parent, new Vector3(0f, 0f, 30f * number));
        Transform target = Obj("Target", go.transform, Vector3.zero).transform;
        GameObject pushedGO = Obj("Pushed", go.transform, PushedOffset);
        pushedGO.tag = "Pushed";
        // This choice must agree with RoundType, because the Bayon and Colosseum blocks below cast
        // the pushed object to the matching subclass.
        Pushed pushed = (Pushed)Add(pushedGO, level == LevelNames.Bayon ? typeof(BayonPushed) : level == LevelNames.Colosseum ? typeof(ColosseumPushed) : typeof(Pushed));
        pushed.myRigidBody = pushedGO.AddComponent<Rigidbody>();
        pushed.collisionSounds = new[] { SoundEnum.StoneHit0, SoundEnum.StoneHit1 };
        pushed.freezeOnContact = freezeOnContact;
        // Ground lies one unit below the round and is tagged Terrain.
        Obj("Ground", go.transform, new Vector3(0f, -1f, 0f)).tag = "Terrain";

        RoundInstance round = (RoundInstance)Add(go, type);
        round.activePushedObject = pushed;
        round.targetPosition = target;
        round.targetGraphicObject = Obj("TargetGraphic", target, Vector3.zero);
        round.cameraInitialPosition = Obj("CameraStart", go.transform, new Vector3(0f, 10f, -15f)).transform;
        foreach (bool left in new[] { true, false })
        {
            // The pushers stand at x -1 and +1 and z -8, two units behind the pushed object.
            HumanoidPusher pusher = Humanoid<HumanoidPusher>(go.transform, left ? "PusherLeft" : "PusherRight", new Vector3(left ? -1f : 1f, 0f, -8f));
            pusher.isLeft = left;
            pusher.twoPlayerInstructions.Add(left ? CoopBehaviour.AssignLeftPlayer1 : CoopBehaviour.AssignLeftPlayer2);
            pusher.threePlayerInstructions.AddRange(left ? new[] { CoopBehaviour.AssignLeftPlayer1, CoopBehaviour.DuplicateLeftPlayer2, CoopBehaviour.DuplicateLeftPlayer3 } : new[] { CoopBehaviour.Destroy });
            pusher.fourPlayerInstructions.AddRange(left ? new[] { CoopBehaviour.AssignLeftPlayer1, CoopBehaviour.DuplicateLeftPlayer3 } : new[] { CoopBehaviour.AssignLeftPlayer2, CoopBehaviour.DuplicateLeftPlayer4 });
            round.inputComponents.Add(pusher);
            round.activePusherObjects.Add(pusher);
            round.otherTrackedObjects.Add(pusher.transform);
            // Humanoid has already set myRigidBody, so the freeze list gets a real body for each
            // pusher.
            round.freezeTheseToo.Add(pusher.myRigidBody);
        }
        if (round is RoundInstanceBayon)
        {
            ((RoundInstanceBayon)round).targetPushedComparer = target;
            ((BayonPushed)pushed).pushedTargetComparer = pushedGO.transform;
        }
        if (round is RoundInstanceColosseum)
        {
            ((RoundInstanceColosseum)round).targetPushedComparer = target;
            ((ColosseumPushed)pushed).pushedTargetComparer = pushedGO.transform;
        }
        return round;
    }

    // A LittleLady character: the body, and the model with its animator script, mesh, head and hat.
    static T Humanoid<T>(Transform parent, string name, Vector3 position) where T : HumanoidPusher
    {
        // Layout: Model at the body's origin, Head 1.6 up holding Hat, shoulders 1.3 up and 0.2 to
        // each side, and hand IK points at the model origin.
        GameObject go = Obj(name, parent, position);
        GameObject model = Obj("Model", go.transform, Vector3.zero);
        PusherCharacterAnimationControllerScript anim = Add<PusherCharacterAnimationControllerScript>(model);
        anim.animator = model.AddComponent<Animator>();
        anim.characterMesh = Obj("Mesh", model.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        anim.hat = Obj("Hat", Obj("Head", model.transform, new Vector3(0f, 1.6f, 0f)).transform, Vector3.zero);
        anim.leftShoulder = Obj("LeftShoulder", model.transform, new Vector3(-0.2f, 1.3f, 0f)).transform;
        anim.rightShoulder = Obj("RightShoulder", model.transform, new Vector3(0.2f, 1.3f, 0f)).transform;
        anim.leftHandTouchPosition = Obj("LeftHandIK", model.transform, Vector3.zero).transform;
        anim.rightHandTouchPosition = Obj("RightHandIK", model.transform, Vector3.zero).transform;
        anim.characterSounds.Add(SoundEnum.Bounce1);
        T pusher = Add<T>(go);
        pusher.myRigidBody = go.AddComponent<Rigidbody>();
        pusher.animator = anim;
        pusher.myHumanoid = Humanoids.LittleLady;
        // ToArray copies the sound list, so later changes to characterSounds don't reach
        // collisionSounds.
        pusher.collisionSounds = anim.characterSounds.ToArray();
        return pusher;
    }

    // A score judge to be copied into the in-game UI; kept inactive in the scene like a prefab.
    static GameObject God(Transform parent, string name)
    {
        GameObject go = Obj("god" + name, parent, Vector3.zero);
        go.SetActive(false);
        GodAnimationPrefab god = go.AddComponent<GodAnimationPrefab>();
        god.godName = name;
        god.animator = go.AddComponent<Animator>();
        god.scoreText = Obj("Score", go.transform, Vector3.zero).AddComponent<Text>();
        god.nameText = Obj("Name", go.transform, Vector3.zero).AddComponent<Text>();
        god.nameText.text = name;
        return go;
    }

    static GameObject Obj(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false and localPosition follows, so the position is relative to
        // the parent, or is a world position when parent is null.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        return (T)Add(go, typeof(T));
    }

    // As a scene deserializes a script: its serialized list and array fields are empty, never null.
    static Component Add(GameObject go, Type type)
    {
        // On an active object Unity runs Awake inside AddComponent, before the loop below fills
        // any fields.
        Component c = go.AddComponent(type);
        // Only public instance fields are filled; private fields and properties stay as the script
        // left them.
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Fields the script already initialised are left as they are.
            if (f.GetValue(c) != null)
                continue;
            // Arrays become zero-length arrays of their element type, such as SoundEnum[0], and
            // List<> fields become new empty lists; fields of any other type that are null stay
            // null.
            if (t.IsArray)
                f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(c, Activator.CreateInstance(t));
        }
        return c;
    }
}
