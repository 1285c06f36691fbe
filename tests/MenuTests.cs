// The menu jobs (1-11 of jobs.md), driven by keys and pads as a player would.
using System;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// The front view's name must equal the view name plus "Prefab(Clone)", the name Unity gives an
    /// instantiated prefab, and the view must have control. The wait gives up after 120 frames.
    /// </summary>
    internal static void At(string view) =>
        Game.RunUntil(() => Game.Front?.name == view + "Prefab(Clone)" && Game.Front.hasControl, view, 120);

    /// <summary>
    /// Collects the text of every Text component under the front view, leaving out empty ones.
    /// </summary>
    internal static string[] Texts => Game.Front.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToArray();

    internal static void Keys(params KeyCode[] keys) { foreach (KeyCode key in keys) Game.Press(key); }

    static void Back(string view)
    {
        Game.Press(KeyCode.Escape);
        At(view);
    }

    internal static void Down(int times) { for (int i = 0; i < times; i++) Game.Press(KeyCode.DownArrow); }

    // From the title: to the main menu, down to its button number `button` (from 0) and open it.
    internal static void Open(int button, string view)
    {
        Game.Press(KeyCode.Return);
        At("main");
        Down(button);
        Game.Press(KeyCode.Return);
        At(view);
    }

    /// <summary>
    /// Counts AudioSources currently playing a clip whose name ends with the small menu click's
    /// name.
    /// </summary>
    static int Clicks() => Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying && s.clip != null && s.clip.name.EndsWith(nameof(SoundEnum.MenuSelectionClickSmall)));


    [Fact]
    public void KeysPadsMouseAndF12DriveTheMenus()
    {
        using var game = new Game();
        Game.Press(KeyCode.Return);
        At("main");
        Assert.Equal("SinglePlayer", Game.Selected);
        // After 70 idle frames no click is playing, so the single click counted below can only
        // come from the arrow press.
        PlayerLoop.RunFrames(70);
        Assert.Equal(0, Clicks());
        Game.Press(KeyCode.DownArrow);
        Assert.Equal("Versus", Game.Selected);
        Assert.Equal(1, Clicks());
        Game.Press(1, InputControlType.LeftStickDown);
        Assert.Equal("Coop", Game.Selected);
        Game.Press(1, InputControlType.DPadUp);
        Assert.Equal("Versus", Game.Selected);
        Game.Press(1, InputControlType.Action1);
        At("multiplayerSetup");
        Game.Press(1, InputControlType.Action2);
        At("main");
        // Back from setup returns the selection to SinglePlayer, so Start opens level select.
        Game.Press(1, InputControlType.Start);
        At("levelSelect");
        Back("main");
        // Space submits just as Return does.
        Keys(KeyCode.DownArrow, KeyCode.Space);
        At("multiplayerSetup");
        Back("main");

        // Moving the mouse and detaching the pad clears the selection and shows the cursor. The
        // next key press selects a button again and hides the cursor.
        Game.Press(1, InputControlType.LeftStickUp);
        Input.SetMousePosition(new Vector3(400, 300, 0));
        PlayerLoop.RunFrames(2);
        InputManager.DetachDevice(Game.Pad(1));
        PlayerLoop.RunFrames(2);
        Assert.Null(Game.Selected);
        Assert.True(Cursor.visible);
        Game.Press(KeyCode.DownArrow);
        Assert.NotNull(Game.Selected);
        Assert.False(Cursor.visible);

        // F12 toggles the main canvas off and back on.
        Game.Press(KeyCode.F12);
        Assert.False(MenuSystem.instance.mainCanvas.enabled);
        Game.Press(KeyCode.F12);
        Assert.True(MenuSystem.instance.mainCanvas.enabled);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void EachMainMenuButtonOpensItsScreenAndBackReturns()
    {
        using var game = new Game();
        Assert.Contains("Press Start", Texts);
        Game.Press(KeyCode.Return);
        At("main");
        var screens = new[] { ("levelSelect", "Select a Level"), ("multiplayerSetup", "Versus Set Up"), ("multiplayerSetup", "Co-op Set Up"), ("options", "Options"), ("credits", "Credits") };
        for (int i = 0; i < screens.Length; i++)
        {
            // Back always leaves SinglePlayer selected, so button i is reached with i presses from
            // the top.
            Down(i);
            // Five frames after the press, the new menu must lie strictly between x = 1 and x =
            // 1919 in local position, that is, still sliding in.
            Game.Press(KeyCode.Return, after: 5);
            Menu next = MenuSystem.instance.GetFullScreenMenu(Enum.Parse<FullScreenMenus>(screens[i].Item1));
            Assert.InRange(next.transform.localPosition.x, 1f, 1919f);
            At(screens[i].Item1);
            Assert.Contains(screens[i].Item2, Texts);
            Game.Press(KeyCode.Escape);
            At("main");
            Assert.Equal("SinglePlayer", Game.Selected);
        }
        // Escape from main goes to mainBase, and Return comes back to main.
        Back("mainBase");
        Game.Press(KeyCode.Return);
        At("main");
        Assert.Empty(game.Problems);
    }

    /// <summary>
    /// Joins one player from setup. The join action picks the controller and opens name entry; the
    /// name is typed and submitted, and the test waits for setup again.
    /// </summary>
    static void Join(Action join, Action submit, string name)
    {
        Game.Press(KeyCode.Return);
        At("addPlayer");
        join();
        At("textEntry");
        Game.Type(name);
        submit();
        At("multiplayerSetup");
    }

    [Fact]
    public void CoopSetUpStartsWithTwoPlayersAndBackAsksToDeleteThem()
    {
        using var game = new Game();
        // The stored co-op score of 730 is expected to read "73.0" on level detail.
        LevelModel.instance.allLevelInfo[LevelNames.Stonehenge].AddCoopScore("ANN & BOB", 730);
        Open(2, "multiplayerSetup");
        Assert.Contains("Co-op Set Up", Texts);
        var menu = (MultiplayerMenu)Game.Front;
        Join(() => Game.Press(KeyCode.Return), () => Game.Press(KeyCode.Return), "ANN");
        // Start stays disabled with one player and becomes enabled with the second.
        Assert.False(menu.startButton.interactable);
        Join(() => Game.Press(1, InputControlType.Action1), () => Game.Press(1, InputControlType.Action1), "BOB");
        Assert.True(menu.startButton.interactable);
        Down(1);
        Game.Press(KeyCode.Return);
        At("levelSelect");
        // The single-player name change group is hidden in co-op.
        Assert.False(((LevelSelectMenu)Game.Front).nameChangeGroup.activeSelf);
        Game.Press(KeyCode.Return);
        At("levelDetail");
        var detail = (LevelDetailMenu)Game.Front;
        Assert.Equal("Local Top Co-op Scores", detail.localScoreListTitle.text);
        Assert.Equal(("ANN & BOB", "73.0"), (detail.scoreNames[0].text, detail.scores[0].text));
        Back("levelSelect");
        Back("multiplayerSetup");
        // Going back from setup with players registered asks first. Accepting clears the players
        // and turns co-op mode off.
        Back("confirmation");
        Assert.Contains("Delete registered players and go back?", Texts);
        Game.Press(KeyCode.Return);
        At("main");
        Assert.Equal(0, MultiplayerController.instance.GetRegisteredPlayerCount());
        Assert.False(MultiplayerController.instance.isCooperativeMode);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void APadJoinsTypesItsNameOnScreenAndTheListShowsIt()
    {
        using var game = new Game();
        Open(1, "multiplayerSetup");
        var menu = (MultiplayerMenu)Game.Front;
        Game.Press(KeyCode.Return);
        At("addPlayer");
        Assert.Contains("Player #1 press Start / Enter", Texts);
        // Pad 2 joins through Action1 and lands on Submit in the on-screen keyboard.
        Game.Press(2, InputControlType.Action1);
        At("textEntry");
        Assert.Equal("Submit", Game.Selected);
        // Two on-screen picks made with pad 2 give the first two letters. "LX" is then typed and
        // Backspace removes the X, leaving "VAL".
        Game.Press(2, InputControlType.DPadRight);
        Game.Press(2, InputControlType.Action1);
        Game.Press(2, InputControlType.DPadDown);
        Game.Press(2, InputControlType.Action1);
        Game.Type("LX");
        Game.Press(KeyCode.Backspace);
        var entry = ((TextEntryPopUp)Game.Front).enteredStringDisplay;
        Assert.Equal("VAL", entry.text);
        // Left and Up return the selection to Submit, and Action1 submits.
        Game.Press(2, InputControlType.DPadLeft);
        Game.Press(2, InputControlType.DPadUp);
        Game.Press(2, InputControlType.Action1);
        At("multiplayerSetup");
        Game.Press(KeyCode.Return);
        At("addPlayer");
        Assert.Contains("Player #2 press Start / Enter", Texts);
        Game.Press(KeyCode.Return);
        At("textEntry");
        Game.Type("KIM");
        Game.Press(KeyCode.Return);
        At("multiplayerSetup");
        // Only active list entries are shown. The first-joined pad gets the controller 1 icon and
        // the keyboard player gets the keyboard icon.
        Assert.Equal(new[] { "VAL", "KIM" }, menu.registeredPlayerList.Where(p => p.gameObject.activeSelf).Select(p => p.text.text));
        Assert.Same(menu.controller1Icon, menu.registeredPlayerList[0].image.sprite);
        Assert.Same(menu.keyboardIcon, menu.registeredPlayerList[1].image.sprite);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void LevelSelectShowsLevelsByStarsAndRefusesLockedOnes()
    {
        using var game = new Game();
        // A star score of 750 gives Stonehenge two of its three stars.
        LevelModel.instance.allLevelInfo[LevelNames.Stonehenge].AddHighestScoreForStar(750);
        Open(0, "levelSelect");
        var menu = (LevelSelectMenu)Game.Front;
        Assert.Equal(new[] { "Stonehenge", "Roman Aqueduct", "Bayon Temple", "Moai", "Great Pyramid", "Roman Colosseum" }, menu.scrollListItems.Select(i => i.levelName.text));
        var first = menu.scrollListItems[0];
        Assert.Equal((true, true, false), (first.starFG1.activeSelf, first.starFG2.activeSelf, first.starFG3.activeSelf));
        var moai = menu.scrollListItems[3];
        // Moai, the fourth level, is locked and shows a star requirement of "2/4"; Bayon Temple is
        // selectable.
        Assert.Equal(("Locked", "2/4"), (moai.selectButtonText.text, moai.lockedStarRequirementText.text));
        Assert.Equal("Select", menu.scrollListItems[2].selectButtonText.text);
        // Three right presses bring Moai to the centre and select its button.
        Keys(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
        PlayerLoop.RunFrames(10);
        Assert.Equal(moai.selectButton.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Assert.Equal(menu.centerItemPosition.localPosition, moai.transform.localPosition);
        // Return on a locked level leaves level select in front even after 30 frames.
        Game.Press(KeyCode.Return, after: 30);
        Assert.Same(menu, Game.Front);
        // Left moves to Bayon Temple, and Return opens its detail.
        Keys(KeyCode.LeftArrow, KeyCode.Return);
        At("levelDetail");
        Assert.Equal("Bayon Temple", ((LevelDetailMenu)Game.Front).levelName.text);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void TheSinglePlayerNameChangesAndSurvivesARestart()
    {
        using var first = new Game();
        Open(0, "levelSelect");
        Assert.Equal("Player", ((LevelSelectMenu)Game.Front).nameText.text);
        Keys(KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal("ChangeName", Game.Selected);
        Game.Press(KeyCode.Return);
        At("genericTextEntry");
        Game.Type("ZED");
        Game.Press(KeyCode.Return);
        At("levelSelect");
        Assert.Equal("ZED", ((LevelSelectMenu)Game.Front).nameText.text);
        Assert.Empty(first.Problems);

        // A new Game given the first run's save path starts from what that run saved, here the
        // changed name.
        using var game = new Game(first.SavePath);
        Open(0, "levelSelect");
        Assert.Equal("ZED", ((LevelSelectMenu)Game.Front).nameText.text);
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void LevelDetailShowsScoresStarsHatsFriendsAndPlayStartsTheLevel()
    {
        using var game = new Game();
        // Registering the Stonehenge scene lets Play load it at the end.
        LevelScene.Register(LevelNames.Stonehenge);
        var info = LevelModel.instance.allLevelInfo[LevelNames.Stonehenge];
        foreach (var (name, score) in new[] { ("ANN", 640), ("BOB", 820), ("CAT", 510), ("DAN", 700), ("EVE", 590), ("FAY", 300) })
            info.AddScore(name, score);
        info.AddHighestScoreForStar(820);
        SteamModel.instance.UploadScore(LevelNames.Stonehenge, false, 10);
        Open(0, "levelSelect");
        Game.Press(KeyCode.Return);
        At("levelDetail");
        var detail = (LevelDetailMenu)Game.Front;
        // Six scores were added but only the top five are listed, highest first; FAY's 300 is
        // dropped. A stored 820 shows as "82.0".
        Assert.Equal(new[] { "BOB", "DAN", "ANN", "EVE", "CAT" }, detail.scoreNames.Select(t => t.text));
        Assert.Equal(new[] { "82.0", "70.0", "64.0", "59.0", "51.0" }, detail.scores.Select(t => t.text));
        Assert.Equal((true, true, false), (detail.starFG1.activeSelf, detail.starFG2.activeSelf, detail.starFG3.activeSelf));
        // The three hats are named in order, and only the third is locked.
        Assert.Equal(new[] { "skull", "headbandGolden", "skullGolden" }, new[] { detail.hat1, detail.hat2, detail.hat3 }.Select(h => h.sprite.name));
        Assert.Equal((false, false, true), (detail.lock1.activeSelf, detail.lock2.activeSelf, detail.lock3.activeSelf));
        // The uploaded score is expected to appear as the first friends' entry, named "Player",
        // within 60 frames, on a pink background.
        Game.RunUntil(() => detail.friendsScoreNames[0].text == "Player", "friends' scores", 60);
        Assert.Equal(detail.pink, detail.friendScoresBG[0].color);
        Assert.Equal("Play", Game.Selected);
        Game.Press(KeyCode.Return);
        // Play loads the level; the test waits for exactly one LevelDefinition to exist.
        Game.RunUntil(() => Object.FindObjectsOfType<LevelDefinition>().Length == 1, "the level loaded");
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void OptionsSetVolumesAtOnceDisplayOnApplyAndSaveOnBack()
    {
        // The screen resolution is recorded before the Game starts, so the test can show later
        // that staged settings change nothing until Apply.
        Resolution screen = Screen.currentResolution;
        using var first = new Game();
        Open(3, "options");
        var o = (OptionsMenu)Game.Front;
        // Master starts at 70; one right press raises it to 80, and the mixer changes at once.
        Assert.Equal(("Master", " 70"), (Game.Selected, o.masterVolumeSliderPairText.text));
        Game.Press(KeyCode.RightArrow);
        Assert.Equal(" 80", o.masterVolumeSliderPairText.text);
        Assert.True(Game.Mixer("MasterVolume") > 0f);
        // Effects and music each drop to 60. Their mixer levels must land between -79 and -0.1.
        Keys(KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.Equal(" 60", o.sfxVolumeSliderPairText.text);
        Assert.InRange(Game.Mixer("SoundEffectsVolume"), -79f, -0.1f);
        Keys(KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.Equal(" 60", o.musicVolumeSliderPairText.text);
        Assert.InRange(Game.Mixer("MusicVolume"), -79f, -0.1f);

        string shown = o.resolutionButtonText.text, quality = o.qualityButtonText.text;
        // This key sequence changes resolution, quality and full screen. Only the button texts
        // change; Screen.currentResolution stays as it was.
        Keys(KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.NotEqual(shown, o.resolutionButtonText.text);
        Assert.NotEqual(quality, o.qualityButtonText.text);
        Assert.True(o.fullscreenCross.activeSelf);
        Assert.Equal("Apply Settings", o.applyButtonText.text);
        Assert.Equal(screen, Screen.currentResolution);
        // Apply makes the shown resolution, the full screen state and the quality level take
        // effect.
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal("Current Settings Applied", o.applyButtonText.text);
        Assert.Equal(o.resolutionButtonText.text, Screen.currentResolution.width + " x " + Screen.currentResolution.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal(o.qualityButtonText.text, QualitySettings.names[QualitySettings.GetQualityLevel()]);
        Back("main");
        float master = Game.Mixer("MasterVolume");
        Assert.Empty(first.Problems);

        // The restarted Game keeps the mixed master volume, the music volume of 60 stored as 0.6,
        // and full screen off.
        using var game = new Game(first.SavePath);
        Assert.Equal(master, Game.Mixer("MasterVolume"));
        Assert.Equal(0.6f, OptionsModel.instance.musicVolume, 3);
        Assert.False(OptionsModel.instance.fullScreenMode);
    }

    [Fact]
    public void AdvancedOptionsApplyStagedSettingsToggleOthersAtOnceAndSave()
    {
        using var first = new Game();
        Open(3, "options");
        // Two up presses from Master reach the advanced options button.
        Keys(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return);
        At("advancedOptions");
        var a = (AdvancedOptionMenu)Game.Front;
        var model = OptionsModel.instance;
        Assert.Equal(("FieldOfView", "60"), (Game.Selected, a.fovSliderPairText.text));
        // Each right press adds 1 to the field of view, so 60 becomes 62.
        Keys(KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal("62", a.fovSliderPairText.text);
        var before = (QualitySettings.antiAliasing, QualitySettings.vSyncCount, QualitySettings.shadowProjection, QualitySettings.shadowResolution);
        // Four rows are each moved one step and pressed. Only their labels change until Apply.
        for (int i = 0; i < 4; i++)
            Keys(KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal(new[] { "4 Samples", "Double Buffer", "Close Fit", "Low" }, new[] { a.antialiasingButtonText, a.vsyncButtonText, a.shadowProjectionButtonText, a.shadowResolutionButtonText }.Select(t => t.text));
        Assert.Equal("Apply Settings", a.applyButtonText.text);
        // Terrain details and anisotropic filtering take effect at once, while the field of view
        // and the four quality settings wait for Apply.
        Keys(KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal((false, AnisotropicFiltering.Disable), (model.drawTerrainDetails, QualitySettings.anisotropicFiltering));
        Assert.True(a.terrainDetailCross.activeSelf);
        Assert.Equal(60f, model.fovSetting);
        Assert.Equal(before, (QualitySettings.antiAliasing, QualitySettings.vSyncCount, QualitySettings.shadowProjection, QualitySettings.shadowResolution));
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal("Current Settings Applied", a.applyButtonText.text);
        Assert.Equal(62f, model.fovSetting);
        Assert.Equal((4, 2, ShadowProjection.CloseFit, ShadowResolution.Low), (QualitySettings.antiAliasing, QualitySettings.vSyncCount, QualitySettings.shadowProjection, QualitySettings.shadowResolution));
        Assert.Empty(first.Problems);

        // After a restart, the applied field of view and the terrain choice are kept, and custom
        // quality is on.
        using var game = new Game(first.SavePath);
        Assert.Equal((62f, false, true), (OptionsModel.instance.fovSetting, OptionsModel.instance.drawTerrainDetails, OptionsModel.instance.customQuality));
    }

    [Fact]
    public void CreditsDarkenScrollAndSlideTheGodsInTurn()
    {
        using var game = new Game();
        Open(4, "credits");
        var credits = (CreditsScroll)Game.Front;
        Image background = MenuSystem.instance.activeBackground.backgroundImage;
        // Within 60 frames the background darkens to grey 0.12, the scroll sits at the top, and no
        // god is shown yet.
        Game.RunUntil(() => background.color == new Color(0.12f, 0.12f, 0.12f), "darkened background", 60);
        Assert.Equal(1f, credits.scrollRect.verticalNormalizedPosition);
        Assert.All(credits.gods, g => Assert.False(g.gameObject.activeSelf));
        // After 60 frames the first god appears. Over 30 more frames the text scrolls, and the god
        // slides left while partly faded.
        PlayerLoop.RunFrames(60);
        Image ra = credits.gods[0];
        Vector2 start = ra.rectTransform.anchoredPosition;
        Assert.True(ra.gameObject.activeSelf);
        PlayerLoop.RunFrames(30);
        Assert.InRange(credits.scrollRect.verticalNormalizedPosition, 0.01f, 0.99f);
        Assert.True(ra.rectTransform.anchoredPosition.x < start.x);
        Assert.InRange(ra.color.a, 0.01f, 0.99f);
        // The second god appears within 600 frames, and by then the first is hidden.
        Game.RunUntil(() => credits.gods[1].gameObject.activeSelf, "the second god", 600);
        Assert.False(ra.gameObject.activeSelf);
        // Escape brightens the background back to white before main returns.
        Game.Press(KeyCode.Escape);
        Game.RunUntil(() => background.color == Color.white, "lightened background", 60);
        At("main");
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void QuitAsksFirstCancelClosesAndQuitEndsTheProgram()
    {
        using var game = new Game();
        Game.Press(KeyCode.Return);
        At("main");
        Back("mainBase");
        // Escape on mainBase opens the quit question.
        Back("confirmation");
        Assert.Equal(new[] { "Quit Game?", "Quit", "Cancel" }, Texts);
        // Right selects Cancel, which closes the question without quitting.
        Keys(KeyCode.RightArrow, KeyCode.Return);
        At("mainBase");
        Assert.False(PlayerLoop.quitRequested);
        Game.Press(KeyCode.Return);
        At("main");
        // Up from the top button reaches the one that opens the quit question.
        Keys(KeyCode.UpArrow, KeyCode.Return);
        At("confirmation");
        // Confirming Quit sets PlayerLoop.quitRequested.
        Game.Press(KeyCode.Return);
        Assert.True(PlayerLoop.quitRequested);
        Assert.Empty(game.Problems);
    }
}
