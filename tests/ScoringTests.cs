/*
 * Checks how rounds score and behave. StartRoundOne enters a one-round level as a single player
 * through the ready-up menu. Other tests load a level's content scene directly, or build a bare
 * round with Build, which fills the round's fields while its object is inactive and only then
 * activates it. The tests move the pushed object, run frames through PlayerLoop, and assert on
 * ScoreRound results, on-screen text, positions and velocities, and on which audio clips are
 * playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class ScoringTests
{
    // Enters a one-round copy of the level as a single player and readies up: the round starts.
    internal static RoundInstance StartRoundOne(LevelNames level)
    {
        LevelScene.Register(level, 1);
        GameController.instance.EnterLevel(level);
        InGameReadyUp readyUp = null;
        Game.RunUntil(() => (readyUp = MenuSystem.instance.GetInGameUIBase()?.activeReadyMenus?.Values.FirstOrDefault()) != null
            && readyUp.playerNameText.text != "", "ready-up");
        Game.Press(KeyCode.Return, 1, 0);
        // Single requires the entered level to hold exactly one LevelDefinition, and round 0 is
        // the only round registered.
        return Object.FindObjectsOfType<LevelDefinition>().Single().GetRoundInstance(0);
    }

    [Fact]
    public void PushingTheTempleOntoItsMarkScoresTen()
    {
        using var game = new Game();
        RoundInstance round = StartRoundOne(LevelNames.Bayon);
        Game.RunUntil(() => round.activePusherObjects[0].enabled, "round running");
        Rigidbody pushed = round.activePushedObject.myRigidBody;
        // The pushed object is driven along the negative of LevelScene.PushedOffset for 60 frames
        // and then stopped; after the Space press the scoreboard must show a single god score of
        // "10.0".
        pushed.velocity = -LevelScene.PushedOffset;
        PlayerLoop.RunFrames(60);
        pushed.velocity = Vector3.zero;
        Game.Press(KeyCode.Space, 62);
        InGameUI ui = MenuSystem.instance.GetInGameUI(0);
        Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard");
        Assert.Equal("10.0", ui.scoreGodParent.GetComponentsInChildren<GodAnimationPrefab>(true).Single().scoreText.text);
        Assert.Empty(game.Problems);
    }

    // Each level's round, loaded as its level scene; the pushed object placed off its target by
    // dx along x and turned by the given Euler angles.
    [Theory]
    [InlineData("Aqueduct", 0.05f, 0, 0, 0, 100f)]
    [InlineData("Aqueduct", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("Aqueduct", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("Aqueduct", 12f, 0, 0, 0, 0f)]
    [InlineData("Aqueduct", 0f, 0, 180, 0, 100f)]
    [InlineData("Aqueduct", 0f, 0, 90, 0, 85f)]
    [InlineData("Aqueduct", 0f, 0, 0, 180, 85f)]
    [InlineData("Bayon", 0.05f, 0, 0, 0, 100f)]
    [InlineData("Bayon", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("Bayon", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("Bayon", 12f, 0, 0, 0, 0f)]
    [InlineData("Bayon", 0f, 0, 90, 0, 100f)]
    [InlineData("Bayon", 0f, 0, 45, 180, 92.5f)]
    [InlineData("Colosseum", 0.05f, 0, 0, 0, 100f)]
    [InlineData("Colosseum", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("Colosseum", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("Colosseum", 12f, 0, 0, 0, 0f)]
    [InlineData("Colosseum", 0f, 0, 180, 180, 92.5f)]
    [InlineData("EasterIsland", 0.05f, 0, 0, 0, 100f)]
    [InlineData("EasterIsland", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("EasterIsland", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("EasterIsland", 12f, 0, 0, 0, 0f)]
    [InlineData("EasterIsland", 0f, 0, 180, 180, 92.5f)]
    [InlineData("GizaPyramid", 0.05f, 0, 0, 0, 100f)]
    [InlineData("GizaPyramid", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("GizaPyramid", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("GizaPyramid", 12f, 0, 0, 0, 0f)]
    [InlineData("GizaPyramid", 0f, 0, 180, 180, 92.5f)]
    [InlineData("PyramidTop", 0.05f, 0, 0, 0, 100f)]
    [InlineData("PyramidTop", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("PyramidTop", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("PyramidTop", 12f, 0, 0, 0, 0f)]
    [InlineData("PyramidTop", 0f, 0, 90, 180, 96.25f)]
    [InlineData("PyramidCentre", 0.05f, 0, 0, 0, 100f)]
    [InlineData("PyramidCentre", 4.1f, 0, 0, 0, 59.479f)]
    [InlineData("PyramidCentre", 8.1f, 0, 0, 0, 15.313f)]
    [InlineData("PyramidCentre", 12f, 0, 0, 0, 0f)]
    [InlineData("PyramidCentre", 0f, 0, 90, 180, 100f)]
    [InlineData("PyramidCentre", 0f, 0, 45, 90, 92.5f)]
    public void EachLevelScoresDistanceAndTurnAgainstItsTarget(string kind, float dx, float pitch, float yaw, float roll, float score)
    {
        using var game = new Game();
        // Every level shares one distance curve: 0.05 off scores 100, 4.1 scores 59.479, 8.1
        // scores 15.313 and 12 scores 0. Turns cost differently per level: Aqueduct keeps 100
        // after a 180 turn about y but drops to 85 at 90 about y, while Bayon keeps 100 at 90
        // about y. The three Pyramid kinds all load GizaPyramid and differ only in the isTop and
        // isCenter flags.
        LevelNames level = kind.StartsWith("Pyramid") ? LevelNames.GizaPyramid : (LevelNames)Enum.Parse(typeof(LevelNames), kind);
        LevelScene.Register(level, 1);
        // The content scene is given one frame to load, after which exactly one LevelDefinition
        // must exist.
        SceneManager.LoadSceneAsync(level + "Content", LoadSceneMode.Additive);
        PlayerLoop.RunFrame();
        RoundInstance round = Object.FindObjectsOfType<LevelDefinition>().Single().GetRoundInstance(0);
        if (round is RoundInstancePyramid pyramid)
            (pyramid.isTop, pyramid.isCenter) = (kind == "PyramidTop", kind == "PyramidCentre");
        // The offset is measured along x from the target's world position, while the rotation is
        // absolute rather than relative to the target.
        round.activePushedObject.transform.position = round.targetPosition.position + new Vector3(dx, 0f, 0f);
        round.activePushedObject.transform.rotation = Quaternion.Euler(pitch, yaw, roll);
        Assert.Equal(score, round.ScoreRound(), 0.01f);
    }

    static Transform Child(Component parent, string name, Vector3 position)
    {
        Transform t = new GameObject(name).transform;
        // Parenting without keeping the world position, then setting the world position, puts the
        // child at the given world point whatever the parent's transform.
        t.SetParent(parent.transform, false);
        t.position = position;
        return t;
    }

    // A round of kind T as a scene holds it: fields set before Awake, lists empty, not null.
    static T Build<T>(Action<T> set) where T : RoundInstance
    {
        var root = new GameObject(typeof(T).Name);
        // Adding the component to an inactive object holds off its Awake until the SetActive(true)
        // below, after set has run.
        root.SetActive(false);
        T round = root.AddComponent<T>();
        // Only public List<> fields still null get a fresh empty list; lists that already exist
        // are kept as they are.
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.GetValue(round) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(round, Activator.CreateInstance(f.FieldType));
        // These defaults come before set, so a test can override any of them: round 2, the target
        // 30 along z with its graphic on it, and a pushed object at the origin with its own
        // Rigidbody.
        round.roundNumber = 2;
        round.targetPosition = Child(round, "Target", new Vector3(0f, 0f, 30f));
        round.targetGraphicObject = Child(round.targetPosition, "TargetGraphic", round.targetPosition.position).gameObject;
        round.activePushedObject = Child(round, "Pushed", Vector3.zero).gameObject.AddComponent<Pushed>();
        round.activePushedObject.myRigidBody = round.activePushedObject.gameObject.AddComponent<Rigidbody>();
        set(round);
        root.SetActive(true);
        return round;
    }

    /// <summary>
    /// Matches by prefix, so a clip whose name extends the given one is also counted.
    /// </summary>
    static AudioSource[] Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null && s.clip.name.StartsWith(clip)).ToArray();

    [Fact]
    public void TheSlingshotCountsDownThenLaunchesWhatItWasPulledBackWith()
    {
        using var game = new Game();
        GameCamera cam = CameraAudioTests.NewCamera(new Vector3(0f, 5f, -10f), 0f);
        Transform pullMan = new GameObject("PullMan").transform, middle = new GameObject("SlingShotMiddle").transform;
        middle.position = new Vector3(0f, 0f, 2f);
        var round = Build<RoundInstanceBayonSlingshot>(r =>
        {
            r.slingShotGO = new GameObject("Slingshot");
            (r.thePullMan, r.SlingShotMiddle) = (pullMan, middle);
            r.countdownSign = new GameObject("Sign").AddComponent<TextMesh>();
            r.pullManRenderer = r.slingShotGO.AddComponent<LineRenderer>();
            r.pullManHelper = r.slingShotGO.AddComponent<LineRenderHelper>();
        });
        round.Initialize(ControllerID.Any, cam, null);
        round.StartRound(cam);
        PlayerLoop.RunFrames(3);
        // Time is counted from the moment the pull-man is drawn back to z = -2, behind the middle
        // at z = 2. One frame later the pushed object must have followed it, and the sign must
        // show 10.
        float start = Time.time;
        pullMan.position = new Vector3(0f, 0f, -2f);
        PlayerLoop.RunFrame();
        Rigidbody pushed = round.activePushedObject.myRigidBody;
        Game.Near(new Vector3(0f, 0f, -2f), pushed.transform.position, 0.001f);
        Assert.Equal("10", round.countdownSign.text);
        // The sign goes from 10 to 9 in about 3 seconds and reaches 0 at 12.5 to 12.7 seconds. The
        // launch then gives a velocity of 16 along z and moves the slingshot to the middle. The
        // pull-man renderer must be destroyed, which Unity's == null reports for destroyed
        // objects.
        Game.RunUntil(() => round.countdownSign.text == "9", "9");
        Assert.InRange(Time.time - start, 3f, 3.2f);
        Game.RunUntil(() => round.countdownSign.text == "0", "launch", 600);
        Assert.InRange(Time.time - start, 12.5f, 12.7f);
        Game.RunUntil(() => pushed.velocity != Vector3.zero, "launched", 20);
        Game.Near(new Vector3(0f, 0f, 16f), pushed.velocity, 0.001f);
        Game.Near(middle.position, round.slingShotGO.transform.position, 0.001f);
        Assert.True(round.pullManRenderer == null);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void TheRaftDriftsAlongItsWaypointsUntilTheRoundIsScored()
    {
        using var game = new Game();
        GameCamera cam = CameraAudioTests.NewCamera(new Vector3(0f, 5f, -10f), 0f);
        var round = Build<RoundInstanceEIRaftAdventure>(r =>
        {
            r.raft = new GameObject("Raft").AddComponent<Rigidbody>();
            r.isWater = true;
            // The waypoints run 6 along x from the origin, then 6 along z.
            r.raftPositions.AddRange(new[] { Child(r, "P0", Vector3.zero), Child(r, "P1", new Vector3(6f, 0f, 0f)), Child(r, "P2", new Vector3(6f, 0f, 6f)) });
        });
        round.StartRound(cam);
        // Starting the round plays a single looping WaterLoop2 source at volume 0.2.
        Game.RunUntil(() => Playing("WaterLoop2").Length == 1, "water loop", 100);
        AudioSource loop = Playing("WaterLoop2")[0];
        Assert.True(loop.loop);
        Assert.Equal(0.2f, loop.volume);
        // The raft must land exactly on the first waypoint within 130 frames. Thirty frames later
        // one BigSploosh is playing, and the raft is already 0.5 to 2 along z towards the second
        // waypoint.
        Game.RunUntil(() => round.raft.transform.position == new Vector3(6f, 0f, 0f), "first waypoint", 130);
        PlayerLoop.RunFrames(30);
        Assert.Single(Playing("BigSploosh"));
        Assert.InRange(round.raft.transform.position.z, 0.5f, 2f);
        // Scoring freezes the raft where it stands and stops the water loop, so 120 more frames
        // must not move it.
        round.ScoreRound();
        Vector3 stopped = round.raft.transform.position;
        PlayerLoop.RunFrames(120);
        Game.Near(stopped, round.raft.transform.position, 0.001f);
        Assert.Empty(Playing("WaterLoop2"));
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void QuicksandSinksThePlatformsInTurnUpToTheFirstInactiveOne()
    {
        using var game = new Game();
        GameCamera cam = CameraAudioTests.NewCamera(new Vector3(0f, 5f, -10f), 0f);
        var platforms = new Rigidbody[4];
        var round = Build<RoundInstancePyramidQuicksand>(r =>
        {
            r.garbageCan = new GameObject("Garbage");
            r.sinkSpread = 2f;
            for (int i = 0; i < 4; i++)
            {
                platforms[i] = new GameObject("Platform" + i).AddComponent<Rigidbody>();
                // The platforms stand 10 apart along x. The third is inactive, so the sinking
                // should stop before it.
                platforms[i].transform.position = new Vector3(10f * i, 0f, 0f);
                Child(platforms[i], "Dust", platforms[i].transform.position).gameObject.AddComponent<ParticleSystem>();
                Child(platforms[i], "Shake", platforms[i].transform.position).gameObject.AddComponent<Wiggler>();
            }
            platforms[2].gameObject.SetActive(false);
            r.sinkingPlatforms.AddRange(platforms);
        });
        round.StartRound(cam);
        // The first platform sinks to -7.5 while the second stays level, and one particle system
        // ends up under garbageCan. The second platform then sinks to -7.5 too, but after 300 more
        // frames the inactive third and the fourth beyond it are still at 0.
        Game.RunUntil(() => platforms[0].transform.position.y < 0f, "first platform sinks", 100);
        PlayerLoop.RunFrames(60);
        Assert.Equal((-7.5f, 0f), (platforms[0].transform.position.y, platforms[1].transform.position.y));
        Assert.Single(round.garbageCan.GetComponentsInChildren<ParticleSystem>());
        PlayerLoop.RunFrames(120);
        Assert.Equal(-7.5f, platforms[1].transform.position.y);
        PlayerLoop.RunFrames(300);
        Assert.Equal((0f, 0f), (platforms[2].transform.position.y, platforms[3].transform.position.y));
        Assert.Empty(game.Problems);
    }
}
