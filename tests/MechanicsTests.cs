/*
 * Tests for level mechanics, each building a small scene with the statically imported Mech
 * helpers, then driving it as the engine would: physics messages sent with SendMessage or Hit, and
 * time advanced with PlayerLoop frames. Each test owns a Game in a using declaration, so it is
 * disposed when the method ends. Each test finishes by requiring that game.Problems stayed empty.
 * Results are read from transforms, rigidbody velocities and particle system state. Sounds are
 * read through Heard, for one-shot plays, and through Loop, for the looping source of a sound.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Mech;

// The level pieces that act on physics messages and time.
public class MechanicsTests
{
    // The Moai hoverboard drives itself forward only on the ground and tipped nose-down, its motor and dust following the thrust.
    [Fact]
    public void MoaiHoverboardThrustsWhenGroundedAndTipped()
    {
        using var game = new Game();
        GameCamera cam = Cam();
        // Scene returns whatever its lambda builds. Here that is a board tagged "Pushed", with a
        // rigidbody, one dust system and a 15° pitch about x.
        MoaiHoverboard moai = Scene(() =>
        {
            MoaiHoverboard m = Add<MoaiHoverboard>("Moai", null, Vector3.zero, "Pushed");
            m.myRigidBody = m.gameObject.AddComponent<Rigidbody>();
            m.dustPS.Add(Add<ParticleSystem>("Dust", m.transform));
            m.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
            return m;
        });
        // The board gets ControllerID.Any and the camera created above; it must be initialized
        // before any frame runs.
        moai.Initialize(ControllerID.Any, cam, null);
        AudioSource motor = Loop(SoundEnum.ElectricMotorLoop);
        // Three frames with nothing touching the board must leave its velocity at exactly zero, so
        // tilt alone never produces thrust.
        PlayerLoop.RunFrames(3);
        Assert.Equal(Vector3.zero, moai.myRigidBody.velocity);
        // Touching an object tagged "Terrain" is what counts as standing on the ground.
        Hit(moai, Obj("Ground", null, Vector3.zero, "Terrain"));
        PlayerLoop.RunFrames(3);
        // The expected velocity works out as 3 × 50 × 0.5 / 3600 = 75 / 3600 ≈ 0.0208 along world
        // forward, compared to within 1e-4.
        Near(3 * 50f * 0.5f / 3600f * Vector3.forward, moai.myRigidBody.velocity, 1e-4f);
        // While thrusting, the motor loop must sit at volume 1 and pitch 2, and the dust must emit
        // at rate 10, all checked in one tuple.
        Assert.Equal((1f, 2f, 10f), (motor.volume, motor.pitch, moai.dustPS[0].emissionRate));
        // With the body kinematic and pitched to -15°, only the board's own code could change the
        // velocity. One frame later the velocity must be unchanged and the motor silent.
        moai.myRigidBody.isKinematic = true;
        moai.transform.rotation = Quaternion.Euler(-15f, 0f, 0f);
        Vector3 v = moai.myRigidBody.velocity;
        PlayerLoop.RunFrame();
        Assert.Equal(v, moai.myRigidBody.velocity);
        Assert.Equal(0f, motor.volume);
        Assert.Empty(game.Problems);
    }

    /// <summary>
    /// Builds the tip platform shared by the two tip tests. The rock and the target are both
    /// children of the platform. The target's position (0, -1, 2) and its 30° pitch are the pose
    /// the rock must reach.
    /// </summary>
    static TipPlatform Tipper() => Scene(() =>
    {
        TipPlatform t = Add<TipPlatform>("Platform");
        t.tipObject = Obj("Rock", t.transform).AddComponent<Rigidbody>();
        t.targetTransform = Obj("Tipped", t.transform, new Vector3(0f, -1f, 2f)).transform;
        t.targetTransform.rotation = Quaternion.Euler(30f, 0f, 0f);
        t.upDust = Add<ParticleSystem>("UpDust", t.transform);
        t.downDust = Add<ParticleSystem>("DownDust", t.transform);
        t.wigglers.Add(Add<Wiggler>("Pillar", t.transform));
        // Tip time is 1 and tip delay is 0.5; the frame counts used later in the tests are chosen
        // around these two values.
        t.tipTime = 1f;
        t.tipDelay = 0.5f;
        return t;
    });

    // The first pusher or pushed object onto the tip platform tips its rock over to the target pose, with rumble and dust.
    [Fact]
    public void TipPlatformTipsOnceOnFirstEntry()
    {
        using var game = new Game();
        Cam();
        TipPlatform tip = Tipper();
        // A collider with no tag is ignored, so no intro sound plays.
        tip.SendMessage("OnTriggerEnter", Obj("Rubble").AddComponent<Collider>());
        Assert.Empty(Heard(SoundEnum.TiltRockIntro));
        // The "Pushed" object starts the tip. The "Pusher" entering right after must not restart
        // it, so the intro is heard exactly once.
        tip.SendMessage("OnTriggerEnter", Obj("Moai", null, Vector3.zero, "Pushed").AddComponent<Collider>());
        tip.SendMessage("OnTriggerEnter", Obj("Man", null, Vector3.zero, "Pusher").AddComponent<Collider>());
        Assert.Single(Heard(SoundEnum.TiltRockIntro));
        Assert.True(tip.upDust.isPlaying && tip.downDust.isPlaying);
        // Thirty-two frames in, the tilt loop is expected to be playing at half volume.
        PlayerLoop.RunFrames(32);
        Assert.Equal(0.5f, Loop(SoundEnum.TiltRockLoop).volume);
        // Sixty more frames must complete the tip. By then the rock matches the target's position
        // and facing, the outro has played once, the loop has stopped and the down dust is off.
        PlayerLoop.RunFrames(60);
        Near(tip.targetTransform.position, tip.tipObject.transform.position);
        Near(tip.targetTransform.forward, tip.tipObject.transform.forward);
        Assert.Single(Heard(SoundEnum.TiltRockOutro));
        Assert.Empty(Heard(SoundEnum.TiltRockLoop));
        Assert.False(tip.downDust.isPlaying);
        Assert.Empty(game.Problems);
    }

    // Weight standing on one side of the tip platform swings its target around, braking hard when the weight changes side.
    [Fact]
    public void TipPlatformTargetSwingsTowardTheWeight()
    {
        using var game = new Game();
        Cam();
        TipPlatform tip = Tipper();
        // The man stands 2 units along +x from the platform origin.
        Collider man = Obj("Man", null, new Vector3(2f, 0f, 0f), "Pusher").AddComponent<Collider>();
        // Yaw measures the target's angle around the vertical axis as atan2(x, z) in degrees. It
        // starts at 0 because the target begins at x = 0, z = 2.
        float Yaw() => Mathf.Atan2(tip.targetTransform.position.x, tip.targetTransform.position.z) * Mathf.Rad2Deg;
        // The stay message is sent before every frame, as the physics engine would send it while
        // the man keeps touching the trigger.
        for (int i = 0; i < 30; i++) { tip.SendMessage("OnTriggerStay", man); PlayerLoop.RunFrame(); }
        float swung = Yaw();
        Assert.True(swung > 1f, "swung " + swung);
        // Moving the man to -2 on x puts his weight on the other side. Within 25 frames the yaw
        // must already have fallen below its earlier peak.
        man.transform.position = new Vector3(-2f, 0f, 0f);
        for (int i = 0; i < 25; i++) { tip.SendMessage("OnTriggerStay", man); PlayerLoop.RunFrame(); }
        Assert.True(Yaw() < swung);
        Assert.Empty(game.Problems);
    }

    // A glider slides toward its target, banks and drifts with the pushers' side and hands over to physics when the round's pushed object freezes.
    [Fact]
    public void GliderBanksWithPushersAndLetsGoAtFreeze()
    {
        using var game = new Game();
        Cam();
        Glider glider = Scene(() =>
        {
            Glider g = Add<Glider>("Glider");
            g.pushedObject = Add<Pushed>("Pushed", g.transform);
            g.pushedObject.myRigidBody = g.pushedObject.gameObject.AddComponent<Rigidbody>();
            g.tipObject = Obj("Wing", g.transform).AddComponent<Rigidbody>();
            g.tipObject.isKinematic = true;
            g.targetTransform = Obj("Target", g.transform, new Vector3(0f, 0f, 10f)).transform;
            g.leftwingPS = Add<ParticleSystem>("LeftTrail", g.transform);
            g.rightwingPS = Add<ParticleSystem>("RightTrail", g.transform);
            // The glider's own collider is listed for destruction at the end; its absence is
            // checked after the freeze.
            g.destroyAtEnd.Add(g.gameObject.AddComponent<Collider>());
            return g;
        });
        // The man stands at x = 1, on the glider's right side, which is why only the right wing
        // trail is expected to brighten.
        Collider man = Obj("Man", null, new Vector3(1f, 0f, 1f), "Pusher").AddComponent<Collider>();
        // A fresh Collision built from the man's object is sent every frame for 60 frames.
        for (int i = 0; i < 60; i++) { glider.SendMessage("OnCollisionStay", new Collision(man.gameObject)); PlayerLoop.RunFrame(); }
        // The wing must have slid more than 1 unit along z. The target, which started at z = 10,
        // must have moved past z = 19 and drifted to x > 0.1.
        Assert.True(glider.tipObject.transform.position.z > 1f);
        Assert.True(glider.targetTransform.position.x > 0.1f && glider.targetTransform.position.z > 19f, "target " + glider.targetTransform.position);
        // Only the right trail rises above an emission rate of 1; the left trail stays at exactly
        // 1.
        Assert.True(glider.rightwingPS.emissionRate > 1f && glider.leftwingPS.emissionRate == 1f);
        Assert.True(Loop(SoundEnum.WindLoop).volume > 0.01f);
        // Freezing the pushed object ends the glide. Within two frames the wing becomes a free
        // physics body and the listed collider is destroyed.
        glider.pushedObject.FreezeLentil(true);
        PlayerLoop.RunFrames(2);
        Assert.False(glider.tipObject.isKinematic);
        Assert.Null(glider.GetComponent<Collider>());
        Assert.Empty(game.Problems);
    }

    // A tornado trap tears off a glider wing piece that flies into it.
    [Fact]
    public void TornadoTrapBreaksOffWingPieces()
    {
        using var game = new Game();
        Cam();
        // Adding the trap alone starts the tornado wind sound.
        GliderTornadoTrap trap = Add<GliderTornadoTrap>("Tornado", null, new Vector3(0f, 0f, -2f));
        Assert.NotEmpty(Heard(SoundEnum.TornadoWind));
        // The piece is tagged "Glider" and parented under an object named "Glider". Its child
        // panel starts kinematic with its collider off, waiting to be released.
        GliderWingPiece piece = Add<GliderWingPiece>("WingTip", Obj("Glider").transform, Vector3.zero, "Glider");
        piece.gameObject.AddComponent<Collider>();
        piece.childPieceRB = Obj("Panel", piece.transform).AddComponent<Rigidbody>();
        piece.childPieceRB.isKinematic = true;
        piece.childPieceCollider = piece.childPieceRB.gameObject.AddComponent<Collider>();
        piece.childPieceCollider.enabled = false;
        piece.garbageCan = Obj("Garbage").transform;
        // One trigger entry releases the panel. The piece's own collider is disabled, the panel is
        // moved under the garbage can with its collider on and physics on, and it is given a
        // velocity of exactly (0, 15, 10).
        trap.SendMessage("OnTriggerEnter", piece.GetComponent<Collider>());
        Assert.False(piece.GetComponent<Collider>().enabled);
        Assert.Same(piece.garbageCan, piece.childPieceRB.transform.parent);
        Assert.True(piece.childPieceCollider.enabled && !piece.childPieceRB.isKinematic);
        Assert.Equal(new Vector3(0f, 15f, 10f), piece.childPieceRB.velocity);
        Assert.Empty(game.Problems);
    }

    // The stepper moves its body out and back with pauses, its servo running while it moves.
    [Fact]
    public void StepperMovesOutAndBack()
    {
        using var game = new Game();
        Cam();
        StepperBepper step = Scene(() =>
        {
            StepperBepper s = Add<StepperBepper>("Step");
            s.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // The stepper travels 2 units up over a move time of 1, pausing 0.5 at each end.
            s.moveAmount = new Vector3(0f, 2f, 0f);
            s.moveTime = 1f; s.downTime = 0.5f; s.upTime = 0.5f;
            s.playSound = true;
            return s;
        });
        // Thirty-one frames in, the body is expected about halfway, between 0.9 and 1.1 on y, with
        // the servo loop at full volume.
        PlayerLoop.RunFrames(31);
        Assert.InRange(step.transform.position.y, 0.9f, 1.1f);
        Assert.Equal(1f, Loop(SoundEnum.ServoLoop).volume);
        // Forty-five more frames put it exactly at the top, y = 2. The servo is silent there, and
        // the gas release has been heard once.
        PlayerLoop.RunFrames(45);
        Assert.Equal(2f, step.transform.position.y);
        Assert.Equal(0f, Loop(SoundEnum.ServoLoop).volume);
        Assert.Single(Heard(SoundEnum.GasRelease));
        // Eighty more frames bring it back exactly to its start, y = 0.
        PlayerLoop.RunFrames(80);
        Assert.Equal(0f, step.transform.position.y);
        Assert.Empty(game.Problems);
    }

    // The groundhog bumper hides below, warns with dirt, pops up, punches a pusher that hits it (once per half second) and sinks.
    [Fact]
    public void GroundhogBumperPopsUpAndPunches()
    {
        using var game = new Game();
        Cam();
        GroundhogBumper bump = Scene(() =>
        {
            GroundhogBumper g = Add<GroundhogBumper>("Groundhog");
            g.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // Dirt splash, punch pool, collision sound and a 0.5 initial delay are all set before
            // the first frame, inside Scene.
            g.dirtSplash = Add<ParticleSystem>("Dirt", g.transform);
            g.punchPool = Add<PSPool>("Punches");
            g.punchPool.particleSystems.Add(Add<ParticleSystem>("Punch"));
            g.collisionSound = new[] { SoundEnum.StoneHit0 };
            g.initialDelay = 0.5f;
            return g;
        });
        PlayerLoop.RunFrames(2);
        // Right after start the bumper is already sunk to y = -1.75.
        Assert.Equal(-1.75f, bump.transform.position.y);
        // Thirty-two frames later the warning is under way: the dirt splash is alive and one of
        // the three short crumble sounds has played. The bumper has not moved yet.
        PlayerLoop.RunFrames(32);
        Assert.True(bump.dirtSplash.IsAlive());
        Assert.NotEmpty(Heard(SoundEnum.ShortCrumble1, SoundEnum.ShortCrumble2, SoundEnum.ShortCrumble3));
        Assert.Equal(-1.75f, bump.transform.position.y);
        // Thirty-six more frames bring it fully up to y = 0.
        PlayerLoop.RunFrames(36);
        Assert.Equal(0f, bump.transform.position.y);
        GameObject man = Obj("Man", null, Vector3.up, "Pusher");
        // Two hits in the same frame produce only one stone hit sound, yet the first hit still
        // fires the pooled punch particles.
        Hit(bump, man);
        Hit(bump, man);
        Assert.Single(Heard(SoundEnum.StoneHit0));
        Assert.True(bump.punchPool.particleSystems[0].isPlaying);
        // Eighty frames later it has sunk back to -1.75.
        PlayerLoop.RunFrames(80);
        Assert.Equal(-1.75f, bump.transform.position.y);
        Assert.Empty(game.Problems);
    }

    // A tippy piece touching the ground breaks loose as a solid body and is cleared with its garbage can.
    [Fact]
    public void TippyPieceBreaksLooseOnTheGround()
    {
        using var game = new Game();
        Cam();
        GameObject garbage = Obj("Garbage");
        TippyBreaky piece = Scene(() =>
        {
            // The block is a child of "Tower", which carries the composite collider. The block's
            // own collider starts as a trigger on a kinematic body.
            TippyBreaky t = Add<TippyBreaky>("Block", Obj("Tower").transform);
            t.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            t.gameObject.AddComponent<Collider>().isTrigger = true;
            t.composite = t.transform.parent.gameObject.AddComponent<Collider>();
            t.garbageCan = garbage.transform;
            return t;
        });
        // A pusher touching the block does not break it loose, so the block keeps its parent.
        piece.SendMessage("OnTriggerEnter", Obj("Man", null, Vector3.zero, "Pusher").AddComponent<Collider>());
        Assert.NotNull(piece.transform.parent);
        // Terrain contact breaks it. The block is unparented and placed at (0, 0.5, 0); its
        // collider becomes solid, its body becomes dynamic, and the tower's composite collider is
        // turned off.
        piece.SendMessage("OnTriggerEnter", Obj("Ground", null, Vector3.zero, "Terrain").AddComponent<Collider>());
        Assert.Null(piece.transform.parent);
        Assert.Equal(new Vector3(0f, 0.5f, 0f), piece.transform.position);
        Assert.False(piece.GetComponent<Collider>().isTrigger || piece.GetComponent<Rigidbody>().isKinematic || piece.composite.enabled);
        Assert.NotEmpty(Heard(SoundEnum.StoneHit0, SoundEnum.StoneHit1, SoundEnum.StoneHit2, SoundEnum.StoneHit5));
        // The loose block survives while the garbage can is active. Deactivating the can destroys
        // the block within two frames. UnityEngine.Object's == reports a destroyed object as null,
        // which is what the check relies on.
        PlayerLoop.RunFrames(3);
        Assert.True(piece != null);
        garbage.SetActive(false);
        PlayerLoop.RunFrames(2);
        Assert.True(piece == null);
        Assert.Empty(game.Problems);
    }

    // A tornado spins up and out around its centre, then starts over with fresh particles.
    [Fact]
    public void TornadoSpinsUpAndStartsOver()
    {
        using var game = new Game();
        TornadoSpin spin = Scene(() =>
        {
            TornadoSpin t = Add<TornadoSpin>("Tornado");
            // The spin centre sits at (1, 0, 0). Its x is the value that reappears in every
            // expected position below.
            t.centerTransform = Obj("Centre", null, new Vector3(1f, 0f, 0f)).transform;
            t.myPS = Add<ParticleSystem>("Swirl", t.transform);
            return t;
        });
        // After 150 frames the tornado should be near (1, 15, 5.75), within 0.2.
        PlayerLoop.RunFrames(150);
        Near(new Vector3(1f, 15f, 5.75f), spin.transform.position, 0.2f);
        // The particles are played by hand so that the wait below ends only when the spin itself
        // stops them.
        spin.myPS.Play();
        // Wait at most 160 frames for the particles to stop; at that point the tornado has climbed
        // above y = 29.
        Game.RunUntil(() => !spin.myPS.isPlaying, "top of the spin", 160);
        Assert.True(spin.transform.position.y > 29f);
        // One frame later it has started over at (1, 0, 5) with its particles playing again.
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(1f, 0f, 5f), spin.transform.position);
        Assert.True(spin.myPS.isPlaying);
        Assert.Empty(game.Problems);
    }

    // A conveyor belt scrolls its texture and carries loose bodies on it, not fixed ones.
    [Fact]
    public void ConveyorCarriesLooseBodies()
    {
        using var game = new Game();
        // The belt gets a renderer so its texture offset can be read; its force is 2.
        ConveyorBeltTrigger belt = Add<ConveyorBeltTrigger>("Belt");
        belt.conveyorRenderer = belt.gameObject.AddComponent<MeshRenderer>();
        belt.force = 2f;
        Rigidbody box = Obj("Box").AddComponent<Rigidbody>(), post = Obj("Post").AddComponent<Rigidbody>();
        // The post is kinematic and the box is not; both colliders are reported on the belt every
        // frame.
        post.isKinematic = true;
        Collider[] on = { box.gameObject.AddComponent<Collider>(), post.gameObject.AddComponent<Collider>() };
        for (int i = 0; i < 30; i++)
        {
            foreach (Collider c in on) belt.SendMessage("OnTriggerStay", c);
            PlayerLoop.RunFrame();
        }
        // After 30 frames the box has moved exactly -1 on x (to 3 decimals) while the post has not
        // moved. The texture offset has scrolled to 0.5.
        Assert.Equal(-1f, box.transform.position.x, 3);
        Assert.Equal(Vector3.zero, post.transform.position);
        Assert.Equal(0.5f, belt.conveyorRenderer.material.GetTextureOffset("_MainTex").x, 3);
        Assert.Empty(game.Problems);
    }
}
