// Test helper for the level mechanics: small scenes built as a level's scene holds
// them, the sounds that play, and a match on LevelScene's level up to its first round.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Mech
{
    static int scenes;

    // build's objects as one scene beside the boot objects: Awake runs once all fields are set.
    public static T Scene<T>(Func<T> build)
    {
        T made = default(T);
        string name = "Mechanics" + ++scenes;
        SceneManager.RegisterScene(name, () => made = build());
        SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        return made;
    }

    public static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3), string tag = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        if (tag != null) go.tag = tag;
        return go;
    }

    // As a scene deserializes a script: list and array fields are empty, never null.
    public static Component Add(GameObject go, Type type)
    {
        Component c = go.AddComponent(type);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        return c;
    }

    public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    public static T Add<T>(string name, Transform parent = null, Vector3 pos = default(Vector3), string tag = null) where T : Component
        => Add<T>(Obj(name, parent, pos, tag));

    // A round camera at (0,5,-10) facing yaw degrees about up.
    public static GameCamera Cam(float yaw = 0f)
    {
        GameCamera cam = Add<GameCamera>("GameCamera", null, new Vector3(0f, 5f, -10f));
        cam.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        cam.camera = cam.gameObject.AddComponent<Camera>();
        cam.fogScript = cam.gameObject.AddComponent<Kino.Fog>();
        return cam;
    }

    // A character (tagged Pusher) with its model: animator script of the given kind, mesh, hat and arms.
    public static T Humanoid<T>(Vector3 pos, Type anim = null, Transform parent = null) where T : Pusher
    {
        GameObject go = Obj(typeof(T).Name, parent, pos, "Pusher");
        GameObject model = Obj("Model", go.transform);
        var a = (PusherCharacterAnimationControllerScript)Add(model, anim ?? typeof(PusherCharacterAnimationControllerScript));
        a.animator = model.AddComponent<Animator>();
        a.characterMesh = Obj("Mesh", model.transform).AddComponent<SkinnedMeshRenderer>();
        a.hat = Obj("Hat", model.transform);
        a.leftShoulder = a.rightShoulder = Obj("Shoulders", model.transform, Vector3.up).transform;
        a.leftHandTouchPosition = a.rightHandTouchPosition = Obj("Hands", model.transform).transform;
        foreach (FieldInfo f in a.GetType().GetFields().Where(f => f.Name.EndsWith("Pos"))) // hover and pogo feet and hands
            f.SetValue(a, Obj(f.Name, model.transform));
        T p = Add<T>(go);
        p.collisionSounds = new[] { SoundEnum.Bounce1 };
        p.isLeft = true;
        if (p is HumanoidPusher h) { h.myRigidBody = go.AddComponent<Rigidbody>(); h.animator = a; }
        if (p is HumanoidPusherCharacterController c) { c.myCharacterController = go.AddComponent<CharacterController>(); c.animator = a; }
        return p;
    }

    public static float Speed(Pusher p) => p.GetComponentInChildren<Animator>().GetFloat("WalkSpeed");

    // The sounds of these kinds playing now.
    public static AudioSource[] Heard(params SoundEnum[] sounds) => Object.FindObjectsOfType<AudioSource>()
        .Where(s => s.clip != null && s.isPlaying && sounds.Any(e => s.clip.name == e.ToString())).ToArray();

    public static AudioSource Loop(SoundEnum sound) => Heard(sound).Single();

    public static void Hit(Component receiver, GameObject other, Vector3 relativeVelocity = default(Vector3))
        => receiver.SendMessage("OnCollisionEnter", new Collision(other, relativeVelocity));

    public static void Hold(KeyCode key, int frames) => Game.Press(key, frames, 0);

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Game.Near(expected, actual, tolerance);

    // Enters LevelScene's Aqueduct (three rounds), presses the ready-up keys and Return; returns in round 1.
    public static RoundInstance Match(params KeyCode[] readyKeys)
    {
        LevelScene.Register(LevelNames.Aqueduct, 3);
        GameController.instance.EnterLevel(LevelNames.Aqueduct);
        Game.RunUntil(() => MenuSystem.instance.GetInGameUIBase()?.activeReadyMenus?.Values.FirstOrDefault()?.playerNameText.text.Length > 0, "ready-up");
        foreach (KeyCode key in readyKeys) Game.Press(key);
        Game.Press(KeyCode.Return);
        RoundRunning();
        return Round(0);
    }

    public static RoundInstance Round(int index) => Object.FindObjectsOfType<LevelDefinition>().Single().GetRoundInstance(index);

    public static HumanoidPusher Pusher(this RoundInstance round) => (HumanoidPusher)round.activePusherObjects[0];

    static void RoundRunning() => Game.RunUntil(() => MenuSystem.instance.GetInGameUI(0) is InGameUI ui && ui.gameObject.activeInHierarchy
        && ui.circleRadial.fillAmount == 0f && ui.timerText.text != "" && ui.timerText.text != "60.0", "round running");

    // Locks the round in (Space held over 1 s), continues from the scoreboard and returns in the next round.
    public static void NextRound()
    {
        Game.Press(KeyCode.Space, 62);
        Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard");
        Game.Press(KeyCode.Return);
        RoundRunning();
    }
}
