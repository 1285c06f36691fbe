using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using static Mech;

public class PusherTests
{
    const float Step = 100f / 60f; // movementSpeed 100 over one fixed step

    static T Pusher<T>(GameCamera cam, System.Type anim = null, System.Action<T> set = null) where T : Pusher
    {
        T p = Scene(() => { T made = Humanoid<T>(Vector3.zero, anim); set?.Invoke(made); return made; });
        p.Initialize(ControllerID.Any, cam.gameObject);
        return p;
    }

    // The keyboard's WASD move a pusher along the camera's facing, and it turns to face its way.
    [Fact]
    public void KeysMovePusherAlongTheCameraFacing()
    {
        using var game = new Game();
        HumanoidPusher p = Pusher<HumanoidPusher>(Cam(90f));
        Hold(KeyCode.W, 3);
        Near(new Vector3(Step, 0f, 0f), p.myRigidBody.velocity);
        Near(Vector3.right, p.transform.forward);
        Assert.True(p.transform.position.x > 0f);
        Assert.Equal(Step, Speed(p), 3);
        Assert.Empty(game.Problems);
    }

    // A force-driven pusher on a pad's right stick is pushed with slope help, and only its model turns (inverted).
    [Fact]
    public void PadRightStickPushesForceDrivenPusher()
    {
        using var game = new Game();
        HumanoidPusher p = Pusher<HumanoidPusher>(Cam(), null, h => { h.isLeft = false; h.setVelocity = false; h.invertAnimator = true; });
        Game.Pad(1).SetControl(InputControlType.RightStickUp, 1f);
        PlayerLoop.RunFrames(4);
        Vector3 v = p.myRigidBody.velocity;
        Assert.True(v.z >= Step * 2f, "pushed " + v);
        Assert.Equal(0.1f / Step, v.y / v.z, 3);
        Near(Vector3.forward, p.transform.forward);
        Near(Vector3.back, p.animator.transform.forward);
        Assert.Empty(game.Problems);
    }

    // The hoverboard's motor loop rises with speed and is removed with the board.
    [Fact]
    public void HoverboardMotorFollowsSpeed()
    {
        using var game = new Game();
        var p = Pusher<HumanoidPusherHoverboard>(Cam(), typeof(PusherHoverAnimationController));
        AudioSource motor = Loop(SoundEnum.ElectricMotorLoop);
        Assert.Equal(0f, motor.volume);
        Hold(KeyCode.W, 3);
        Assert.Equal(0.5f * Step / 2f, motor.volume, 3);
        Assert.Equal(1f + Step / 2f, motor.pitch, 3);
        p.gameObject.SetActive(false);
        PlayerLoop.RunFrame();
        Assert.True(motor == null);
        Assert.Empty(game.Problems);
    }

    // Jet boots sit on their attach points; the jet is loud and the board turns while moving.
    [Fact]
    public void JetBootsRoarWhileMoving()
    {
        using var game = new Game();
        GameCamera cam = Cam();
        JetBootsPusher p = Pusher<JetBootsPusher>(cam, null, j =>
        {
            j.hoverboard = Obj("Board", j.transform);
            j.leftBoot = Obj("LeftBoot"); j.rightBoot = Obj("RightBoot");
            j.leftBootAttach = Obj("LeftFoot", j.transform).transform; j.rightBootAttach = Obj("RightFoot", j.transform).transform;
        });
        Assert.Same(p.leftBootAttach, p.leftBoot.transform.parent);
        Assert.Same(p.rightBootAttach, p.rightBoot.transform.parent);
        PlayerLoop.RunFrame();
        AudioSource jet = Loop(SoundEnum.WindLoop);
        Assert.Equal(0.05f, jet.volume);
        Hold(KeyCode.D, 3);
        Assert.Equal(0.15f, jet.volume);
        Near(Vector3.right, p.hoverboard.transform.forward);
        PlayerLoop.RunFrames(2);
        Assert.Equal(0.05f, jet.volume);
        Assert.Empty(game.Problems);
    }

