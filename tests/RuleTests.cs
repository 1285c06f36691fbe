/*
 * Checks the game's rules against a fresh Game in each test: levels unlocking from earned stars,
 * the solo and co-op high-score tables, hat unlocks and hat pictures, progress and options
 * surviving a restart, recovery from unreadable save files, and keyboard and gamepad input. Each
 * test creates its Game before touching singletons such as LevelModel.instance, HatModel.instance
 * or ControllerInputManager.instance. The restart tests build a second Game on the first one's
 * SavePath so that it reads back the files the first one wrote.
 */
using System;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using static LevelNames;

public class RuleTests
{
    /// <summary>
    /// Reads LevelModel.instance, so it may only be called after the test has created its Game.
    /// </summary>
    static LevelInfo Level(LevelNames level) => LevelModel.instance.allLevelInfo[level];

    [Fact]
    public void StarsUnlockLevelsInThresholdOrder()
    {
        using var game = new Game();
        Assert.Equal(new[] { Stonehenge, Aqueduct, Bayon, EasterIsland, GizaPyramid, Colosseum }, LevelModel.instance.GetOrderedLevelList());
        Assert.True(Level(Aqueduct).LevelLocked());
        Assert.False(Level(Stonehenge).LevelLocked());
        // A 700 on Stonehenge is worth two stars in total. That unlocks Aqueduct and Bayon but not
        // EasterIsland, and GetUnlockedLevels(0, 2) lists exactly those two.
        Level(Stonehenge).AddHighestScoreForStar(700);
        Assert.Equal(2, LevelModel.instance.GetTotalEarnedStars());
        Assert.Equal(new[] { Aqueduct, Bayon }, LevelModel.instance.GetUnlockedLevels(0, 2));
        Assert.False(Level(Bayon).LevelLocked());
        Assert.True(Level(EasterIsland).LevelLocked());
        Assert.Empty(game.Problems);
    }

    /// <summary>
    /// Going from 3 to 6 stars unlocks EasterIsland and GizaPyramid, and going from 8 to 18 unlocks
    /// only Colosseum.
    /// </summary>
    [Theory]
    [InlineData(3, 6, new[] { EasterIsland, GizaPyramid })]
    [InlineData(8, 18, new[] { Colosseum })]
    public void NewlyUnlockedLevelsLieAboveTheOldTotalUpToTheNew(int oldStars, int newStars, LevelNames[] unlocked)
    {
        using var game = new Game();
        Assert.Equal(unlocked, LevelModel.instance.GetUnlockedLevels(oldStars, newStars));
    }

    [Fact]
    public void HighScoreTableKeepsTheTopTenSortedAndCoopApart()
    {
        using var game = new Game();
        LevelInfo info = Level(Aqueduct);
        // Eleven solo scores go into a table that keeps ten, so 100 and 50 drop off. The later LOW
        // 150 never gets in, because 200 is then the lowest score kept.
        foreach (int s in new[] { 650, 900, 700, 300, 800, 100, 200, 400, 500, 600, 50 })
            info.AddScore("P" + s, s);
        // A tie ranks ahead of the existing score: NEW 700 must sit at index 2, before the earlier
        // 700.
        info.AddScore("NEW", 700);
        info.AddScore("LOW", 150);
        // Co-op scores go only into coopHighScores, sorted highest first, and never appear in the
        // solo table.
        info.AddCoopScore("B & A", 310);
        info.AddCoopScore("C & D", 990);
        Assert.Equal(new[] { 900, 800, 700, 700, 650, 600, 500, 400, 300, 200 }, info.highScores.Select(h => h.score));
        Assert.Equal("NEW", info.highScores[2].name);
        Assert.Equal(new[] { 990, 310 }, info.coopHighScores.Select(h => h.score));
    }

