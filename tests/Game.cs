// Test helper: the game as the host starts it (Boot), driven by keys, pads and frames, with the
// errors and exceptions it logs.
using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

public sealed class Game : IDisposable
{
    public readonly List<string> Problems = new List<string>();
    public readonly string SavePath;
    readonly bool ownsSave;
    static readonly List<Gamepad> pads = new List<Gamepad>();

    /// <summary>Boots a fresh game; with a savePath of an earlier Game, a restart on its saved data.</summary>
    public Game(string savePath = null)
    {
        PlayerLoop.Reset();
        foreach (Gamepad pad in pads) InputManager.DetachDevice(pad);
        pads.Clear();
        ownsSave = savePath == null;
        SavePath = savePath ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid())).FullName;
        Application.logMessageReceived += Log;
        Boot.Start(SavePath);
        PlayerLoop.RunFrames(2);
    }

    void Log(string text, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Problems.Add(text);
    }

    /// <summary>The n-th stand-in gamepad (from 1), plugged in on first use.</summary>
    public static Gamepad Pad(int n)
    {
        while (pads.Count < n)
        {
            pads.Add(new Gamepad("Pad" + (pads.Count + 1)));
            InputManager.AttachDevice(pads[pads.Count - 1]);
        }
        return pads[n - 1];
    }

    /// <summary>Holds a key for holdFrames frames, then runs idle frames (menus take a move per 0.1 s).</summary>
    public static void Press(KeyCode key, int holdFrames = 1, int after = 9)
    {
        Input.SetKey(key, true);
        PlayerLoop.RunFrames(holdFrames);
        Input.SetKey(key, false);
        PlayerLoop.RunFrames(after);
    }

    public static void Press(int pad, InputControlType control, int holdFrames = 1, int after = 9)
    {
        Pad(pad).SetControl(control, 1f);
        PlayerLoop.RunFrames(holdFrames);
        Pad(pad).SetControl(control, 0f);
        PlayerLoop.RunFrames(after);
    }

    public static void Type(string keys)
    {
        foreach (char c in keys) Press((KeyCode)Enum.Parse(typeof(KeyCode), c.ToString()));
    }

    public static void RunUntil(Func<bool> condition, string what, int maxFrames = 2000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            PlayerLoop.RunFrame();
        Assert.True(condition(), "never reached: " + what);
    }

    /// <summary>An exposed parameter of the game's mixer, in dB.</summary>
    public static float Mixer(string name)
    {
        Assert.True(AudioController.instance.masterMixer.GetFloat(name, out float db), name + " not set");
        return db;
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        => Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    /// <summary>The front-most menu on screen, as the host prints it.</summary>
    public static Menu Front => Program.FrontMenu();

    public static string Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name;

    public void Dispose()
    {
        Application.logMessageReceived -= Log;
        if (ownsSave && Directory.Exists(SavePath)) Directory.Delete(SavePath, true);
    }
}