    // The ball rider rolls its ball as it is pushed, and a hard knock by another pusher wobbles it.
    [Fact]
    public void BallRiderRollsAndWobbles()
    {
        using var game = new Game();
        OnTheBallPusher p = Pusher<OnTheBallPusher>(Cam(), null, b => { b.setVelocity = false; b.sphere = Obj("Ball", b.transform); Add<Wiggler>(b.sphere); });
        Hold(KeyCode.W, 4);
        Assert.True(p.myRigidBody.velocity.z > Step);
        Assert.True(p.sphere.transform.forward.y < -0.01f, "rolled forward " + p.sphere.transform.forward);
        Near(Vector3.forward, p.animator.transform.forward);
        Hit(p, Obj("Other", null, Vector3.zero, "Pusher"), new Vector3(3f, 0f, 0f));
        Assert.False(p.ballWiggler.wiggling);
        Hit(p, Obj("Other", null, Vector3.zero, "Pusher"), new Vector3(5f, 0f, 0f));
        Assert.True(p.ballWiggler.wiggling);
        Assert.Empty(game.Problems);
    }

    // The pogo bounces only while grounded and sproings (dust and spring sound) at each low point.
    [Fact]
    public void PogoBouncesOnTheGroundAndSproings()
    {
        using var game = new Game();
        PogoPusher p = Pusher<PogoPusher>(Cam(), typeof(PogoCharacterAnimationController), g =>
        {
            g.humanoidMover = Add<SineMove>("Rider", g.transform);
            g.pogoMover = Add<SineMove>("Stick", g.transform);
            g.sproingPS.Add(Add<ParticleSystem>("Dust", g.transform));
        });
        PlayerLoop.RunFrames(2);
        Assert.True(p.sproingPS[0].isPlaying);
        Assert.NotEmpty(Heard(SoundEnum.Spring1, SoundEnum.Spring2, SoundEnum.Spring3));
        p.sproingPS[0].Stop();
        PlayerLoop.RunFrames(20);
        Assert.Equal(Vector3.zero, p.pogoMover.transform.localPosition);
        Hit(p, Obj("Ground", null, Vector3.zero, "Terrain"));
        PlayerLoop.RunFrames(15);
        Assert.True(p.pogoMover.transform.localPosition.y > 0.99f);
        Assert.False(p.sproingPS[0].isPlaying);
        PlayerLoop.RunFrames(16);
        Assert.True(p.sproingPS[0].isPlaying);
        p.sproingPS[0].Stop();
        p.cyclesPerSecond = 2f; // 0.21 rad a frame (one bounce a second at 30 fps) steps past the low point
        PlayerLoop.RunFrames(15);
        Assert.True(p.sproingPS[0].isPlaying);
        Assert.Empty(game.Problems);
    }

    // A puller on a rope walks sideways but keeps facing away from its anchor.
    [Fact]
    public void PullerFacesAwayFromItsAnchor()
    {
        using var game = new Game();
        HumanoidPuller p = Pusher<HumanoidPuller>(Cam(), typeof(PullerCharacterAnimationController), h =>
        {
            h.springJoint = h.gameObject.AddComponent<SpringJoint>();
            h.springJoint.connectedBody = Obj("Anchor", null, new Vector3(0f, 0f, 5f)).AddComponent<Rigidbody>();
        });
        Hold(KeyCode.D, 3);
        Assert.True(p.myRigidBody.velocity.x > 1f);
        Near(Vector3.back, p.transform.forward, 0.1f);
        Assert.Equal(1f, Mathf.Abs(p.animator.animator.GetFloat("SidewaysSpeed")), 3);
        Assert.Empty(game.Problems);
    }

