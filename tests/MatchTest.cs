/*
 * Drives whole matches through menus and rounds with simulated keyboard and pad input, stepping
 * frames with PlayerLoop and waiting on conditions through Game.RunUntil. Match holds the shared
 * steps: joining, readying up, starting a level, playing a round to the scoreboard, and playing to
 * the end screen. Each step waits for the state the next step needs, so they can be chained.
 * MatchTest covers single player, split-screen versus, co-op, ready-up customisation, how rounds
 * end, scoring, end-screen unlocks and saving, pausing, and the after-game choices. Every test
 * ends by asserting the Game recorded no problems.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Test helper: players join, ready up and play rounds as players do. Player 0 uses the keyboard
// (A = Space), player n uses pad n (A = Action1).
public static class Match
{
    public static MultiplayerController Players => MultiplayerController.instance;
    /// <summary>
    /// Player indices 0..count-1, in the form Hold and PressA take them.
    /// </summary>
    public static int[] All => Enumerable.Range(0, Players.GetRegisteredPlayerCount()).ToArray();
    /// <summary>
    /// Ordering by name keeps a stable order between calls; the versus test relies on index p being
    /// player p's controller.
    /// </summary>
    public static RoundController[] Controllers => Object.FindObjectsOfType<RoundController>().OrderBy(c => c.name).ToArray();
    /// <summary>
    /// Unity's FindObjectsOfType returns only active objects by default.
    /// </summary>
    public static IEnumerable<T> Find<T>() where T : Object => Object.FindObjectsOfType<T>();

    /// <summary>
    /// The key or pad control stays in that state until changed, and nothing reads it until frames
    /// run.
    /// </summary>
    public static void Hold(bool down, params int[] players)
    {
        foreach (int p in players)
            if (p == 0) Input.SetKey(KeyCode.Space, down);
            else Game.Pad(p).SetControl(InputControlType.Action1, down ? 1f : 0f);
    }

    /// <summary>
    /// After release, two more frames run so the game sees the key go up before the next step. The
    /// 62-frame presses used by callers exceed the 60-frame versus lock-in.
    /// </summary>
    public static void PressA(int frames, params int[] players)
    {
        Hold(true, players);
        PlayerLoop.RunFrames(frames);
        Hold(false, players);
        PlayerLoop.RunFrames(2);
    }

    // As AddPlayerPopUp pairs the device that pressed its button and TextEntryPopUp registers the name.
    public static void Join(params string[] names)
    {
        foreach (string name in names)
        {
            // The count before adding is the new player's index, so the first name gets the
            // keyboard and the nth gets pad n.
            int p = Players.GetRegisteredPlayerCount();
            // A is held for one frame so LookForController finds the pressing device. It is
            // released before AddPlayer so the press does not carry into the next step.
            Hold(true, p);
            PlayerLoop.RunFrame();
            ControllerID id = ControllerInputManager.instance.LookForController();
            Hold(false, p);
            Players.AddPlayer(name, id);
        }
    }

    // Title (if shown) -> Versus or Co-op -> Add Player for each name (join, type it, submit) -> Start -> the
    // first level (Stonehenge) -> Play.
    public static void JoinByMenus(bool coop, params string[] names)
    {
        // The title screen is passed only when it is in front, with 30 frames to let the next menu
        // appear.
        if (Game.Front is MainMenuBaseScript) Game.Press(KeyCode.Return, after: 30);
        Game.Press(KeyCode.DownArrow);
        // One Down selects Versus; a second Down selects Co-op.
        if (coop) Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return, after: 30);
        for (int p = 0; p < names.Length; p++)
        {
            // Player 0 confirms with Return and others with their pad's Action1. The lambda
            // captures the loop variable, but it is called within the same pass, so it sees that
            // pass's p.
            System.Action start = () => { if (p == 0) Game.Press(KeyCode.Return); else Game.Press(p, InputControlType.Action1); };
            // Return opens Add Player; the first start() pairs the device, Type enters the name,
            // and the second start() submits it.
            Game.Press(KeyCode.Return);
            start();
            Game.Type(names[p]);
            start();
        }
        // When the selection is still on Add, Down moves it to Start.
        if (Game.Selected == "Add") Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return, after: 30);
        Game.Press(KeyCode.Return, after: 30);
        Game.Press(KeyCode.Return);
    }

    public static InGameReadyUp[] ReadyUps()
    {
        InGameReadyUp[] menus = null;
        // The null checks cover a UI that is not built yet; DummyReady cells are left out. The
        // wait ends only when there is one menu per registered player and each shows a name and is
        // active.
        Game.RunUntil(() => (menus = MenuSystem.instance.GetInGameUIBase()?.activeReadyMenus?.Values.Where(m => !(m is DummyReady)).ToArray())?.Length
            == Players.GetRegisteredPlayerCount() && menus.All(m => m.playerNameText.text != "" && m.gameObject.activeInHierarchy), "ready-up");
        // The array is the one from the last passing check.
        return menus;
    }

    public static void StartLevel(LevelNames level, int rounds, params string[] names)
    {
        LevelScene.Register(level, rounds);
        Join(names);
        GameController.instance.EnterLevel(level);
        ReadyUps();
        // A one-frame press by every player readies them all.
        PressA(1, All);
    }

    // Versus puts player i's copy of the level in quadrant i.
    public static LevelDefinition Level(int player) => Find<LevelDefinition>().Single(l =>
        l.transform.position == new Vector3(player % 2 == 0 ? -520f : 520f, 0f, player < 2 ? -520f : 520f));

    public static void WaitInRound() =>
        Game.RunUntil(() => Controllers.Length > 0 && Controllers.All(c => c.GetCurrentRoundState() == RoundState.InRound), "round running");

    // Shoves each round controller's pushed object to rest the given distance from its target
    // (physics is not simulated: it gets the velocity a push would), then all hold A until the
    // scoreboard shows.
    public static void PlayRound(params float[] rest)
    {
        WaitInRound();
        // Bodies follow Controllers order, so rest[i] is player i's distance; rest needs a value
        // for every controller.
        Rigidbody[] bodies = Controllers.Select(c => c.currentRound.activePushedObject.myRigidBody).ToArray();
        for (int i = 0; i < bodies.Length; i++) bodies[i].velocity = new Vector3(0f, 0f, -LevelScene.PushedOffset.z - rest[i]);
        PlayerLoop.RunFrames(60);
        // Zeroing the velocity keeps the object still while A is held.
        foreach (Rigidbody body in bodies) body.velocity = Vector3.zero;
        // Holding for 62 frames exceeds the one-second lock-in.
        PressA(62, All);
        Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard");
    }

    // Plays the rounds left, with Continue after each, and returns the end screen.
    public static EndGameMenu PlayToEnd(params float[] rest)
    {
        // The loop runs until controller 0 is on round 10 with its scoreboard up. A scoreboard
        // still showing is dismissed with Return before the next round is played.
        while (Controllers[0].roundNumber < 10 || !MenuSystem.instance.ScoreboardActive())
        {
            if (MenuSystem.instance.ScoreboardActive()) Game.Press(KeyCode.Return);
            PlayRound(rest);
        }
        // Return leaves the last scoreboard; the end screen gets up to 600 frames to come to the
        // front.
        Game.Press(KeyCode.Return);
        EndGameMenu end = null;
        Game.RunUntil(() => (end = Game.Front as EndGameMenu) != null, "end screen", 600);
        return end;
    }

    /// <summary>
    /// Invariant culture keeps dots as decimal points, e.g. "0 0.5 0.5 0.5".
    /// </summary>
    public static string Text(Rect r) => string.Join(" ", new[] { r.x, r.y, r.width, r.height }.Select(f => f.ToString(CultureInfo.InvariantCulture)));
}

public class MatchTest
{
    // Single player from EnterLevel (name registered, ready-up) through ten rounds to the end screen.
    [Fact]
    public void SinglePlayerPlaysTenRoundsToTheEndScreen()
    {
        using var game = new Game();
        // No round count is given here, and the test later expects ten rounds.
        LevelScene.Register(LevelNames.Aqueduct);
        GameController.instance.EnterLevel(LevelNames.Aqueduct);
        InGameReadyUp readyUp = Match.ReadyUps().Single();
        // A level entered with no joined player gets the name "Player".
        Assert.Equal("Player", readyUp.playerNameText.text);
        Assert.Single(Match.Find<LevelDefinition>());
        Match.PressA(1, 0);
        Assert.Equal("Ready!", readyUp.readyButtonText.text);

        // A rest of 3 scores 65 each round. Ten rounds total 650, which the end screen shows as
        // "65.0" and the high-score table keeps as 650.
        EndGameMenu end = Match.PlayToEnd(3f);
        Assert.Equal(10, Match.Controllers.Single().roundNumber);
        EndGameScoreListItem item = end.scoreListParent.GetComponentsInChildren<EndGameScoreListItem>().Single();
        Assert.Equal(new[] { "Player", "65.0" }, new[] { item.nameText.text, item.scoreText.text });
        Assert.Equal(650, LevelModel.instance.allLevelInfo[LevelNames.Aqueduct].highScores[0].score);
        Assert.Empty(game.Problems);
    }

    // Split-screen versus, 2-4 players joined in the menus: a level copy, viewport and round controller each.
    [Theory]
    [InlineData("AB", "0 0 0.5 1|0.5 0 0.5 1")]
    [InlineData("ABC", "0 0.5 0.5 0.5|0.5 0.5 0.5 0.5|0 0 0.5 0.5")]
    [InlineData("ABCD", "0 0.5 0.5 0.5|0.5 0.5 0.5 0.5|0 0 0.5 0.5|0.5 0 0.5 0.5")]
    public void VersusGivesEachPlayerALevelAViewAndRounds(string names, string viewports)
    {
        using var game = new Game();
        LevelScene.Register(LevelNames.Stonehenge, 1);
        Match.JoinByMenus(false, names.Select(c => c.ToString()).ToArray());
        Assert.Equal(names.Select(c => c.ToString()), Match.ReadyUps().Select(m => m.playerNameText.text));
        Match.PressA(1, Match.All);
        Match.WaitInRound();
        RoundController[] controllers = Match.Controllers;
        Assert.Equal(names.Length, controllers.Length);
        for (int p = 0; p < names.Length; p++)
        {
            LevelDefinition level = Match.Level(p);
            // Each player's camera is the one closest to that player's copy of the level.
            GameCamera camera = Match.Find<GameCamera>().OrderBy(c => (c.transform.position - level.transform.position).sqrMagnitude).First();
            // Two players split side by side; three and four use quadrants with the top row (y
            // 0.5) first, and three leave the bottom-right empty.
            Assert.Equal(viewports.Split('|')[p], Match.Text(camera.camera.rect));
            Assert.Same(level, controllers[p].currentRound.levelDefinition);
            // Every pusher in player p's round answers to player p's controller.
            Assert.All(controllers[p].currentRound.activePusherObjects, pusher => Assert.Equal(Match.Players.registeredPlayers[p].playerControllerID, pusher.playerControls));
        }
        // Only player 0 holds A, so only the first controller ends its round.
        Match.PressA(62, 0);
        Assert.Equal(new[] { RoundState.EndRound }.Concat(Enumerable.Repeat(RoundState.InRound, names.Length - 1)), controllers.Select(c => c.GetCurrentRoundState()));
        Assert.Empty(game.Problems);
    }

    // Co-op, 2-4 players joined in the menus: one level and controller, co-op pusher rules, shared lock-in, co-op table.
    [Theory]
    [InlineData("AB", "B & A")]
    [InlineData("ABC", "C, B & A")]
    [InlineData("ABCD", "D, C, B & A")]
    public void CoopPlaysOneSharedLevel(string names, string team)
    {
        using var game = new Game();
        LevelScene.Register(LevelNames.Stonehenge);
        Match.JoinByMenus(true, names.Select(c => c.ToString()).ToArray());
        Assert.Equal(names.Length, Match.ReadyUps().Length);
        // During ready-up there is one camera per player; once the round starts a single
        // full-screen camera is left.
        Assert.Equal(names.Length, Match.Find<GameCamera>().Count());
        Match.PressA(1, Match.All);
        Match.WaitInRound();
        LevelDefinition level = Match.Find<LevelDefinition>().Single();
        Assert.Equal("0 0 1 1", Match.Text(Match.Find<GameCamera>().Single().camera.rect));
        Assert.Single(Match.Controllers);
        Assert.Single(MenuSystem.instance.GetInGameUIBase().activeUIs);
        IEnumerable<ControllerID> ids = Match.Players.registeredPlayers.Values.Select(p => p.playerControllerID).OrderBy(c => c);
        // Including inactive pushers, each round's pusher controls match all players' devices once
        // each; sorting both sides makes order not matter.
        Assert.All(level.rounds, r => Assert.Equal(ids, r.GetComponentsInChildren<Pusher>(true).Select(p => p.playerControls).OrderBy(c => c)));

        EndGameMenu end = Match.PlayToEnd(0f);
        EndGameScoreListItem item = end.scoreListParent.GetComponentsInChildren<EndGameScoreListItem>().Single();
        // The team name lists players in reverse join order, with commas and a final "&".
        Assert.Equal(new[] { team, "5.0" }, new[] { item.nameText.text, item.scoreText.text });
        LevelInfo info = LevelModel.instance.allLevelInfo[LevelNames.Stonehenge];
        // The total shown as "5.0" is saved as 50 in the co-op table, and the versus table stays
        // empty.
        Assert.Equal((team, 50), (info.coopHighScores.Single().name, info.coopHighScores.Single().score));
        Assert.Empty(info.highScores);
        Assert.Empty(game.Problems);
    }

    /// <summary>
    /// Strips the prop prefix and "(Clone)" from the hat name and appends the detail texture name,
    /// e.g. "headband Red".
    /// </summary>
    static string Look(HumanoidPusher h) => h.animator.hat.name.Replace("MF_character_woman01_prop_", "").Replace("(Clone)", "")
        + " " + h.animator.characterMesh.material.GetTexture("_DetailAlbedoMap").name;

    // Ready-up on keyboard and pad: hats skip locked ones, colours skip taken ones, the characters follow; Ready.
    [Fact]
    public void ReadyUpCyclesHatsAndColoursOnTheCharacters()
    {
        using var game = new Game();
        LevelScene.Register(LevelNames.Stonehenge, 1);
        Match.Join("A", "B");
        GameController.instance.EnterLevel(LevelNames.Stonehenge);
        InGameReadyUp[] menus = Match.ReadyUps();
        System.Func<string> shown = () => string.Join("|", menus.Select(m => m.hatText.text + " " + m.colorText.text));
        System.Func<int, string> character = p => Look(Match.Level(p).customizationGroup.characters[0]);
        Assert.Equal("None White|None Red", shown());
        Game.Press(KeyCode.UpArrow);
        Game.Press(KeyCode.RightArrow);
        Game.Press(1, InputControlType.DPadDown);
        Game.Press(1, InputControlType.DPadRight);
        // A's colour steps from White to Blue, passing B's Red; B's hat moves from None to Gem
        // Headband.
        Assert.Equal("None Blue|Gem Headband Red", shown());
        Assert.Equal(new[] { "NullHat Blue", "headband Red" }, new[] { character(0), character(1) });
        // With no stars, Gem Headband is the only hat after None, so a further step wraps back to
        // None.
        Game.Press(1, InputControlType.DPadRight);
        Assert.Equal("None Blue|None Red", shown());
        Game.Press(1, InputControlType.DPadLeft);
        Assert.Equal("None Blue|Gem Headband Red", shown());
        Game.Press(KeyCode.DownArrow);
        Game.Press(1, InputControlType.DPadUp);
        Match.PressA(1, 0);
        // Only A has readied, so B still shows "Ready?".
        Assert.Equal(new[] { "Ready!", "Ready?" }, menus.Select(m => m.readyButtonText.text));
        Match.PressA(1, 1);
        Match.WaitInRound();
        Assert.All(menus, m => Assert.False(m.gameObject.activeInHierarchy));
        // The chosen looks carry onto each player's left humanoid pusher in the first round.
        Assert.Equal(new[] { "NullHat Blue", "headband Red" }, new[] { 0, 1 }.Select(p => Look(Match.Level(p).rounds[0].activePusherObjects.Cast<HumanoidPusher>().Single(h => h.isLeft))));
        Assert.Empty(game.Problems);
    }

    // A round: intro with inputs off, timer with beeps; time up, lock-in or contact ends it, freezing and orbiting.
    [Fact]
    public void RoundsEndOnTimeOnLockInOrOnContact()
    {
        using var game = new Game();
        // Three rounds are registered, with freezing on contact set for round 3 only.
        LevelScene.Register(LevelNames.Stonehenge, 3, freezeOnContactRound: 3);
        GameController.instance.EnterLevel(LevelNames.Stonehenge);
        Match.ReadyUps();
        Match.PressA(1, 0);
        GameCamera camera = Match.Find<GameCamera>().Single();
        RoundController controller = Match.Controllers.Single();
        InGameUI ui = MenuSystem.instance.GetInGameUI(0);
        var beeps = new List<AudioSource>();
        for (int round = 1; round <= 3; round++)
        {
            Game.RunUntil(() => camera.cameraStateMachine.State == GameCameraMode.InRoundEnter, "camera intro");
            RoundInstance instance = controller.currentRound;
            Assert.All(instance.inputComponents, c => Assert.False(c.enabled));
            Assert.Equal("60.0", ui.timerText.text);
            Match.WaitInRound();
            Assert.All(instance.inputComponents, c => Assert.True(c.enabled));
            PlayerLoop.RunFrames(30);
            // Thirty frames take half a second off the timer, so it runs at 60 frames per second.
            Assert.Equal("59.5", ui.timerText.text);
            if (round == 1)
                Game.RunUntil(() => { beeps.AddRange(Match.Find<AudioSource>().Where(a => a.clip?.name.Contains("Beep") == true).Except(beeps));
                    return controller.GetCurrentRoundState() == RoundState.EndRound; }, "time up", 4000);
            else if (round == 2)
            {
                // A 50-frame hold is short of the lock-in time, so the round keeps running.
                Match.PressA(50, 0);
                Assert.Equal(RoundState.InRound, controller.GetCurrentRoundState());
                Match.PressA(62, 0);
            }
            else
            {
                // Sends the pushed object a collision with the round's Ground object, with no
                // physics needed.
                instance.activePushedObject.SendMessage("OnCollisionEnter", new Collision(instance.GetComponentsInChildren<Transform>().Single(t => t.name == "Ground").gameObject));
                PlayerLoop.RunFrames(2);
            }
            Assert.Equal(RoundState.EndRound, controller.GetCurrentRoundState());
            // A kinematic body shows the pushed object was frozen when the round ended.
            Assert.True(instance.activePushedObject.myRigidBody.isKinematic);
            Assert.All(instance.inputComponents, c => Assert.False(c.enabled));
            Assert.Equal(GameCameraMode.EndRound, camera.cameraStateMachine.State);
            Vector3 seen = camera.transform.position - instance.activePushedObject.transform.position;
            PlayerLoop.RunFrames(60);
            // Over 60 frames the view direction turns by 5 to 90 degrees, which shows the camera
            // orbits.
            Assert.InRange(Vector3.Angle(seen, camera.transform.position - instance.activePushedObject.transform.position), 5f, 90f);
            if (round == 1)
            {
                Assert.Equal("0.0", ui.timerText.text);
                Assert.Equal("Beep1 Beep1 Beep1 Beep1 Beep1 Beep2 Beep2 Beep2 Beep2 Beep2 Beep3", string.Join(" ", beeps.Select(b => b.clip.name.Replace("Audio/", ""))));
            }
            Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard");
            Game.Press(KeyCode.Return);
        }
        Assert.Empty(game.Problems);
    }

    // Round scores rounded up (84.25 -> 8.5) on the judges, scoreboard cards and totals, trophies to leaders, Continue.
    [Fact]
    public void ScoreboardShowsRoundScoresTotalsAndTrophies()
    {
        using var game = new Game();
        Match.StartLevel(LevelNames.Aqueduct, 2, "A", "B");
        // Each row joins the player name, the first three score cards, the total, and a trophy
        // flag.
        System.Func<string> board = () => string.Join("|", MenuSystem.instance.GetScoreboard().GetComponentsInChildren<ScoreboardRow>().Select(r =>
            r.playerName.text.text + " " + string.Join(",", r.scoreCards.Take(3).Select(c => c.text.text)) + " " + r.totalText.text.text + (r.trophyImage.activeSelf ? " trophy" : "")));
        System.Func<int, string> judge = p => MenuSystem.instance.GetInGameUI(p).scoreGodParent.GetComponentsInChildren<GodAnimationPrefab>(true).Single().scoreText.text;

        // A rests at the target and B one unit away: 100 shows as "10.0" and 84.25 rounds up to
        // 85, shown as "8.5".
        Match.PlayRound(0f, 1f);
        // These 70 frames let the judges' score animation show its text.
        PlayerLoop.RunFrames(70);
        Assert.Equal(new[] { "10.0", "8.5" }, new[] { judge(0), judge(1) });
        // The unplayed third card is blank, which leaves two commas together.
        Assert.Equal("A 10.0,, 10.0 trophy|B 8.5,, 8.5", board());
        Game.Press(KeyCode.Return);
        Assert.False(MenuSystem.instance.ScoreboardActive());
        Match.PlayRound(1f, 0f);
        PlayerLoop.RunFrames(70);
        Assert.Equal(new[] { "8.5", "10.0" }, new[] { judge(0), judge(1) });
        // Equal totals of 18.5 give both players a trophy.
        Assert.Equal("A 10.0,8.5, 18.5 trophy|B 8.5,10.0, 18.5 trophy", board());
        Assert.Empty(game.Problems);
    }

    // End screen: ranking (tie: later player first), top ten, stars, unlock pop-ups, Steam, winner, saved, no pause; Continue.
    [Fact]
    public void EndGameRanksUnlocksUploadsAndSaves()
    {
        using var game = new Game();
        LevelInfo aqueduct = LevelModel.instance.allLevelInfo[LevelNames.Aqueduct];
        LevelModel.instance.allLevelInfo[LevelNames.Stonehenge].AddHighestScoreForStar(500);
        // Nine 700 scores leave one free place in the top ten, so B's 1000 gets in and the 650s of
        // A and C do not.
        for (int i = 0; i < 9; i++) aqueduct.AddScore("OLD", 700);
        Match.StartLevel(LevelNames.Aqueduct, 10, "A", "B", "C");
        // Rests of 3, 0, 3 score A and C 65.0 each and B 100.0.
        EndGameMenu end = Match.PlayToEnd(3f, 0f, 3f);
        var popUps = new List<string>();
        // Every change of the text is recorded, including its first value "", until Continue can
        // be used.
        Game.RunUntil(() => { if (end.unlockedText.text != popUps.LastOrDefault()) popUps.Add(end.unlockedText.text); return end.ContinueButton.interactable; }, "Continue", 2000);

        EndGameScoreListItem[] items = end.scoreListParent.GetComponentsInChildren<EndGameScoreListItem>();
        // A and C tie on 65.0, and the later player, C, is listed first.
        Assert.Equal(new[] { "B 100.0", "C 65.0", "A 65.0" }, items.Select(i => i.nameText.text + " " + i.scoreText.text));
        Assert.Equal(new[] { end.goldTrophy, end.silverTrophy, end.bronzeTrophy }, items.Select(i => i.trophyImage.sprite));
        Assert.Equal(new[] { true, true, true }, new[] { end.starFG1, end.starFG2, end.starFG3 }.Select(s => s.activeSelf));
        Assert.Equal(new[] { "", "Unlocked Bayon Temple", "Unlocked Moai", "Unlocked Legionnaire's Helmet", "Unlocked Golden Laurel",
            "Unlocked Commander's Helmet", "Unlocked Khmer Crown", "Unlocked Headdress" }, popUps);
        Assert.Equal("B", Match.Players.lastWinner.playerName);
        List<LevelHighScore> friends = null;
        // The leaderboard callback fills the list when its scores arrive; the wait ends once it is
        // set.
        SteamModel.instance.EstablishLeaderboardCallback(LevelNames.Aqueduct, false, (l, c, scores) => friends = scores);
        Game.RunUntil(() => friends != null, "Steam");
        Assert.Equal(1000, friends[0].score);

        // Escape does not pause on the end screen; it stays in front.
        Game.Press(KeyCode.Escape);
        Assert.Same(end, Game.Front);
        Game.Press(KeyCode.Return);
        Assert.IsType<ExitGameMenu>(Game.Front);
        Assert.Empty(game.Problems);

        // A second Game on the same save path reloads what the first one saved.
        using var restart = new Game(game.SavePath);
        aqueduct = LevelModel.instance.allLevelInfo[LevelNames.Aqueduct];
        Assert.Equal(3, aqueduct.earnedStars);
        Assert.Equal(new[] { "B 1000" }.Concat(Enumerable.Repeat("OLD 700", 9)), aqueduct.highScores.Select(h => h.name + " " + h.score));
    }

    // Escape or a pad's Command pauses (time stops), Escape or Resume resumes; refused while loading and in ready-up.
    [Fact]
    public void PauseStopsTheRoundUntilResumed()
    {
        using var game = new Game();
        LevelScene.Register(LevelNames.Stonehenge, 1);
        GameController.instance.EnterLevel(LevelNames.Stonehenge);
        // The press runs no frames afterwards, so the game is still loading when pause is refused.
        Game.Press(KeyCode.Escape, after: 0);
        Assert.Equal(GameState.Loading, GameController.instance.GetPresentState());
        Assert.False(Game.Front is PauseMenu);
        Match.ReadyUps();
        Game.Press(KeyCode.Escape);
        Assert.False(Game.Front is PauseMenu);
        Match.PressA(1, 0);
        Match.WaitInRound();
        Text timer = MenuSystem.instance.GetInGameUI(0).timerText;
        // After the press, 30 frames run. Paused means the pause menu is in front, time scale is 0
        // and the timer text is frozen; resumed means time scale is 1 and the timer moves.
        System.Action<System.Action, bool> check = (press, paused) => {
            press();
            string shown = timer.text;
            PlayerLoop.RunFrames(30);
            Assert.Equal(paused, Game.Front is PauseMenu);
            Assert.Equal(paused ? 0f : 1f, Time.timeScale);
            Assert.Equal(paused, shown == timer.text);
        };
        check(() => Game.Press(KeyCode.Escape), true);
        check(() => Game.Press(KeyCode.Escape), false);
        // Pad 1's Command key pauses too, and the pause menu opens with Resume selected.
        check(() => Game.Press(1, InputControlType.Command), true);
        Assert.Equal("Resume", Game.Selected);
        check(() => Game.Press(KeyCode.Return), false);
        Match.PressA(62, 0);
        Game.RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard");
        // Pausing over the scoreboard hides it, and resuming shows it again.
        Game.Press(KeyCode.Escape);
        Assert.IsType<PauseMenu>(Game.Front);
        Assert.False(MenuSystem.instance.ScoreboardActive());
        Game.Press(KeyCode.Escape);
        Assert.True(MenuSystem.instance.ScoreboardActive());
        Assert.Empty(game.Problems);
    }

    // After the game: Retry (tie winner crowned), Player set-up and Level select keep the players, Main menu clears them
    // and frees their devices to join again.
    [Theory]
    [InlineData("AB", 0, null)]
    [InlineData("AB", 1, "multiplayerSetupPrefab")]
    [InlineData("", 1, "levelSelectPrefab")]
    [InlineData("AB", 3, "mainPrefab")]
    public void AfterTheGameRetryOrLeave(string names, int downs, string menu)
    {
        using var game = new Game();
        Match.StartLevel(LevelNames.Stonehenge, 10, names.Select(c => c.ToString()).ToArray());
        // Rests of 0 for both players give a tie.
        EndGameMenu end = Match.PlayToEnd(0f, 0f);
        Game.RunUntil(() => end.ContinueButton.interactable, "Continue");
        Game.Press(KeyCode.Return);
        Game.RunUntil(() => Game.Selected == "Retry", "exit menu");
        for (int i = 0; i < downs; i++) Game.Press(KeyCode.DownArrow);
        // Sixty frames let the chosen screen load.
        Game.Press(KeyCode.Return, after: 60);
        if (menu == null)
        {
            // On Retry the tied winner, B, is offered the Winner's Crown.
            Assert.Equal(new[] { "A None", "B Winner's Crown" }, Match.ReadyUps().Select(m => m.playerNameText.text + " " + m.hatText.text));
            Assert.Equal(2, Match.Find<LevelDefinition>().Count());
            // Asking for the scoreboard after Retry must not add a second copy to the canvas.
            MenuSystem.instance.GetScoreboard();
            Assert.Single(MenuSystem.instance.mainCanvas.transform.Cast<Transform>(), t => t.name == "scoreboardPrefab(Clone)");
        }
        else
        {
            Assert.Equal(menu + "(Clone)", Game.Front.name);
            Assert.Empty(Match.Find<LevelDefinition>());
            // Set-up and level select keep the players. With no names, one player remains (the
            // default single player). The main menu leaves none.
            Assert.Equal(menu == "mainPrefab" ? 0 : System.Math.Max(names.Length, 1), Match.Players.GetRegisteredPlayerCount());
            if (menu == "mainPrefab")
            {
                // Joining new players by the menus shows the devices can be paired again.
                Match.JoinByMenus(false, "C", "D");
                Assert.Equal(new[] { "C", "D" }, Match.ReadyUps().Select(m => m.playerNameText.text));
            }
        }
        Assert.Empty(game.Problems);
    }
}
