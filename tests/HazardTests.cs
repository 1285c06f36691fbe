/*
 * Builds each hazard or helper script from bare objects and drives it with simulated hits, trigger
 * messages and fixed runs of frames. It then checks positions, velocities, particle states and the
 * sounds heard. Expected numbers combine frame counts with per-second rates divided by 60, so each
 * assertion depends on exactly how many frames ran before it. Every test opens a Game with a using
 * declaration and ends by requiring its Problems list to be empty, so any problem recorded during
 * the run fails the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Mech;

// Hazards, and the force helpers and cues of the levels.
public class HazardTests
{
    // The swinging axe clangs and throws sparks when it hits a pusher, at most once per half second.
    [Fact]
    public void SwingingAxeHitsOncePerHalfSecond()
    {
        using var game = new Game();
        Cam();
        SwingAxeScript axe = Add<SwingAxeScript>("Axe");
        axe.collisionSound = new[] { SoundEnum.StoneHit2 };
        axe.psPool = Add<PSPool>("Sparks");
        axe.psPool.particleSystems.Add(Add<ParticleSystem>("Spark"));
        // The wall has no tag, and no clang may follow, so only tagged bodies count as targets.
        Hit(axe, Obj("Wall"));
        Assert.Empty(Heard(SoundEnum.StoneHit2));
        GameObject man = Obj("Man", null, Vector3.up, "Pusher");
        // Two hits in the same frame: the second falls inside the half-second window, so exactly
        // one clang is expected.
        Hit(axe, man);
        Hit(axe, man);
        Assert.Single(Heard(SoundEnum.StoneHit2));
        Assert.True(axe.psPool.particleSystems[0].isPlaying);
        // 31 frames of 1/60 s is about 0.517 s, just past the half second, so the next hit may
        // sound again; a Pushed-tagged body counts as a target just as a Pusher does.
        PlayerLoop.RunFrames(31);
        Hit(axe, Obj("Moai", null, Vector3.zero, "Pushed"));
        Assert.Equal(2, Heard(SoundEnum.StoneHit2).Length);
        Assert.Empty(game.Problems);
    }

    // The boulder spawner swings its arm, slides a new boulder into place and lets it roll; boulders reaching it are removed.
    [Fact]
    public void BoulderSpawnerRollsOutBouldersAndTakesThemBack()
    {
        using var game = new Game();
        Cam();
        // The template is the spawner's prefab; spawned boulders are then looked up under
        // garbageCan by their BoulderScript.
        GameObject template = Obj("Boulder", null, Vector3.down * 100f, "Boulder");
        template.AddComponent<Rigidbody>();
        template.AddComponent<Collider>();
        Add<BoulderScript>(template);
        ColosseumBoulderSpawner spawner = Scene(() =>
        {
            ColosseumBoulderSpawner s = Add<ColosseumBoulderSpawner>("Spawner");
            s.boulderPrefab = template;
            s.garbageCan = Obj("Garbage").transform;
            s.psPool = Add<PSPool>("Dust");
            s.psPool.particleSystems.Add(Add<ParticleSystem>("Puff"));
            BoulderSpawnerGroup g = Add<BoulderSpawnerGroup>("Door", s.transform);
            g.pivot = Obj("Arm", g.transform).transform;
            g.spwanStart = Obj("Start", g.transform, new Vector3(0f, 5f, 0f)).transform;
            // Start is 5 up and End 5 forward of the door; with the door and spawner at the
            // origin, a finished slide leaves the boulder at world (0, 0, 5).
            g.spawnEnd = Obj("End", g.transform, new Vector3(0f, 0f, 5f)).transform;
            s.boulderSpawnPositions.Add(g);
            return s;
        });
        // After 32 frames the new boulder waits under garbageCan, kinematic and sharing the
        // spawner's dust pool, and the arm has turned away from identity.
        PlayerLoop.RunFrames(32);
        BoulderScript boulder = spawner.garbageCan.GetComponentInChildren<BoulderScript>();
        Assert.True(boulder.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(spawner.psPool, boulder.psPool);
        Assert.True(spawner.boulderSpawnPositions[0].pivot.localRotation != Quaternion.identity);
        // Another 32 frames finish the slide: the boulder sits exactly at End and is no longer
        // kinematic, so physics can roll it.
        PlayerLoop.RunFrames(32);
        Assert.Equal(new Vector3(0f, 0f, 5f), boulder.transform.position);
        Assert.False(boulder.GetComponent<Rigidbody>().isKinematic);
        // The trigger message stands for a boulder rolling back into the spawner; one frame later
        // it must be gone and the dust playing.
        spawner.SendMessage("OnTriggerEnter", boulder.GetComponent<Collider>());
        PlayerLoop.RunFrame();
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still held.
        Assert.True(boulder == null);
        Assert.True(spawner.psPool.particleSystems[0].isPlaying);
        PlayerLoop.RunFrames(32);
        GameObject man = Obj("Man", null, Vector3.zero, "Pusher");
        man.AddComponent<Rigidbody>();
        // A moving Pusher hits the next boulder while it is still sliding in; 64 frames later a
        // boulder must again be waiting, so the spawner recovers after losing one mid-slide.
        Hit(spawner.garbageCan.GetComponentInChildren<BoulderScript>(), man); // shattered while sliding in
        PlayerLoop.RunFrames(64);
        Assert.NotNull(spawner.garbageCan.GetComponentInChildren<BoulderScript>());
        Assert.Empty(game.Problems);
    }

    // A boulder shatters with a crumble when a moving pusher or pushed body hits it, not on fixed or other bodies.
    [Fact]
    public void BoulderShattersOnMovingPlayersOnly()
    {
        using var game = new Game();
        Cam();
        BoulderScript boulder = Add<BoulderScript>("Boulder");
        // Body builds a tagged object with a Rigidbody whose kinematic flag is chosen, so each hit
        // below varies one condition.
        GameObject Body(string tag, bool kinematic) { GameObject go = Obj(tag, null, Vector3.zero, tag); go.AddComponent<Rigidbody>().isKinematic = kinematic; return go; }
        // No Rigidbody, a kinematic Pusher and a moving Terrain body each fail one condition, so
        // none of these three hits may shatter the boulder.
        Hit(boulder, Obj("Pusher", null, Vector3.zero, "Pusher"));
        Hit(boulder, Body("Pusher", true));
        Hit(boulder, Body("Terrain", false));
        // Unity completes Destroy at the end of the frame, so a frame runs before each null check.
        PlayerLoop.RunFrame();
        Assert.True(boulder != null);
        Hit(boulder, Body("Pushed", false));
        PlayerLoop.RunFrame();
        Assert.True(boulder == null);
        Assert.NotEmpty(Heard(SoundEnum.ShortCrumble1, SoundEnum.ShortCrumble2, SoundEnum.ShortCrumble3));
        Assert.Empty(game.Problems);
    }

    // The pyramid mummy rises when the pushed object comes near, walks at it, pushes for pushTime, backs off and vanishes.
    [Fact]
    public void MummyRisesPushesAndVanishes()
    {
        using var game = new Game();
        Cam();
        // The moai starts 20 from the origin, beyond activationDistacne of 10, so the mummy stays
        // hidden and kinematic at first.
        GameObject moai = Obj("Moai", null, new Vector3(0f, 0f, 20f), "Pushed");
        PyramidMummy mummy = Scene(() =>
        {
            PyramidMummy m = Add<PyramidMummy>("Mummy");
            m.myRigidBody = m.gameObject.AddComponent<Rigidbody>();
            m.gameObject.AddComponent<Collider>();
            m.animator = Obj("Model", m.transform).AddComponent<Animator>();
            m.pushedTarget = moai;
            m.activationDistacne = 10f;
            m.appearPS = Add<ParticleSystem>("Appear", m.transform);
            m.disappearPS = Add<ParticleSystem>("Vanish", m.transform);
            m.pushTime = 0.5f; m.avoidTime = 0.25f;
            return m;
        });
        Assert.False(mummy.animator.gameObject.activeSelf || mummy.GetComponent<Collider>().enabled);
        PlayerLoop.RunFrames(5);
        Assert.True(mummy.myRigidBody.isKinematic);
        // At 9 the moai is inside the 10-unit distance, and three frames are enough for the mummy
        // to rise.
        moai.transform.position = new Vector3(0f, 0f, 9f);
        PlayerLoop.RunFrames(3);
        Assert.True(mummy.animator.gameObject.activeSelf && mummy.GetComponent<Collider>().enabled && mummy.appearPS.isPlaying);
        Assert.NotEmpty(Heard(SoundEnum.MagicExplosion));
        // Three frames of 1/60 s, each adding 5 per second, so the mummy is already walking toward
        // the moai along z.
        Assert.Equal(3 * 5f / 60f, mummy.myRigidBody.velocity.z, 3);
        // The stay message is sent once per frame for 32 frames, about 0.53 s, which is past
        // pushTime of 0.5, so the push ends and the outro plays.
        for (int i = 0; i < 32; i++) { mummy.SendMessage("OnCollisionStay", new Collision(moai)); PlayerLoop.RunFrame(); }
        Assert.NotEmpty(Heard(SoundEnum.MummyOutro));
        float pushed = mummy.myRigidBody.velocity.z;
        PlayerLoop.RunFrames(5);
        // Backing off shows as the z velocity falling below its pushing value.
        Assert.True(mummy.myRigidBody.velocity.z < pushed);
        // 17 frames in all, about 0.28 s, exceed avoidTime of 0.25, after which the mummy hides
        // again, turns kinematic and plays its vanish particles.
        PlayerLoop.RunFrames(12);
        Assert.False(mummy.animator.gameObject.activeSelf || mummy.GetComponent<Collider>().enabled);
        Assert.True(mummy.myRigidBody.isKinematic && mummy.disappearPS.isPlaying);
        Assert.Empty(game.Problems);
    }

    // The water gun sprays along its right, marking where it hits and pushing a pushed body there.
    [Fact]
    public void WaterGunPushesThePushedItHits()
    {
        using var game = new Game();
        Cam();
        Watergun gun = Scene(() => { Watergun w = Add<Watergun>("Gun"); w.targetTarget = Obj("Splash"); return w; });
        // The moai sits 10 units along +x, which is the gun's right at the default rotation; its
        // face collider carries the Pushed tag.
        Rigidbody moai = Obj("Moai", null, new Vector3(10f, 0f, 0f)).AddComponent<Rigidbody>();
        Collider face = Add<Collider>("Face", moai.transform, Vector3.zero, "Pushed");
        PlayerLoop.RunFrames(3);
        // The splash mark lands half a unit short of the moai's centre, at x 9.5 within 0.05.
        Near(new Vector3(9.5f, 0f, 0f), gun.targetTarget.transform.position, 0.05f);
        // Three frames, each adding 100/3600 to the moai's x velocity.
        Assert.Equal(3 * 100f / 3600f, moai.velocity.x, 4);
        // Single picks the WindLoop source with pitch 3, and it fails if none or more than one
        // match.
        AudioSource sprayed = Heard(SoundEnum.WindLoop).Single(s => s.pitch == 3f);
        Assert.Equal(0.15f, sprayed.volume);
        // With the face disabled nothing is hit, so the mark moves to the full reach at x 25 and
        // the spray falls silent.
        face.enabled = false;
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(25f, 0f, 0f), gun.targetTarget.transform.position);
        Assert.Equal(0f, sprayed.volume);
        Assert.Empty(game.Problems);
    }

    // A plinko pin wobbles and bounces louder the harder it is hit.
    [Fact]
    public void PlinkoPinBouncesByImpact()
    {
        using var game = new Game();
        Cam();
        PlinkoPin pin = Add<PlinkoPin>("Pin");
        // The Wiggler sits on a child; one frame runs before the hit, after which pin.wiggler must
        // be set for the wiggling check.
        Add<Wiggler>("Top", pin.transform);
        PlayerLoop.RunFrame();
        // An impact of 5 is heard at 0.25 and one of 20 at 1, so loudness grows with the impact.
        Hit(pin, Obj("Ball"), new Vector3(0f, 5f, 0f));
        Assert.True(pin.wiggler.wiggling);
        // Exactly one bounce source at 0.25 is expected, whichever of the three variants plays.
        Assert.Equal(new[] { 0.25f }, Heard(SoundEnum.Bounce1, SoundEnum.Bounce2, SoundEnum.Bounce3).Select(s => s.volume));
        Hit(pin, Obj("Ball"), new Vector3(0f, 20f, 0f));
        Assert.Contains(1f, Heard(SoundEnum.Bounce1, SoundEnum.Bounce2, SoundEnum.Bounce3).Select(s => s.volume));
        Assert.Empty(game.Problems);
    }

    // Upward forces lift a body; the hoverboard's only when it is tipped (full at 60 degrees).
    [Theory]
    [InlineData(false, 0f, 1f)]
    [InlineData(true, 0f, 0f)]
    [InlineData(true, 30f, 0.5f)]
    public void UpwardForceLifts(bool hoverboard, float tilt, float share)
    {
        using var game = new Game();
        Rigidbody body = Obj("Board").AddComponent<Rigidbody>();
        body.transform.rotation = Quaternion.Euler(tilt, 0f, 0f);
        if (hoverboard) Add<HoverboardUpwardForce>(body.gameObject).myRigidbody = body;
        else Add<GeneralUpwardForce>(body.gameObject).myRigidbody = body;
        PlayerLoop.RunFrames(2);
        // Each frame at full share adds 100/3600 to y. An untipped hoverboard gets share 0; at 30
        // degrees it gets 0.5, half the full share it reaches at 60.
        Assert.Equal(2 * share * 100f / 3600f, body.velocity.y, 5);
        Assert.Empty(game.Problems);
    }

    // The speed limit caps horizontal speed, keeping the fall, or the whole speed with limitY.
    [Theory]
    [InlineData(false, 120f, -50f, 160f, 60f, -50f, 80f)]
    [InlineData(false, 0f, -200f, 0f, 0f, -200f, 0f)]
    [InlineData(true, 0f, -200f, 0f, 0f, -100f, 0f)]
    public void SpeedLimitCapsVelocity(bool limitY, float x, float y, float z, float ex, float ey, float ez)
    {
        using var game = new Game();
        Rigidbody body = Obj("Ball").AddComponent<Rigidbody>();
        Add<RigidBodySpeedLimit>(body.gameObject).limitY = limitY;
        // Row one: horizontal (120, 160) has length 200 and scales to 100, giving (60, 80) with y
        // -50 kept. Row two: a pure fall of -200 passes untouched. Row three: with limitY the
        // whole speed caps at 100, so -200 becomes -100.
        body.velocity = new Vector3(x, y, z);
        PlayerLoop.RunFrame();
        Near(new Vector3(ex, ey, ez), body.velocity, 1e-3f);
        Assert.Empty(game.Problems);
    }

    // The guide triangle fades out as the pushed object gets farther ahead of it.
    [Theory]
    [InlineData(1f, 1f)]
    [InlineData(8.5f, 0.5f)]
    [InlineData(20f, 0f)]
    public void GuideTriangleFadesWithDistance(float gap, float alpha)
    {
        using var game = new Game();
        MovingTriangleScript triangle = Add<MovingTriangleScript>("Triangle");
        triangle.myRenderer = triangle.gameObject.AddComponent<MeshRenderer>();
        // The moai is 3 across and gap ahead along z; gap 1 is fully opaque, 8.5 half faded and 20
        // fully faded.
        triangle.pushedObject = Obj("Moai", null, new Vector3(3f, 0f, gap));
        PlayerLoop.RunFrame();
        Assert.Equal(alpha, triangle.myRenderer.material.color.a, 4);
        Assert.Empty(game.Problems);
    }

    // Fireworks go off, once, when the pushed object enters their trigger.
    [Fact]
    public void FireworksFireOnceForThePushed()
    {
        using var game = new Game();
        Cam();
        BayonFireworks fireworks = Add<BayonFireworks>("Fireworks");
        fireworks.playSound = true;
        fireworks.fireworks.Add(Add<ParticleSystem>("Rocket", fireworks.transform));
        // A Pusher entering the trigger must not set the fireworks off; only the Pushed tag does.
        fireworks.SendMessage("OnTriggerEnter", Obj("Man", null, Vector3.zero, "Pusher").AddComponent<Collider>());
        Assert.False(fireworks.fireworks[0].isPlaying);
        Collider moai = Obj("Moai", null, Vector3.zero, "Pushed").AddComponent<Collider>();
        fireworks.SendMessage("OnTriggerEnter", moai);
        // The moai enters twice but only one Fireworks sound may be heard, so the show fires once.
        fireworks.SendMessage("OnTriggerEnter", moai);
        Assert.True(fireworks.fireworks[0].isPlaying);
        Assert.Single(Heard(SoundEnum.Fireworks));
        Assert.Empty(game.Problems);
    }

    // An auto-destroy object stops its particles after its time, goes once they have died out and leaves its remains behind.
    [Fact]
    public void AutoDestroyWaitsForParticlesThenLeavesRemains()
    {
        using var game = new Game();
        // The remains template sits 50 below the origin; its clone must appear at the smoke's
        // position (1, 2, 3) under Unity's "(Clone)" name.
        GameObject remains = Obj("Remains", null, Vector3.down * 50f);
        bool told = false;
        AutoDestroyObject smoke = Scene(() =>
        {
            AutoDestroyObject a = Add<AutoDestroyObject>("Smoke", null, new Vector3(1f, 2f, 3f));
            a.destroyTime = 0.5f;
            a.spawnGameObjectOnDestroy = remains;
            a.rampDownPS.Add(Add<ParticleSystem>("Puff", a.transform));
            // Particles live 0.5 s, so once emission stops at destroyTime, the ones already alive
            // need about another 0.5 s to die out.
            a.rampDownPS[0].startLifetime = 0.5f;
            a.rampDownPS[0].Play();
            // The callback flips told, proving the delegate ran when the object went.
            a.destroyObjectCall = () => told = true;
            return a;
        });
        ParticleSystem puff = smoke.rampDownPS[0];
        // 32 frames, about 0.53 s, pass destroyTime: the puff has stopped, but the object waits
        // for its particles.
        PlayerLoop.RunFrames(32);
        Assert.False(puff.isPlaying);
        Assert.True(smoke != null);
        // Another 32 frames let the last particles expire, so the object is destroyed and the
        // callback has run.
        PlayerLoop.RunFrames(32);
        Assert.True(smoke == null && told);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Remains(Clone)" && t.position == new Vector3(1f, 2f, 3f));
        Assert.Empty(game.Problems);
    }
}