    // The spring-fixed puller is drawn toward its anchor, harder the farther it is.
    [Fact]
    public void SpringFixedPullerIsDrawnToItsAnchor()
    {
        using var game = new Game();
        var p = Pusher<HumanoidPullerSpringFix>(Cam(), null, h =>
        {
            h.springJoint = h.gameObject.AddComponent<SpringJoint>();
            h.springJoint.connectedBody = Obj("Anchor", null, new Vector3(0f, 0f, 6f)).AddComponent<Rigidbody>();
        });
        PlayerLoop.RunFrame();
        Assert.Equal(300f / 3600f * 6f, p.myRigidBody.velocity.z, 3);
        Assert.True(p.transform.position.z > 0f);
        Assert.Empty(game.Problems);
    }

    // The helicopter man hovers up gently when idle and climbs with a faster rotor and the other loop when flown.
    [Fact]
    public void HelicopterLiftsAndSwapsRotorLoops()
    {
        using var game = new Game();
        var p = Pusher<HumanoidHelicopterMan>(Cam(), null, h => h.autoSpinScript = Add<AutoSpinScript>("Rotor", h.transform));
        PlayerLoop.RunFrames(2);
        AudioSource low = Loop(SoundEnum.HelicopterLoop), high = Loop(SoundEnum.HelicopterLoop2);
        Assert.Equal(2f / 60f, p.myRigidBody.velocity.y, 4);
        Assert.Equal(new Vector3(0f, 1.5f, 0f), p.autoSpinScript.spinSpeed);
        Assert.Equal((0f, 0.1f), (low.volume, high.volume));
        Hold(KeyCode.W, 2);
        Assert.Equal(new Vector3(0f, 2.5f, 0f), p.autoSpinScript.spinSpeed);
        Assert.Equal((0.1f, 0f), (low.volume, high.volume));
        Assert.Equal(3f / 60f + 10f / 60f, p.myRigidBody.velocity.y, 4);
        Assert.True(p.myRigidBody.velocity.z >= Step);
        Assert.Empty(game.Problems);
    }

    // A character-controller pusher walks by its controller and always steps down by gravity.
    [Fact]
    public void CharacterControllerWalksAndFalls()
    {
        using var game = new Game();
        var p = Pusher<HumanoidPusherCharacterController>(Cam(-90f));
        PlayerLoop.RunFrame();
        Assert.Equal(-5f / 60f, p.transform.position.y, 4);
        Hold(KeyCode.W, 3);
        Assert.Equal(-2 * 5f / 60f, p.transform.position.x, 4);
        Near(Vector3.left, p.transform.forward);
        Assert.Equal(-4 * 5f / 60f, p.transform.position.y, 4);
        Assert.Empty(game.Problems);
    }

    // The pinball bumper slides only sideways and bounces a ball that hits it away, with a bounce and a wobble.
    [Fact]
    public void PinballBumperSlidesSidewaysAndBounces()
    {
        using var game = new Game();
        var p = Pusher<PinballBumperCharacter>(Cam(), null, b => b.wiggler = Add<Wiggler>("Body", b.transform));
        Hold(KeyCode.W, 3);
        Assert.Equal(Vector3.zero, p.myRigidBody.velocity);
        Hold(KeyCode.D, 3);
        Near(new Vector3(Step, 0f, 0f), p.myRigidBody.velocity);
        Rigidbody ball = Obj("Ball", null, p.transform.position + Vector3.up).AddComponent<Rigidbody>();
        ball.velocity = new Vector3(0f, -8f, 0f);
        Hit(p, ball.gameObject, ball.velocity);
        PlayerLoop.RunFrame();
        Assert.Equal(-8f + 3f * 8f, ball.velocity.y, 3);
        Assert.NotEmpty(Heard(SoundEnum.Bounce1, SoundEnum.Bounce2, SoundEnum.Bounce3));
        Assert.True(p.wiggler.wiggling);
        Assert.Empty(game.Problems);
    }

    // The plunger guy moves only along the camera's facing and never turns.
    [Fact]
    public void PlungerGuyMovesOnlyForward()
    {
        using var game = new Game();
        var p = Pusher<PlungerGuy>(Cam(90f));
        Hold(KeyCode.D, 3);
        Assert.Equal(Vector3.zero, p.myRigidBody.velocity);
        Hold(KeyCode.W, 3);
        Near(new Vector3(Step, 0f, 0f), p.myRigidBody.velocity);
        Near(Vector3.forward, p.transform.forward);
        Assert.Empty(game.Problems);
    }

