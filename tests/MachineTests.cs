/*
 * Drives the vehicle, crane and pinball plunger as players would, either by standing on their
 * floor buttons or by holding keys. It then checks motion, button travel, tread dust and sound
 * loops frame by frame. Shared builders make each machine's buttons as a cap that moves between an
 * out and an in position. Standing is simulated by resending a trigger message from a
 * Pusher-tagged collider before every frame, and the four tread dust states are compared as a
 * single pattern.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Mech;

// The machines players drive by standing on floor buttons or pulling a plunger.
public class MachineTests
{
    static BayonVehicleButton Button(string name, Transform parent)
    {
        BayonVehicleButton b = Add<BayonVehicleButton>(name, parent);
        b.button = Obj("Cap", b.transform);
        // The cap starts at Out, at the button's origin; In is 0.1 below, where the cap rests
        // while pressed.
        b.inpos = Obj("In", b.transform, Vector3.down * 0.1f).transform;
        b.outpos = Obj("Out", b.transform).transform;
        return b;
    }

    // A pusher standing in these buttons' triggers for some frames (the physics reports it each step).
    static void Stand(int frames, params BayonVehicleButton[] buttons)
    {
        // Each call makes a new Feet object and leaves it in the scene.
        Collider feet = Obj("Feet", null, Vector3.zero, "Pusher").AddComponent<Collider>();
        for (int i = 0; i < frames; i++)
        {
            // The stay message is resent before every frame; once it stops, the buttons release,
            // as seen after the idle frames in the first test.
            foreach (BayonVehicleButton b in buttons) b.SendMessage("OnTriggerStay", feet);
            PlayerLoop.RunFrame();
        }
    }

    static BayonVehicle Vehicle(bool jump) => Scene(() =>
    {
        BayonVehicle v = Add<BayonVehicle>("Vehicle");
        v.gameObject.AddComponent<Rigidbody>();
        v.springJoint = v.gameObject.AddComponent<SpringJoint>();
        v.useJumpPhysics = jump;
        v.leftTread = Obj("LeftTread", v.transform).AddComponent<Animation>();
        v.rightTread = Obj("RightTread", v.transform).AddComponent<Animation>();
        // Each of the four dust lists gets one particle system, which Dust reads at index 0.
        foreach (var list in new[] { v.leftForwardPS, v.leftBackwardPS, v.rightForwardPS, v.rightBackwardPS })
            list.Add(Add<ParticleSystem>("Dust", v.transform));
        v.forwardButton = Button("Forward", v.transform);
        v.backwardButton = Button("Back", v.transform);
        v.leftButton = Button("Left", v.transform);
        v.rightButton = Button("Right", v.transform);
        return v;
    });

    /// <summary>
    /// Tuple equality compares all four play states in order, so one call checks the whole pattern.
    /// </summary>
    static bool Dust(BayonVehicle v, bool leftForward, bool leftBack, bool rightForward, bool rightBack) =>
        (v.leftForwardPS[0].isPlaying, v.leftBackwardPS[0].isPlaying, v.rightForwardPS[0].isPlaying, v.rightBackwardPS[0].isPlaying)
        == (leftForward, leftBack, rightForward, rightBack);

    // Standing on the vehicle's floor buttons presses them in; forward drives it, left turns it, with dust and motor.
    [Fact]
    public void VehicleDrivesFromItsFloorButtons()
    {
        using var game = new Game();
        Cam();
        BayonVehicle v = Vehicle(false);
        Rigidbody body = v.GetComponent<Rigidbody>();
        PlayerLoop.RunFrames(3);
        // The motor idles at 0.25 and rises to 0.5 while driving.
        Assert.Equal(0.25f, Loop(SoundEnum.MotorLoop1).volume);
        Stand(10, v.forwardButton);
        Assert.True(v.forwardButton.buttonPressed);
        Near(v.forwardButton.inpos.localPosition, v.forwardButton.button.transform.localPosition, 1e-4f);
        Assert.Single(Heard(SoundEnum.PhysicalButtonOn));
        // Of the 10 frames standing, nine add 20/60 to the z speed.
        Assert.Equal(9 * 20f / 60f, body.velocity.z, 3);
        Assert.True(Dust(v, true, false, true, false));
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, new[] { SoundEnum.MotorLoop1, SoundEnum.TiltRockLoop, SoundEnum.MotorLoop2 }.Select(s => Loop(s).volume));
        Stand(3, v.leftButton);
        // A left turn gives negative y spin: two of the three frames add 10/60 each, while the
        // dust shows the left tread backward and the right forward.
        Assert.Equal(-2 * 10f / 60f, body.angularVelocity.y, 3);
        Assert.True(Dust(v, false, true, true, false));
        PlayerLoop.RunFrames(10);
        Assert.False(v.leftButton.buttonPressed);
        Near(v.leftButton.outpos.localPosition, v.leftButton.button.transform.localPosition, 1e-4f);
        Assert.NotEmpty(Heard(SoundEnum.PhysicalButtonOff));
        Assert.True(Dust(v, false, false, false, false));
        Assert.Equal(0.25f, Loop(SoundEnum.MotorLoop1).volume);
        Assert.Empty(game.Problems);
    }

    // With the jump motor the vehicle has no drive in the air; on the ground its speed ramps up to moveSpeed.
    [Fact]
    public void JumpMotorDrivesOnlyOnTheGround()
    {
        using var game = new Game();
        Cam();
        BayonVehicle v = Vehicle(true);
        Rigidbody body = v.GetComponent<Rigidbody>();
        // In the air, holding forward and right for 6 frames leaves both velocity and spin at
        // zero.
        Stand(6, v.forwardButton, v.rightButton);
        PlayerLoop.RunFrames(2);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(Vector3.zero, body.angularVelocity);
        GameObject ground = Obj("Ground", null, Vector3.zero, "Terrain");
        Hit(v, ground);
        Stand(3, v.forwardButton);
        // (1000/60 + 20)/60 is the z speed after three frames on the ground; after the exit it is
        // unchanged, so in the air the speed neither grows nor drops, and no dust plays.
        Assert.Equal((1000f / 60f + 20f) / 60f, body.velocity.z, 3);
        v.SendMessage("OnCollisionExit", new Collision(ground));
        Stand(3, v.forwardButton);
        Assert.Equal((1000f / 60f + 20f) / 60f, body.velocity.z, 3);
        Assert.True(Dust(v, false, false, false, false));
        Assert.Empty(game.Problems);
    }

    // The crane moves on its buttons within bounds, its bars and ball following; the down button dips it and brings it back.
    [Fact]
    public void CraneMovesWithinBoundsAndDips()
    {
        using var game = new Game();
        Cam();
        CraneGameScript crane = Scene(() =>
        {
            CraneGameScript c = Add<CraneGameScript>("Crane");
            c.xBar = Obj("XBar", c.transform); c.zBar = Obj("ZBar", c.transform); c.sphere = Obj("Ball", c.transform);
            c.craneMover = Obj("Mover", c.transform).AddComponent<Rigidbody>();
            c.craneMover.isKinematic = true;
            c.forwardButton = Button("Forward", c.transform); c.backwardButton = Button("Back", c.transform);
            c.leftButton = Button("Left", c.transform); c.rightButton = Button("Right", c.transform);
            c.downButton = Button("Down", c.transform);
            // craneBounds of 0.5 caps the mover's x, which the longer left press below reaches.
            c.craneBounds = 0.5f;
            return c;
        });
        Stand(6, crane.leftButton, crane.forwardButton);
        // Five of the six frames move at 4 per second: left drives +x and forward drives -z in the
        // crane's space.
        Assert.Equal(new Vector3(5 * 4f / 60f, 0f, -5 * 4f / 60f), crane.craneMover.transform.localPosition);
        // Two ServoLoop sources, ordered by pitch: the lower plays at 0.5 while the crane moves
        // and the higher is silent, and the two swap during the dip.
        Assert.Equal(new[] { 0.5f, 0f }, Heard(SoundEnum.ServoLoop).OrderBy(s => s.pitch).Select(s => s.volume));
        Stand(20, crane.leftButton);
        Assert.Equal(0.5f, crane.craneMover.transform.localPosition.x);
        Assert.Equal(0.5f, crane.xBar.transform.localPosition.x);
        Assert.Equal(crane.craneMover.transform.localPosition.z, crane.sphere.transform.localPosition.z);
        // A single frame on the down button starts a dip that runs by itself: about 3 down after
        // 72 frames, then back at 0 within 300 more.
        Stand(1, crane.downButton);
        PlayerLoop.RunFrames(72);
        Assert.InRange(crane.craneMover.transform.localPosition.y, -3.1f, -2.9f);
        Assert.Equal(new[] { 0f, 0.5f }, Heard(SoundEnum.ServoLoop).OrderBy(s => s.pitch).Select(s => s.volume));
        PlayerLoop.RunFrames(300);
        Assert.Equal(0f, crane.craneMover.transform.localPosition.y);
        Assert.Empty(game.Problems);
    }

    // The plunger guy pulls the plunger back with the piece; pushing up past 3 units launches the piece.
    [Fact]
    public void PlungerLaunchesThePieceByItsPull()
    {
        using var game = new Game();
        GameCamera cam = Cam();
        PinballPlunger plunger = Scene(() =>
        {
            PinballPlunger p = Add<PinballPlunger>("Plunger", null, Vector3.forward);
            p.plungerGuys.Add(Humanoid<PlungerGuy>(Vector3.zero));
            p.pullGuy = p.plungerGuys[0].gameObject;
            // The piece starts 1 in front of the plunger at z 1; pull is 1 minus the plunger's z,
            // and the piece follows at 2 minus pull.
            p.pushedPiece = Obj("Piece", null, Vector3.forward * 2f).AddComponent<Rigidbody>();
            p.column = Obj("Column", p.transform);
            return p;
        });
        PlungerGuy guy = plunger.plungerGuys[0];
        guy.Initialize(ControllerID.Any, cam.gameObject);
        Hold(KeyCode.S, 60);
        float pull = 1f - plunger.transform.position.z;
        Assert.True(pull > 0.9f && pull < 3f, "pulled " + pull);
        Assert.Equal(2f - pull, plunger.pushedPiece.transform.position.z, 3);
        Assert.Equal(0.5f, Loop(SoundEnum.MetalGroan).volume);
        // W after a pull under 3 units does not launch, so the guy stays enabled.
        Hold(KeyCode.W, 3);
        Assert.True(guy.enabled);
        // Another 100 frames of S take the pull past 3; W then launches, disables the guy and
        // returns the plunger to z 1, giving the piece a z speed of about 50 × pull / 9 with 0.06
        // of slack.
        Hold(KeyCode.S, 100);
        pull = 1f - plunger.transform.position.z;
        Hold(KeyCode.W, 20);
        Assert.False(guy.enabled);
        Assert.NotEmpty(Heard(SoundEnum.PinballLaunch));
        Assert.Equal(1f, plunger.transform.position.z, 3);
        Assert.True(pull > 3f);
        Assert.InRange(plunger.pushedPiece.velocity.z, 50f * pull / 9f, 50f * (pull + 0.06f) / 9f);
        Assert.Empty(game.Problems);
    }
}
