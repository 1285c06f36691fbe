/*
 * Exercises the audio and camera code through the Game test harness: each test builds a fresh Game
 * in a using block, drives it by running PlayerLoop frames, and reads results from AudioSources,
 * mixer parameters and camera transforms. Sounds are checked by counting the temporary "Temp
 * Audio" source objects and where they sit relative to the assigned GameCameras, and mixer levels
 * are read in decibels through Game.Mixer. Camera tests either build a bare GameCamera with
 * NewCamera or load a level's camera and first round through RoundCamera, then move tracked
 * objects and compare distances and orbit headings after fixed frame counts. Several tests end by
 * asserting that game.Problems is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CameraAudioTests
{
    static AudioController Audio => AudioController.instance;

    /// <summary>
    /// Only sources on objects whose names start with "Temp Audio" are counted, so a test sees just
    /// the temporary sound objects and not every AudioSource in the scene.
    /// </summary>
    static AudioSource[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.gameObject.name.StartsWith("Temp Audio")).ToArray();

    static void Near(Vector3 expected, Vector3 actual) => Game.Near(expected, actual, 0.001f);

    /// <summary>
    /// The camera and fogScript fields are filled by hand, with components on the same object,
    /// because nothing else in this helper sets them. Yaw turns the camera about y: at 90 its
    /// forward is +x and its right is -z, which the positioned-sound test relies on.
    /// </summary>
    internal static GameCamera NewCamera(Vector3 position, float yaw)
    {
        var cam = new GameObject("GameCamera").AddComponent<GameCamera>();
        cam.camera = cam.gameObject.AddComponent<Camera>();
        cam.fogScript = cam.gameObject.AddComponent<Kino.Fog>();
        cam.transform.position = position;
        cam.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return cam;
    }

    [Fact]
    public void ASoundPlaysItsClipOnATemporaryObjectUntilItEnds()
    {
        using var game = new Game();
        // SoundEnum.None still returns a source, one that is not playing, and leaves no temporary
        // object behind, as the Assert.Empty below shows.
        Assert.False(Audio.PlaySound(SoundEnum.None, Vector3.one).isPlaying);
        Assert.Empty(Playing());
        AudioSource beep = Audio.PlaySound(SoundEnum.Beep1, new Vector3(1, 2, 3));
        AudioSource music = Audio.PlaySound(new[] { SoundEnum.Beep2 }, Vector3.zero, AudioGroupEnum.Music, 0.5f, false);
        Assert.True(beep.isPlaying && beep.spatialBlend == 1f && !beep.loop);
        Assert.Equal("Beep1", beep.clip.name);
        Near(new Vector3(1, 2, 3), beep.transform.position);
        // The Music group sends the array overload through the music player's mixer group, which
        // differs from the beep's. At volume 0.5 and spatialBlend 0 that sound is 2D, whereas
        // Beep1 is fully 3D.
        Assert.Same(Audio.musicPlayer.musicSource.outputAudioMixerGroup, music.outputAudioMixerGroup);
        Assert.NotSame(music.outputAudioMixerGroup, beep.outputAudioMixerGroup);
        Assert.Equal((0.5f, 0f), (music.volume, music.spatialBlend));
        GameObject beepObject = beep.gameObject;
        PlayerLoop.RunFrames(100);
        // This uses UnityEngine.Object's == rather than Assert.Null: in Unity a destroyed object
        // compares equal to null while the reference itself stays set, so this checks the
        // temporary object was destroyed within the 100 frames.
        Assert.True(beepObject == null);
        Assert.Empty(game.Problems);
    }

    [Theory]
    [InlineData(0.35f, -10.718f)]
    [InlineData(0.85f, 5f)]
    public void VolumeFollowsTheCurve(float volume, float db)
    {
        using var game = new Game();
        // All three options get the same value, so every mixer parameter must land on the one
        // expected level within 0.01 dB. For example, 0.35 maps to about -10.72 dB and 0.85 to +5
        // dB.
        OptionsModel.instance.SetMasterVolume(volume);
        OptionsModel.instance.SetSFXVolume(volume);
        OptionsModel.instance.SetMusicVolume(volume);
        foreach (string name in new[] { "MasterVolume", "SoundEffectsVolume", "MusicVolume" })
            Assert.Equal(db, Game.Mixer(name), 0.01f);
    }

    [Theory]
    [InlineData(1, false, 0f)]
    [InlineData(2, false, -1f)]
    [InlineData(3, false, -2f)]
    [InlineData(4, false, -3f)]
    [InlineData(4, true, 0f)]
    public void EffectsGetQuieterPerExtraVersusPlayer(int players, bool coop, float db)
    {
        using var game = new Game();
        for (int i = 0; i < players; i++)
            MultiplayerController.instance.AddPlayer("P" + i, (ControllerID)(i + 1));
        MultiplayerController.instance.SetCooperativeMode(coop);
        // The 7 written first must be replaced, not added to. The expected 0, -1, -2 and -3 for
        // one to four versus players, and 0 for four in co-op, hold only if
        // AdjustVolumeForMultiplayer sets the level outright.
        Audio.masterMixer.SetFloat("SFXMasterVolume", 7f);
        Audio.AdjustVolumeForMultiplayer();
        Assert.Equal(db, Game.Mixer("SFXMasterVolume"));
    }

    [Fact]
    public void DuckingEngagesInATenthAndReleasesInHalfASecond()
    {
        using var game = new Game();
        Audio.ToggleMusicSFXDuck(true);
        // After 3 frames both parameters must lie strictly between their ends, so engaging is a
        // fade rather than a jump. The threshold moves from 0 to -30 and the send from -80 to 0.
        PlayerLoop.RunFrames(3);
        Assert.InRange(Game.Mixer("DuckThreshold"), -29f, -1f);
        Assert.InRange(Game.Mixer("DuckSend"), -79f, -1f);
        PlayerLoop.RunFrames(5);
        // Eight frames in all reach the engaged values exactly.
        Assert.Equal((-30f, 0f), (Game.Mixer("DuckThreshold"), Game.Mixer("DuckSend")));
        Audio.ToggleMusicSFXDuck(false);
        // Release is slower: 15 frames leave both mid-way, and 35 in all reach threshold 0 and
        // send -80.
        PlayerLoop.RunFrames(15);
        Assert.InRange(Game.Mixer("DuckSend"), -79f, -1f);
        Assert.InRange(Game.Mixer("DuckThreshold"), -29f, -1f);
        PlayerLoop.RunFrames(20);
        Assert.Equal((0f, -80f), (Game.Mixer("DuckThreshold"), Game.Mixer("DuckSend")));
        // A second release while already released, followed by an engage, must still end at the
        // engaged values after 40 frames. So the repeated call cannot leave a release fade running
        // that overrides the later engage.
        Audio.ToggleMusicSFXDuck(false);
        PlayerLoop.RunFrames(5);
        Audio.ToggleMusicSFXDuck(true);
        PlayerLoop.RunFrames(40);
        Assert.Equal((-30f, 0f), (Game.Mixer("DuckThreshold"), Game.Mixer("DuckSend")));
    }

    [Fact]
    public void PositionedSoundsAreHeardFromTheNearestCamera()
    {
        using var game = new Game();
        // With no camera assigned, and then with only the far camera 320 units off, the sound at
        // the origin creates no temporary source; the Assert.Empty after both calls checks this.
        Audio.PlayPositionedOneShot(SoundEnum.Beep1, Vector3.zero);
        GameCamera far = NewCamera(new Vector3(320, 0, 0), 0f), near = NewCamera(new Vector3(10, 0, 0), 90f);
        Audio.AssignCameras(new List<GameCamera> { far });
        Audio.PlayPositionedOneShot(SoundEnum.Beep1, Vector3.zero);
        Assert.Empty(Playing());
        Audio.AssignCameras(new List<GameCamera> { far, near });
        // The sound at (10, 0, 5) is 5 units along +z from the near camera at (10, 0, 0). That
        // camera faces +x, so the point lies 5 units to its left, and the source is placed at (-5,
        // 0, 0).
        Audio.PlayPositionedOneShot(new[] { SoundEnum.Beep2 }, new Vector3(10, 0, 5));
        Near(new Vector3(-5, 0, 0), Assert.Single(Playing()).transform.position);

        Transform cart = new GameObject("Cart").transform;
        cart.position = new Vector3(10, 0, 5);
        // The moving source follows the cart. After one frame it sits at the cart's new offset (0,
        // 2, 8) from the near camera, which in the camera's frame is (-8, 2, 0). Its object is
        // gone 62 frames later.
        AudioSource motor = Audio.PlayMovingPositioned(SoundEnum.MotorLoop1, cart);
        cart.position = new Vector3(10, 2, 8);
        PlayerLoop.RunFrame();
        Near(new Vector3(-8, 2, 0), motor.transform.position);
        GameObject motorObject = motor.gameObject;
        PlayerLoop.RunFrames(62);
        Assert.True(motorObject == null);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void ARoundSoundLoopsWhileEnabled()
    {
        using var game = new Game();
        NewCamera(Vector3.zero, 0f);
        var go = new GameObject("Waterfall");
        // The object stays inactive while RoundSound is added and configured, so theSound and
        // volume are already set when activation enables the component.
        go.SetActive(false);
        go.transform.position = new Vector3(0, 0, 4);
        var sound = go.AddComponent<RoundSound>();
        sound.theSound = SoundEnum.WaterLoop2;
        sound.volume = 0.3f;
        go.SetActive(true);
        PlayerLoop.RunFrames(120);
        AudioSource loop = Assert.Single(Playing());
        Assert.True(loop.isPlaying && loop.loop);
        Assert.Equal(("WaterLoop2", 0.3f), (loop.clip.name, loop.volume));
        // The camera sits at the origin facing +z, so the camera-relative position equals the
        // world position (0, 0, 4).
        Near(new Vector3(0, 0, 4), loop.transform.position);
        // Deactivating the object removes the looping source within one frame.
        go.SetActive(false);
        PlayerLoop.RunFrame();
        Assert.Empty(Playing());
        Assert.Empty(game.Problems);
    }

    // The menu track at the start, the level's track on entering it, the menu track again on the pause menu's Main Menu.
    [Fact]
    public void MusicSwitchesBetweenMenuAndLevelTracks()
    {
        using var game = new Game();
        AudioSource music = Audio.musicPlayer.musicSource;
        // This reports the clip name only while the music source plays in a loop, so a stopped or
        // one-shot source reads as "silence".
        System.Func<string> playing = () => music.isPlaying && music.loop ? music.clip.name : "silence";
        Assert.Equal("Menu", playing());
        Match.StartLevel(LevelNames.Aqueduct, 1);
        Assert.Equal("Aqueduct", playing());
        Match.WaitInRound();
        foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return })
            Game.Press(key);
        Assert.Equal("Menu", playing());
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void TheRoundCameraGlidesInThenFollowsThePushedObject()
    {
        using var game = new Game();
        // The FOV is set before the round starts and checked during the intro. The later UpdateFOV
        // to 90 shows that a running camera picks up a change at once.
        OptionsModel.instance.UpdateFOV(75f);
        RoundInstance round = ScoringTests.StartRoundOne(LevelNames.Colosseum);
        GameCamera cam = Object.FindObjectsOfType<GameCamera>().Single();
        Game.RunUntil(() => cam.cameraStateMachine.State == GameCameraMode.InRoundEnter, "intro");
        Near(round.cameraInitialPosition.position, cam.transform.position);
        Assert.Equal(75f, cam.camera.fieldOfView);
        // Time.time is read only once the intro state is reached, so the 2.45 to 2.6 second range
        // measures just the glide to InRoundMain.
        float start = Time.time;
        Game.RunUntil(() => cam.cameraStateMachine.State == GameCameraMode.InRoundMain, "follow", 160);
        Assert.InRange(Time.time - start, 2.45f, 2.6f);
        Rigidbody pushed = round.activePushedObject.myRigidBody;
        AssertFollows(cam, pushed.transform.position);
        Assert.Equal((25f, 1f), (cam.fogScript.startDistance, cam.camera.nearClipPlane));
        // The pushed body moves at 3 units per second along x for 60 frames, then stops. 240
        // frames later the camera must again hold the follow offset.
        pushed.velocity = new Vector3(3f, 0f, 0f);
        PlayerLoop.RunFrames(60);
        pushed.velocity = Vector3.zero;
        PlayerLoop.RunFrames(240);
        AssertFollows(cam, pushed.transform.position);
        OptionsModel.instance.UpdateFOV(90f);
        Assert.Equal(90f, cam.camera.fieldOfView);
        Assert.Empty(game.Problems);
    }

    // 15 units away, 45 degrees up, on the side away from the target, looking at it.
    static void AssertFollows(GameCamera cam, Vector3 pushed)
    {
        Vector3 offset = cam.transform.position - pushed;
        Assert.Equal(15f, offset.magnitude, 0.05f);
        // With x at 0, a length of 15 and y = -z give y ≈ 10.61 and z ≈ -10.61.
        Assert.Equal(offset.y, -offset.z, 0.05f);
        // A dot product of 1 between the camera's forward and the unit vector back to the pushed
        // object means the camera looks straight at it, within 0.001.
        Assert.Equal(1f, Vector3.Dot(cam.transform.forward, -offset.normalized), 0.001f);
    }

    // A level's camera and first round, loaded as a level scene, with the camera put on that round.
    static (GameCamera, RoundInstance) RoundCamera(bool overrideCamera = false)
    {
        LevelScene.Register(LevelNames.Aqueduct, 1);
        // One frame is run after the additive load so the content scene is in place before
        // FindObjectsOfType looks for the single camera and level definition.
        SceneManager.LoadSceneAsync("AqueductContent", LoadSceneMode.Additive);
        PlayerLoop.RunFrame();
        GameCamera cam = Object.FindObjectsOfType<GameCamera>().Single();
        RoundInstance round = Object.FindObjectsOfType<LevelDefinition>().Single().GetRoundInstance(0);
        // overrideCamera and an end-round max angle of 30 are set before Initialize and
        // InitializeRoundCamera, so every caller starts from the same 30-degree limit that the
        // end-round theory checks against.
        round.overrideCamera = overrideCamera;
        round.endroundMaxAngle = 30f;
        round.Initialize(ControllerID.Any, cam, null);
        cam.InitializeRoundCamera(round, round.otherTrackedObjects);
        // 160 frames is the same bound the glide-in test uses, after which the camera must be
        // following in InRoundMain.
        PlayerLoop.RunFrames(160);
        Assert.Equal(GameCameraMode.InRoundMain, cam.cameraStateMachine.State);
        return (cam, round);
    }

    // The camera's heading around a point, in degrees from the side away from the target (-z).
    static float Orbit(GameCamera cam, Vector3 around)
    {
        Vector3 d = cam.transform.position - around;
        // For d = (0, 10, -15) the heading is Atan2(0, 15) = 0, and for d = (-15, 0, 0) it is
        // Atan2(15, 0) = 90. So positive angles mean the camera has swung towards -x.
        return Mathf.Atan2(-d.x, -d.z) * Mathf.Rad2Deg;
    }

    [Fact]
    public void TheCameraZoomsOutWhileATrackedObjectIsOutOfViewAndBackAfterAPause()
    {
        using var game = new Game();
        var (cam, round) = RoundCamera();
        Transform pusher = round.otherTrackedObjects[0], pushed = round.activePushedObject.transform;
        // Moving the first other tracked object 20 units along x must make the camera back off
        // past 17 units within 60 frames.
        pusher.position += new Vector3(20f, 0f, 0f);
        PlayerLoop.RunFrames(60);
        float far = (cam.transform.position - pushed.transform.position).magnitude;
        Assert.True(far > 17f, "zoomed out to " + far);
        pusher.position -= new Vector3(20f, 0f, 0f);
        PlayerLoop.RunFrames(50);
        // Fifty frames after the object returns, the distance has dropped by less than 0.5, so the
        // zoom-in has not started. 600 more frames bring the camera back to 15 units.
        Assert.True((cam.transform.position - pushed.transform.position).magnitude > far - 0.5f, "zoom-in waits");
        PlayerLoop.RunFrames(600);
        Assert.Equal(15f, (cam.transform.position - pushed.transform.position).magnitude, 0.05f);
    }

    [Fact]
    public void NearTheTargetTheCameraOrbitsTo75Degrees()
    {
        using var game = new Game();
        var (cam, round) = RoundCamera();
        Transform pushed = round.activePushedObject.transform;
        // Placing the pushed object 2.5 units on -z of the target switches the camera to
        // InRoundNearTarget on the next frame. The heading is 5 to 15 degrees after 60 frames and
        // 75 after 600 more, still 15 units away.
        pushed.transform.position = round.targetPosition.position + new Vector3(0f, 0f, -2.5f);
        PlayerLoop.RunFrame();
        Assert.Equal(GameCameraMode.InRoundNearTarget, cam.cameraStateMachine.State);
        PlayerLoop.RunFrames(60);
        Assert.InRange(Orbit(cam, pushed.transform.position), 5f, 15f);
        PlayerLoop.RunFrames(600);
        Assert.Equal(75f, Orbit(cam, pushed.transform.position), 0.5f);
        Assert.Equal(15f, (cam.transform.position - pushed.transform.position).magnitude, 0.05f);
        Assert.Empty(game.Problems);
    }

    [Theory]
    [InlineData(false, 120f, 180f)]
    [InlineData(true, 20f, 30f)]
    public void AtRoundEndTheCameraOrbitsSwingingWithinTheRoundsMaxAngle(bool overrideCamera, float low, float high)
    {
        using var game = new Game();
        var (cam, round) = RoundCamera(overrideCamera);
        // Headings are measured around the pushed object's position when the round end starts.
        Vector3 pushed = round.activePushedObject.transform.position;
        cam.SwitchToEndRound();
        var angles = new List<float>();
        for (int i = 0; i < 420; i++)
        {
            PlayerLoop.RunFrame();
            angles.Add(Orbit(cam, pushed));
        }
        // Without override, the lowest heading never goes below -low, so the camera turns one way,
        // up to 120 to 180 degrees. With override it also drops below -20, swinging both ways
        // inside the 30-degree limit RoundCamera sets. The last check needs the final heading to
        // be more than low above the lowest, meaning the camera has swung back.
        Assert.InRange(angles.Max(), low, high);
        Assert.Equal(overrideCamera, angles.Min() < -low);
        Assert.True(angles.Last() > angles.Min() + low, "swings back");
    }

    [Fact]
    public void AtGameEndTheCameraGlidesToTheMonumentAndSwingsAroundTheTargetAngle()
    {
        using var game = new Game();
        var (cam, round) = RoundCamera();
        Transform monument = round.levelDefinition.centerOfMonumentPosition;
        // The expected end point is 20 units from the monument at 30 degrees up: 10 high and 10·√3
        // ≈ 17.3205 along +z, since 10² + 17.3205² = 400.
        Vector3 from = cam.transform.position, to = monument.position + new Vector3(0f, 10f, 17.3205f);
        cam.InitializeEndGameCamera(monument, 30f, 20f, 45f, 0f);
        PlayerLoop.RunFrames(31);
        // After 31 frames the camera must be within 3% of the path length from the midpoint of
        // from and to, and after 30 more frames it must be at to.
        Assert.True((cam.transform.position - (from + to) / 2f).magnitude < 0.03f * (to - from).magnitude, "halfway in half a second");
        PlayerLoop.RunFrames(30);
        Near(to, cam.transform.position);
        var angles = new List<float>();
        // During the swing the camera stays 20 units from the monument and 10 above it. Its
        // heading Atan2(x, z), measured from +z, must reach +45 and -45 degrees within 480 frames.
        for (int i = 0; i < 480; i++)
        {
            PlayerLoop.RunFrame();
            Vector3 offset = cam.transform.position - monument.position;
            Assert.Equal(20f, offset.magnitude, 0.01f);
            Assert.Equal(10f, offset.y, 0.01f);
            angles.Add(Mathf.Atan2(offset.x, offset.z) * Mathf.Rad2Deg);
        }
        Assert.Equal(45f, angles.Max(), 0.05f);
        Assert.Equal(-45f, angles.Min(), 0.05f);
    }

    [Fact]
    public void FogAndClippingChangeOverAFifthOfASecond()
    {
        using var game = new Game();
        GameCamera cam = NewCamera(Vector3.zero, 0f);
        cam.fogScript.startDistance = 10f;
        cam.camera.nearClipPlane = 0.5f;
        // The fog start moves from 10 to 40 and the near clip from 0.5 to 2. After 6 frames each
        // is between a third and two-thirds of the way (20–30 and 1–1.5), and after 13 frames both
        // reach their targets exactly.
        cam.SetFogDistance(40f);
        cam.SetClippingDistance(2f);
        PlayerLoop.RunFrames(6);
        Assert.InRange(cam.fogScript.startDistance, 20f, 30f);
        Assert.InRange(cam.camera.nearClipPlane, 1f, 1.5f);
        PlayerLoop.RunFrames(7);
        Assert.Equal((40f, 2f), (cam.fogScript.startDistance, cam.camera.nearClipPlane));
    }
}
