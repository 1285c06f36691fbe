// Rules the menu jobs rest on: menu history, name entry, controller pairing.
using System;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using static MenuTests;

public class MenuRuleTests
{
    /// <summary>
    /// Runs one menu action, then waits with MenuTests.At until the named view is in front and has
    /// control, so each history step is settled before the next one runs.
    /// </summary>
    static void Go(Action step, string view)
    {
        step();
        At(view);
    }

    [Fact]
    public void HistoryGoesForwardBackCutsAndFallsBackOnImplicitMenus()
    {
        using var game = new Game();
        MenuSystem ms = MenuSystem.instance;
        Go(() => ms.SwitchToMenu(FullScreenMenus.main), "main");
        Go(() => ms.SwitchToMenu(FullScreenMenus.levelSelect), "levelSelect");
        Go(ms.GoBackMenu, "main");
        Go(() => ms.SwitchToMenu(FullScreenMenus.levelSelect), "levelSelect");
        Go(ms.GoBackMenu, "main");
        Go(() => ms.SwitchToMenu(FullScreenMenus.options), "options"); // replaces levelSelect ahead in the history
        Go(() => ms.SwitchToMenu(FullScreenMenus.levelSelect), "levelSelect");
        Go(ms.GoBackMenu, "options");
        Go(() => ms.SwitchToMenu(FullScreenMenus.main), "main"); // the menu just behind: a step back
        // With no history left, going back from main lands on mainBase, and going back from
        // mainBase stays there.
        Go(ms.GoBackMenu, "mainBase");
        Go(ms.GoBackMenu, "mainBase");
        // No history left: each menu's implicit back menu (level select's depends on the players).

        Go(() => { ms.ClearAllMenus(); ms.SwitchToMenu(FullScreenMenus.levelDetail); }, "levelDetail");
        // After ClearAllMenus there is no history, so each back step follows the implicit chain
        // from level detail to level select, then to main, then to mainBase.
        Go(ms.GoBackMenu, "levelSelect");
        Go(ms.GoBackMenu, "main");
        Go(ms.GoBackMenu, "mainBase");
        // Once two players are registered, level select's implicit back menu becomes multiplayer
        // setup instead of main.
        MultiplayerController.instance.AddPlayer("ANN", ControllerID.KB);
        MultiplayerController.instance.AddPlayer("BOB", ControllerID.P1);
        Go(() => { ms.ClearAllMenus(); ms.SwitchToMenu(FullScreenMenus.levelSelect); }, "levelSelect");
        Go(ms.GoBackMenu, "multiplayerSetup");
        Assert.Empty(game.Problems);
    }

    [Fact]
    public void NameEntryRefusesEmptyAndTakenNamesKeepsTwelveLettersAndEscapeCancelsTheJoin()
    {
        using var game = new Game();
        // Opens main menu button 1, which reaches multiplayer setup.
        Open(1, "multiplayerSetup");
        Game.Press(KeyCode.Return);
        At("addPlayer");
        Game.Press(KeyCode.Return);
        At("textEntry");
        Game.Type("AB");
        // Escape during name entry cancels the whole join, so no player is registered.
        Game.Press(KeyCode.Escape);
        At("multiplayerSetup");
        Assert.Equal(0, MultiplayerController.instance.GetRegisteredPlayerCount());

        Game.Press(KeyCode.Return);
        At("addPlayer");
        Game.Press(KeyCode.Return);
        At("textEntry");
        var entry = ((TextEntryPopUp)Game.Front).enteredStringDisplay;
        Assert.Equal("", entry.text);
        // Submitting an empty name is refused, and the entry stays open.
        Game.Press(KeyCode.Return);
        At("textEntry");
        // Thirteen letters are typed; only the first twelve are kept.
        Game.Type("ABCDEFGHIJKLM");
        Assert.Equal("ABCDEFGHIJKL", entry.text);
        // Backspace and Delete each remove one letter, so the 12 letters become 10.
        Game.Press(KeyCode.Backspace);
        Game.Press(KeyCode.Delete);
        Assert.Equal("ABCDEFGHIJ", entry.text);
        Game.Press(KeyCode.Return);
        At("multiplayerSetup");

        Game.Press(KeyCode.Return);
        At("addPlayer");
        Game.Press(1, InputControlType.Action1);
        At("textEntry");
        Game.Type("ABCDEFGHIJ");
        // Pad 1 tries the name the keyboard player already took. The entry is refused and stays
        // open until a "K" makes the name unique.
        Game.Press(1, InputControlType.Action1);
        At("textEntry");
        Game.Type("K");
        Game.Press(1, InputControlType.Action1);
        At("multiplayerSetup");
        Assert.Equal(new[] { "ABCDEFGHIJ", "ABCDEFGHIJK" }, new[] { 0, 1 }.Select(i => MultiplayerController.instance.registeredPlayers[i].playerName));
        // The keyboard player is paired as KB and pad 1 as P1, in the order they joined.
        Assert.Equal(new[] { ControllerID.KB, ControllerID.P1 }, new[] { 0, 1 }.Select(i => MultiplayerController.instance.registeredPlayers[i].playerControllerID));
        Assert.Empty(game.Problems);
    }

    /// <summary>
    /// Holds the input for one frame and asks the manager which controller it found. It then
    /// releases the input and runs another frame, so the next lookup starts from idle input.
    /// </summary>
    static ControllerID Look(Action<bool> press)
    {
        press(true);
        PlayerLoop.RunFrame();
        ControllerID found = ControllerInputManager.instance.LookForController();
        press(false);
        PlayerLoop.RunFrame();
        return found;
    }

    /// <summary>
    /// Returns a press or release action that sets the given control of Game.Pad(n) to 1 or to 0.
    /// </summary>
    static Action<bool> Pad(int n, InputControlType control = InputControlType.Action1) => down => Game.Pad(n).SetControl(control, down ? 1f : 0f);

    [Fact]
    public void ControllersPairOnceNumberedInOrderAndCancelFreesThem()
    {
        using var game = new Game();
        var cim = ControllerInputManager.instance;
        Action<bool> keyboard = down => Input.SetKey(KeyCode.Return, down);
        // With nothing pressed, no controller is found and the result is Any.
        Assert.Equal(ControllerID.Any, Look(_ => { }));
        Assert.Equal(ControllerID.KB, Look(keyboard));
        // Cancelling frees KB, so the next lookup does not return KB again.
        cim.CancelFoundController(ControllerID.KB);
        // Pad 3 is the first pad found, so it is numbered P1. Numbering follows the order pads are
        // found, not their index.
        Assert.Equal(ControllerID.P1, Look(Pad(3)));
        Assert.Equal(ControllerID.KB, Look(keyboard));
        // A controller that is already paired is not found again, whether keyboard or pad, and the
        // lookup returns Any.
        Assert.Equal(ControllerID.Any, Look(keyboard));
        Assert.Equal(ControllerID.Any, Look(Pad(3)));
        // Start and Command pair a pad as well as Action1 does.
        Assert.Equal(ControllerID.P2, Look(Pad(1, InputControlType.Start)));
        Assert.Equal(ControllerID.P3, Look(Pad(2, InputControlType.Command)));
        // Cancelling P3 drops its input instance. The same pad then pairs as P3 again and is
        // returned as that slot's input.
        cim.CancelFoundController(ControllerID.P3);
        Assert.Null(cim.GetInputInstance(ControllerID.P3));
        Assert.Equal(ControllerID.P3, Look(Pad(2)));
        Assert.Same(Game.Pad(2), cim.GetInputInstance(ControllerID.P3));
        Assert.Empty(game.Problems);
    }
}
