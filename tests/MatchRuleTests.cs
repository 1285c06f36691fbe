/*
 * Checks the game's scoring and customisation rules: round score limits, star thresholds with
 * their unlock pop-ups, how hats and colours cycle in ready-up, lock-in timing, and co-op time-up.
 * Each test builds a fresh Game and disposes it at the end. Input and time are driven through the
 * Match helper and PlayerLoop frame stepping, at 60 frames per second (60 frames is the one-second
 * versus lock-in).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchRuleTests
{
    // A round's score is ScoreRound rounded up (84.25 -> 85) and clamped to 0..100 (raw 166.5 and -33).
    [Theory]
    [InlineData(0.5f, 1f, 85)]
    [InlineData(2f, 2f, 100)]
    [InlineData(-1f, 2f, 0)]
    public void RoundScoreIsRoundedUpAndClamped(float nearScore, float rest, int expected)
    {
        using var game = new Game();
        LevelScene.Register(LevelNames.Aqueduct, 1);
        GameController.instance.EnterLevel(LevelNames.Aqueduct);
        Match.ReadyUps();
        RoundInstance round = Match.Find<LevelDefinition>().Single().rounds[0];
        // The threshold comes from the test data; the rest distance is placed straight along -z
        // from the target, so the distance equals rest.
        round.nearDistanceScoreThreshold = nearScore;
        round.activePushedObject.transform.position = round.targetPosition.position + new Vector3(0f, 0f, -rest);
        // The score is read from the object's current position, with no need to play the round to
        // its end.
        Assert.Equal(expected, Match.Controllers.Single().GetRoundScore(0));
    }

    // Stars at 500/700/900 (never lost) on the end screen; pop-ups for the unlocked levels, then the level's new and their free hats.
    [Theory]
    [InlineData(0, 499, 0, 0, "")]
    [InlineData(0, 500, 1, 1, "Roman Aqueduct|Deer Skull|Laurel")]
    [InlineData(500, 700, 2, 2, "Bayon Temple|Golden Gem Headband|Khmer Crown")]
    [InlineData(500, 900, 3, 3, "Bayon Temple|Golden Gem Headband|Golden Deer Skull|Khmer Crown")]
    [InlineData(900, 700, 2, 3, "")]
    public void StarsAtFiveSevenNineHundredUnlockLevelsAndHats(int earlier, int score, int shown, int earned, string unlocked)
    {
        using var game = new Game();
        LevelInfo info = LevelModel.instance.allLevelInfo[LevelNames.Stonehenge];
        // An earlier score of 0 means nothing is recorded, so that row starts with no stars.
        if (earlier > 0) info.AddHighestScoreForStar(earlier);
        // These counts are taken before the new score is added, so Initialize gets the star totals
        // from before this score.
        int levelStars = info.earnedStars, totalStars = LevelModel.instance.GetTotalEarnedStars();
        info.AddHighestScoreForStar(score);
        MenuSystem.instance.SwitchToMenu(FullScreenMenus.endgame);
        var end = (EndGameMenu)MenuSystem.instance.GetFullScreenMenu(FullScreenMenus.endgame);
        end.Initialize(LevelNames.Stonehenge, new List<EndGameMenu.FinalScorePairing> { new EndGameMenu.FinalScorePairing("A", score) }, levelStars, totalStars);
        var popUps = new List<string>();
        // One frame lets the end screen start before pop-ups are watched.
        PlayerLoop.RunFrame();
        // Each new "Unlocked " text is kept once, in order, and a repeat of the last one is
        // skipped; this runs until Continue is usable, for at most 2000 frames.
        Game.RunUntil(() => { if (end.unlockedText.text.StartsWith("Unlocked ") && end.unlockedText.text != popUps.LastOrDefault()) popUps.Add(end.unlockedText.text);
            return end.ContinueButton.interactable; }, "Continue", 2000);
        // The stars shown follow this score alone: the 900-then-700 row shows 2 while the level
        // keeps 3 earned stars.
        Assert.Equal(shown, new[] { end.starFG1, end.starFG2, end.starFG3 }.Count(s => s.activeSelf));
        Assert.Equal(earned, info.earnedStars);
        // Substring(9) drops the nine-character "Unlocked " prefix; no pop-ups join to "".
        Assert.Equal(unlocked, string.Join("|", popUps.Select(p => p.Substring(9))));
    }

    // Ready-up cycling skips locked hats (Stonehenge has a star), offers the crown to the last winner outside co-op, skips held colours;
    // the three-player spare cell rebuilds even when it has no ready-up of its own.
    [Fact]
    public void HatsAndColoursCycleSkippingLockedHatsTheCrownAndTakenColours()
    {
        using var game = new Game();
        // One star on Stonehenge unlocks the hats that the expected cycles include.
        LevelModel.instance.allLevelInfo[LevelNames.Stonehenge].AddHighestScoreForStar(500);
        LevelScene.Register(LevelNames.Stonehenge, 1);
        Match.Join("A", "B", "C");
        Match.Players.SetLastWinner("B");
        GameController.instance.EnterLevel(LevelNames.Stonehenge);
        Assert.Equal(new[] { TeamColor.White, TeamColor.Red, TeamColor.Blue }, Match.ReadyUps().Select(m => m.currentTeamColor));
        InGameUIBase ui = MenuSystem.instance.GetInGameUIBase();
        // a is player A on the keyboard; b is player B on pad P1, who was set as last winner.
        ControllerID a = ControllerID.KB, b = ControllerID.P1;
        // For A the crown is skipped: NullHat, headband, skull, laurel, then back to NullHat. For
        // winner B the crown sits between NullHat and headband in both directions.
        Assert.Equal(new[] { HatID.headband, HatID.crown, HatID.skull, HatID.laurel, HatID.NullHat, HatID.laurel, HatID.NullHat, HatID.crown },
            new[] { ui.GetNextHatID(HatID.NullHat, a), ui.GetNextHatID(HatID.NullHat, b), ui.GetNextHatID(HatID.headband, a), ui.GetNextHatID(HatID.skull, a),
                ui.GetNextHatID(HatID.laurel, a), ui.GetPrevHatID(HatID.NullHat, a), ui.GetPrevHatID(HatID.headband, a), ui.GetPrevHatID(HatID.headband, b) });
        // White, Red and Blue are held, so only Green and Yellow are offered, and each wraps to
        // the other.
        Assert.Equal(new[] { TeamColor.Green, TeamColor.Yellow, TeamColor.Green, TeamColor.Yellow },
            new[] { ui.GetNextTeamColor(TeamColor.White), ui.GetNextTeamColor(TeamColor.Green), ui.GetNextTeamColor(TeamColor.Yellow), ui.GetPrevTeamColor(TeamColor.Green) });
        // A spare cell without a ready-up (here the status panel): rebuilt twice, it is replaced and colours still cycle.
        ui.threePeePrefab = ui.mainGameUIPrefab;
        int cells = ui.verticalLayout2.childCount, problems = game.Problems.Count;
        // Each rebuild gets six frames to finish before the next one starts.
        for (int i = 0; i < 2; i++) { ui.StartCoroutine(ui.CreateReadyUpMenus()); PlayerLoop.RunFrames(6); }
        // An unchanged child count shows the old spare cell was replaced, not added to.
        Assert.Equal(cells, ui.verticalLayout2.childCount);
        Assert.Equal(new[] { TeamColor.Red, TeamColor.Yellow }, new[] { ui.GetNextTeamColor(TeamColor.White), ui.GetPrevTeamColor(TeamColor.White) });
        Assert.Equal(problems, game.Problems.Count);
        Match.Players.SetCooperativeMode(true);
        Assert.Equal(HatID.headband, ui.GetNextHatID(HatID.NullHat, b));
    }

    // Lock-in: versus 1 s for one's own round; co-op 1.25/players per holder (1.6 s, 0.8 s); letting go restarts it.
    [Theory]
    [InlineData(false, 2, 1, 60)]
    [InlineData(true, 2, 1, 96)]
    [InlineData(true, 4, 4, 48)]
    public void LockInTimeInVersusAndCoop(bool coop, int players, int holders, int frames)
    {
        using var game = new Game();
        Match.Players.SetCooperativeMode(coop);
        Match.StartLevel(LevelNames.Stonehenge, 1, "ABCD".Take(players).Select(c => c.ToString()).ToArray());
        Match.WaitInRound();
        // The holders are the last players, e.g. 2 players with 1 holder gives [1], and 4 with 4
        // gives [0..3].
        int[] holding = Enumerable.Range(players - holders, holders).ToArray();
        RoundController controller = Match.Controllers.Last();
        // First pass: hold for frames-3, then let go for one frame. Second pass: hold for frames-3
        // again, which is still short of the full time, then 6 more frames finish it. Versus: 57
        // held, release, 57 held with no end, then 63 held ends it.
        for (int i = 0; i < 2; i++)
        {
            Match.Hold(true, holding);
            PlayerLoop.RunFrames(frames - 3);
            // On the second pass this holds only if letting go restarted the timer.
            Assert.Equal(RoundState.InRound, controller.GetCurrentRoundState());
            if (i == 0) Match.Hold(false, holding);
            PlayerLoop.RunFrames(i == 0 ? 1 : 6);
        }
        Assert.Equal(RoundState.EndRound, controller.GetCurrentRoundState());
        // In versus the other players' controllers keep running.
        Assert.All(Match.Controllers.SkipLast(1), c => Assert.Equal(RoundState.InRound, c.GetCurrentRoundState()));
        Match.Hold(false, holding);
    }

    // Co-op time up with nobody holding A: the round ends with the inputs off and the circle full.
    [Fact]
    public void CoopTimeUpKeepsInputsOffAndTheCircleFull()
    {
        using var game = new Game();
        Match.Players.SetCooperativeMode(true);
        Match.StartLevel(LevelNames.Stonehenge, 1, "A", "B");
        RoundController controller = Match.Controllers.Single();
        // Allows up to 4000 frames for the round timer to run out.
        Game.RunUntil(() => controller.GetCurrentRoundState() == RoundState.EndRound, "time up", 4000);
        Assert.All(controller.currentRound.inputComponents, c => Assert.False(c.enabled));
        Assert.Equal(1f, MenuSystem.instance.GetInGameUI(0).circleRadial.fillAmount);
    }
}