    [Fact]
    public void HatPictureTakerTakesOnePicturePerHatOnP()
    {
        using var game = new Game();
        var taker = new GameObject("HatCamera").AddComponent<HatPictureTaker>();
        taker.testHat = new GameObject("Head").transform;
        taker.hatPo = new GameObject("HatPo");
        PlayerLoop.RunFrame();
        HatID[] all = (HatID[])Enum.GetValues(typeof(HatID));
        // There is one P press more than there are hats, yet the folder must still hold exactly
        // one PNG per HatID, named after the hat.
        for (int i = 0; i <= all.Length; i++)
            Game.Press(KeyCode.P);
        Assert.Equal(all.Select(h => h + ".png").OrderBy(n => n, StringComparer.Ordinal),
            Directory.GetFiles(game.SavePath, "*.png").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        // Afterwards only the last hat's clone is left under the head, and hatPo has been
        // deactivated.
        Transform hat = Assert.Single(taker.testHat.GetComponentsInChildren<Hat>()).transform;
        Assert.EndsWith("_" + all[all.Length - 1] + "(Clone)", hat.name);
        Assert.False(taker.hatPo.activeSelf);
        Assert.Empty(game.Problems);
    }

    [Theory]
    [InlineData(new LevelNames[0], Aqueduct, 1, 3, new[] { HatID.laurelGolden, HatID.military })]
    [InlineData(new[] { Aqueduct, Bayon }, Stonehenge, 0, 3, new[] { HatID.skull, HatID.headbandGolden, HatID.skullGolden, HatID.laurel, HatID.royalHat })]
    [InlineData(new[] { Bayon }, Aqueduct, 2, 2, new HatID[0])]
    public void AResultWinsTheLevelsHatsBetweenOldAndNewStarsAndNewLevelsFreeHats(LevelNames[] newLevels, LevelNames level, int oldStars, int newStars, HatID[] hats)
    {
        using var game = new Game();
        Assert.Equal(hats, HatModel.instance.GetNewHats(newLevels.ToList(), level, oldStars, newStars));
    }

    [Fact]
    public void HatsUnlockWithTheirLevelAndItsStars()
    {
        using var game = new Game();
        Func<HatID, bool> unlocked = id => HatModel.instance.allHatInfo[id].IsUnlocked();
        // NullHat and headband start unlocked. A 500 on Stonehenge unlocks laurel and skull, while
        // militaryGolden and headbandGolden stay locked.
        Assert.True(unlocked(HatID.NullHat) && unlocked(HatID.headband));
        Assert.False(unlocked(HatID.laurel));
        Level(Stonehenge).AddHighestScoreForStar(500);
        Assert.True(unlocked(HatID.laurel) && unlocked(HatID.skull));
        Assert.False(unlocked(HatID.militaryGolden) || unlocked(HatID.headbandGolden));
    }

    [Fact]
    public void EveryHatHasItsOwnNameAndAnUnlockRule()
    {
        using var game = new Game();
        HatID[] all = (HatID[])Enum.GetValues(typeof(HatID));
        Assert.Equal(all, HatModel.instance.allHatInfo.Keys.OrderBy(h => h));
        // Every HatID must map to a distinct name other than "Hat", and NullHat's name is "None".
        Assert.Equal(all.Length, all.Select(Hat.GetHatName).Where(n => n != "Hat").Distinct().Count());
        Assert.Equal("None", Hat.GetHatName(HatID.NullHat));
    }

    [Fact]
    public void ProgressNameAndOptionsComeBackAfterARestart()
    {
        using var first = new Game();
        // Scores, the player name and the options are written with Save(true) and SaveSystem, and
        // the second Game must load all of them back.
        Level(Aqueduct).AddScore("BOB", 720);
        Level(Aqueduct).AddHighestScoreForStar(720);
        Level(Aqueduct).AddCoopScore("B & A", 310);
        MultiplayerController.instance.singlePlayerName = "BOB";
        OptionsModel.instance.SetMasterVolume(0.85f);
        OptionsModel.instance.UpdateFOV(75f);
        OptionsModel.instance.SetVsync(2);
        SaveModel.instance.Save(true);
        SaveModel.instance.SaveSystem();

        using var second = new Game(first.SavePath);
        Assert.Equal(("BOB", 720), (Level(Aqueduct).highScores[0].name, Level(Aqueduct).highScores[0].score));
        Assert.Equal(310, Level(Aqueduct).coopHighScores[0].score);
        Assert.Equal(2, LevelModel.instance.GetTotalEarnedStars());
        Assert.Equal("BOB", MultiplayerController.instance.singlePlayerName);
        // After the reload, customQuality must read true alongside the saved volume, FOV and vsync
        // values.
        Assert.Equal((0.85f, 75f, 2, true), (OptionsModel.instance.masterVolume, OptionsModel.instance.fovSetting, OptionsModel.instance.vsyncCountSetting, OptionsModel.instance.customQuality));
        // The reloaded master volume of 0.85 must also reach the mixer, where MasterVolume is
        // expected to read 5 within 0.01.
        AudioController.instance.masterMixer.GetFloat("MasterVolume", out float db);
        Assert.Equal(5f, db, 0.01f);
        Assert.Empty(second.Problems);
    }

    [Theory]
    [InlineData("{not json", true)]
    [InlineData("null", false)]
    public void AnUnreadableSaveGivesDefaults(string content, bool logged)
    {
        using var first = new Game();
        // The same content overwrites the level, multiplayer and options save files before the
        // second Game starts.
        foreach (string file in new[] { "LevelModel", "MultiplayerController", "Options" })
            File.WriteAllText(Path.Combine(first.SavePath, file + ".json"), content);
        using var second = new Game(first.SavePath);
        // Both inputs fall back to defaults: no stars, no scores, the name "Player" and volume
        // 0.7. Malformed JSON logs one "Could not read" problem per file, the literal "null" logs
        // none, and no other problems may appear.
        Assert.Equal((0, 0), (LevelModel.instance.GetTotalEarnedStars(), Level(Aqueduct).highScores.Count));
        Assert.Empty(Level(Aqueduct).coopHighScores);
        Assert.Equal(("Player", 0.7f), (MultiplayerController.instance.singlePlayerName, OptionsModel.instance.masterVolume));
        Assert.Equal(logged ? 3 : 0, second.Problems.Count(p => p.StartsWith("Could not read")));
        Assert.Equal(second.Problems.Count(p => p.StartsWith("Could not read")), second.Problems.Count);
    }

    [Fact]
    public void KeyboardActsAsAGamepadUntilAPadIsUsed()
    {
        using var game = new Game();
        var manager = ControllerInputManager.instance;
        // D drives the left stick right, UpArrow drives both the right stick and the d-pad up, and
        // Space is the A button.
        foreach (KeyCode k in new[] { KeyCode.D, KeyCode.UpArrow, KeyCode.Space }) Input.SetKey(k, true);
        PlayerLoop.RunFrame();
        var kb = Assert.IsType<KeyboardDeviceInput>(manager.GetInputInstance());
        Assert.Equal((new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, 1)), (kb.leftStick, kb.rightStick, kb.dPad));
        // Down flags last for the first frame only and Pressed stays set while the key is held. Up
        // is set on the release frame and cleared on the frame after.
        Assert.True(kb.AButtonDown && kb.AButtonPressed && kb.UpButtonDown && kb.UpButtonPressed);
        PlayerLoop.RunFrame();
        Assert.False(kb.AButtonDown || kb.UpButtonDown);
        Assert.True(kb.AButtonPressed && kb.UpButtonPressed);
        foreach (KeyCode k in new[] { KeyCode.D, KeyCode.UpArrow, KeyCode.Space }) Input.SetKey(k, false);
        PlayerLoop.RunFrame();
        Assert.True(kb.AButtonUp && kb.UpButtonUp && !kb.AButtonPressed && kb.leftStick == Vector2.zero);
        foreach (KeyCode k in new[] { KeyCode.LeftShift, KeyCode.Return, KeyCode.Escape }) Input.SetKey(k, true);
        PlayerLoop.RunFrame();
        Assert.True(kb.BButtonDown && kb.StartButtonDown && kb.BackButtonDown && !kb.UpButtonUp && !kb.AButtonUp);
        foreach (KeyCode k in new[] { KeyCode.LeftShift, KeyCode.Return, KeyCode.Escape }) Input.SetKey(k, false);
        PlayerLoop.RunFrames(2);

        // The last device used becomes the input instance. A pad press switches to pad 1, W
        // switches back to the keyboard, and stick movement alone is enough to switch to the pad
        // again.
        Game.Press(1, InputControlType.Action1);
        Assert.Same(Game.Pad(1), manager.GetInputInstance());
        Game.Press(KeyCode.W);
        Assert.Same(kb, manager.GetInputInstance());
        Assert.Equal(ControllerID.KB, manager.GetLastInputDevice());
        Game.Pad(1).SetControl(InputControlType.LeftStickUp, 1f);
        PlayerLoop.RunFrame();
        Assert.Same(Game.Pad(1), manager.GetInputInstance());
        Game.Pad(1).SetControl(InputControlType.Action1, 1f);
        PlayerLoop.RunFrame();
        // LookForController reports P1 while Action1 is held, and GetLastInputDevice reports P1
        // one frame later.
        Assert.Equal(ControllerID.P1, manager.LookForController());
        PlayerLoop.RunFrame();
        Assert.Equal(ControllerID.P1, manager.GetLastInputDevice());
    }

    [Fact]
    public void OppositeKeysGiveLeftAndDown()
    {
        using var game = new Game();
        // With both keys of each opposing pair held, the left stick reads left and down, the right
        // stick reads left, and the d-pad reports left but not right.
        foreach (KeyCode k in new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.LeftArrow, KeyCode.RightArrow }) Input.SetKey(k, true);
        PlayerLoop.RunFrame();
        var kb = (KeyboardDeviceInput)ControllerInputManager.instance.GetInputInstance();
        Assert.Equal((new Vector2(-1, -1), new Vector2(-1, 0)), (kb.leftStick, kb.rightStick));
        Assert.True(kb.LeftButtonDown && !kb.RightButtonPressed);
    }
}
