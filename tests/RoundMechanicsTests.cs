using System.Linq;
using UnityEngine;
using Xunit;
using static Mech;

// The mechanics that need a running round of a match (LevelScene's level, single player on the keyboard).
public class RoundMechanicsTests
{
    // The hat, team colour and skin chosen at ready-up dress the round's pushers; the left pusher's hat is off in even rounds.
    [Fact]
    public void ReadyUpChoicesDressTheRoundPushers()
    {
        using var game = new Game();
        RoundInstance round = Match(KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow);
        DefaultPlayerCustomizationSetting chosen = round.levelDefinition.customizationGroup.GetCurrentSetting();
        HatID hat = chosen.hatID;
        Assert.NotEqual(HatID.NullHat, hat);
        Assert.NotEqual(TeamColor.White, chosen.teamColor);
        HumanoidPusher first = round.Pusher(), second = Round(1).Pusher();
        Assert.Equal("MF_character_woman01_prop_" + hat + "(Clone)", first.animator.hat.name);
        Assert.Equal("MF_character_woman01_prop_NullHat(Clone)", second.animator.hat.name);
        Material clothes = first.animator.characterMesh.material;
        Assert.Equal(chosen.teamColor.ToString(), clothes.GetTexture("_DetailAlbedoMap").name);
        Assert.Equal("LittleLady_" + first.mySkinTone, clothes.GetTexture("_MainTex").name);
        Assert.Empty(game.Problems);
    }

    // From round 2 the movement hint shows after 5 s without stick input, the lock hint after 5 s of a still pushed object near its target.
    [Fact]
    public void IdleHintsAppearFromRoundTwo()
    {
        using var game = new Game();
        Match();
        NextRound();
        RoundInstance round = Round(1);
        Pushed pushed = round.activePushedObject;
        pushed.myRigidBody.velocity = new Vector3(0f, 0f, 3f);
        PlayerLoop.RunFrames(60);
        pushed.myRigidBody.velocity = Vector3.zero;
        PlayerLoop.RunFrames(180);
        Assert.Empty(Object.FindObjectsOfType<CharacterMovementTutorial>());
        Assert.Empty(Object.FindObjectsOfType<PushedLockTutorial>());
        PlayerLoop.RunFrames(130);
        Assert.NotNull(round.Pusher().GetComponentInChildren<CharacterMovementTutorial>());
        Assert.NotNull(pushed.GetComponentInChildren<PushedLockTutorial>());
        Assert.Empty(game.Problems);
    }

    // The pushed object thuds on landing, scrapes by speed on the ground, throws dust on hard hits, and freezing on contact ends the round.
    [Fact]
    public void PushedSoundsDustAndFreezeOnContact()
    {
        using var game = new Game();
        RoundInstance round = Match();
        Pushed pushed = round.activePushedObject;
        GameObject ground = Obj("Ground", null, Vector3.zero, "Terrain");
        Hit(pushed, ground, Vector3.up * 1.5f);
        Assert.Equal(new[] { 0.5f }, Heard(pushed.collisionSounds).Select(s => s.volume));
        Hit(pushed, ground, Vector3.up * 1.5f);
        Assert.Single(Heard(pushed.collisionSounds));
        pushed.myRigidBody.velocity = new Vector3(0f, 0f, 1.75f);
        PlayerLoop.RunFrames(10);
        Assert.Equal(0.375f, Loop(SoundEnum.RockScrape2).volume, 3);
        ParticleSystem dust = round.levelDefinition.impactPSPool.particleSystems[0];
        Assert.False(dust.isPlaying);
        pushed.SendMessage("OnCollisionEnter", new Collision(Obj("Stone", null, Vector3.zero, "Pushed"), Vector3.up * 3f, new ContactPoint(new Vector3(1f, 2f, 3f), Vector3.up)));
        Assert.True(dust.isPlaying);
        Assert.Equal(new Vector3(1f, 2f, 3f), dust.transform.position);
        pushed.freezeOnContact = true;
        Hit(pushed, Obj("Post", null, Vector3.zero, "Post"));
        Assert.True(pushed.HasFrozen());
        Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "round ended", 600);
        Assert.True(pushed.myRigidBody.isKinematic);
        Assert.Empty(game.Problems);
    }

    // A kill collider, a kill trigger and a glider's tornado trap put a pusher out of play; the tornado throws it up.
    [Theory]
    [InlineData(typeof(PusherKillerCollider))]
    [InlineData(typeof(PusherKillerTrigger))]
    [InlineData(typeof(GliderTornadoTrap))]
    public void HazardKillsPusher(System.Type killer)
    {
        using var game = new Game();
        HumanoidPusher pusher = Match().Pusher();
        pusher.gameObject.AddComponent<Collider>();
        pusher.gameObject.tag = "Pusher";
        Input.SetKey(KeyCode.W, true);
        PlayerLoop.RunFrames(3);
        Assert.True(Speed(pusher) > 0f);
        Component hazard = Obj("Hazard", null, pusher.transform.position).AddComponent(killer);
        if (killer == typeof(PusherKillerCollider)) Hit(hazard, pusher.gameObject);
        else hazard.SendMessage("OnTriggerEnter", pusher.GetComponent<Collider>());
        Vector3 thrown = pusher.myRigidBody.velocity;
        PlayerLoop.RunFrames(3);
        Input.SetKey(KeyCode.W, false);
        Assert.False(pusher.enabled);
        Assert.Equal(0f, Speed(pusher));
        Assert.Equal(thrown, pusher.myRigidBody.velocity);
        if (killer == typeof(GliderTornadoTrap)) Assert.True(thrown.y >= 5f && pusher.myRigidBody.constraints == RigidbodyConstraints.None);
        Assert.Empty(game.Problems);
    }

    // Round 1 shows the movement, push and lock hints; each fades away once its player has done it.
    [Fact]
    public void TutorialsShowThenHideOnceDone()
    {
        using var game = new Game();
        RoundInstance round = Match();
        Pushed pushed = round.activePushedObject;
        CharacterMovementTutorial move = round.Pusher().GetComponentInChildren<CharacterMovementTutorial>();
        PushedPushTutorial push = pushed.GetComponentInChildren<PushedPushTutorial>();
        Assert.Equal("keyboardWASD", move.controlImage.sprite.name);
        Assert.Equal("", move.characterName.text);
        Assert.Null(pushed.GetComponentInChildren<PushedLockTutorial>());
        Hold(KeyCode.W, 2);
        PlayerLoop.RunFrames(30);
        Assert.True(move.controlImage.color.a < 0.6f);
        PlayerLoop.RunFrames(40);
        Assert.True(move == null);
        pushed.myRigidBody.velocity = new Vector3(0f, 0f, 3f);
        PlayerLoop.RunFrames(100);
        pushed.myRigidBody.velocity = Vector3.zero;
        PushedLockTutorial lockHint = pushed.GetComponentInChildren<PushedLockTutorial>();
        Assert.Equal("keyboardSpace", lockHint.controlImage.sprite.name);
        PlayerLoop.RunFrames(70);
        Assert.True(push == null);
        Hold(KeyCode.Space, 2);
        PlayerLoop.RunFrames(70);
        Assert.True(lockHint == null);
        Assert.Empty(game.Problems);
    }
}