    // The vehicle rider walks on the turned deck and stays within its edges.
    [Fact]
    public void VehicleRiderStaysOnTheDeck()
    {
        using var game = new Game();
        GameCamera cam = Cam();
        var p = Scene(() =>
        {
            GameObject deck = Obj("Deck");
            deck.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            return Humanoid<BayonVehicleHumanoid>(Vector3.zero, null, deck.transform);
        });
        p.Initialize(ControllerID.Any, cam.gameObject);
        Hold(KeyCode.W, 10);
        Near(new Vector3(-0.34f, 0f, 0f), p.transform.localPosition);
        Near(Vector3.forward, p.animator.transform.forward);
        Assert.Empty(game.Problems);
    }

    // A water-gun man duplicated for a second co-op player goes to his own gun, which joins the round.
    [Fact]
    public void CoopCopyOfWaterGunManTakesTheBackupGun()
    {
        using var game = new Game();
        MultiplayerController.instance.AddPlayer("A", ControllerID.KB);
        MultiplayerController.instance.AddPlayer("B", ControllerID.P1);
        MultiplayerController.instance.SetCooperativeMode(true);
        GameCamera cam = Cam();
        RoundInstance round = Scene(() =>
        {
            RoundInstance r = Add<RoundInstance>("Round");
            var man = Humanoid<WaterGunPushMan>(Vector3.zero, null, r.transform);
            man.twoPlayerInstructions.AddRange(new[] { CoopBehaviour.AssignLeftPlayer1, CoopBehaviour.DuplicateLeftPlayer2 });
            man.myOwner = r;
            man.waterGunBackup = Obj("BackupGun", r.transform);
            man.goToPosition = Obj("SecondGunSpot", r.transform, new Vector3(4f, 0f, 0f)).transform;
            r.inputComponents.Add(man);
            r.activePusherObjects.Add(man);
            r.activePushedObject = Add<Pushed>("Pushed", r.transform);
            r.activePushedObject.myRigidBody = r.activePushedObject.gameObject.AddComponent<Rigidbody>();
            r.targetGraphicObject = Obj("Target", r.transform);
            return r;
        });
        round.InitializeCooperative(cam, null); // as RoundController.InitializeCooperative does
        WaterGunPushMan copy = (WaterGunPushMan)round.activePusherObjects[1];
        Assert.Equal(new Vector3(4f, 0f, 0f), copy.transform.position);
        Assert.Equal((ControllerID.KB, ControllerID.P1), (round.activePusherObjects[0].playerControls, copy.playerControls));
        Assert.Contains(copy.waterGunBackup, round.roundObjects);
        Assert.Empty(game.Problems);
    }

    // Hits on a pushed object sound by speed (above 4), at most once per cool-down.
    [Fact]
    public void PusherHitsSoundAboveSpeedOncePerCoolDown()
    {
        using var game = new Game();
        HumanoidPusher p = Pusher<HumanoidPusher>(Cam());
        GameObject stone = Obj("Stone", null, Vector3.zero, "Pushed");
        Hit(p, stone, new Vector3(0f, 0f, 3.9f));
        Assert.Empty(Heard(SoundEnum.Bounce1));
        Hit(p, stone, new Vector3(0f, 0f, 4.5f));
        Hit(p, stone, new Vector3(0f, 0f, 6f));
        Assert.Equal(new[] { 1f }, Heard(SoundEnum.Bounce1).Select(s => s.volume));
        PlayerLoop.RunFrames(7);
        Hit(p, stone, new Vector3(0f, 0f, 6f));
        Assert.Equal(2, Heard(SoundEnum.Bounce1).Length);
        Assert.Equal(new string[0], game.Problems);
    }
}
