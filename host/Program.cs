// The start: boots the game and runs the player loop on typed keys (see README.md).
using System;
using System.IO;
using System.Linq;
using System.Text;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// These frames run after each key is released, so what the press set off can play out before
    /// the next word or the screen description.
    /// </summary>
    const int FramesAfterPress = 9;
    /// <summary>
    /// There are four virtual pads, named Pad1 to Pad4, attached to InputManager before boot; typed
    /// words address them as Pad&lt;n&gt;.&lt;control&gt;.
    /// </summary>
    static readonly Gamepad[] pads = new Gamepad[4];

    public static void Main()
    {
        string dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(dataPath))
            dataPath = Path.Combine(AppContext.BaseDirectory, "save");
        Directory.CreateDirectory(dataPath);

        for (int i = 0; i < pads.Length; i++)
        {
            pads[i] = new Gamepad("Pad" + (i + 1));
            InputManager.AttachDevice(pads[i]);
        }

        Boot.Start(dataPath);
        PlayerLoop.RunFrames(2);
        Console.WriteLine(DescribeScreen());

        string line;
        // Each line is split on spaces and tabs, and its words run from left to right. A screen
        // description follows every line, and the loop ends on quit or at the end of input.
        while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length && !PlayerLoop.quitRequested; i++)
            {
                // "wait N" runs N frames and skips the number; a "wait" with no number after it is
                // passed to Press like any other key word.
                if (words[i] == "wait" && i + 1 < words.Length && int.TryParse(words[i + 1], out int frames))
                {
                    PlayerLoop.RunFrames(frames);
                    i++;
                }
                else
                {
                    Press(words[i]);
                }
            }
            Console.WriteLine(DescribeScreen());
        }
    }

    static void Press(string word)
    {
        Action<bool> set;
        int dot = word.IndexOf('.');
        // For Pad2.Action1 the dot is at 4, Substring(3, 1) gives 2 and the control is Action1, so
        // pads[1] is driven. The check dot > 3 demands at least one digit, and the range check
        // rejects Pad0 and Pad5.
        if (word.StartsWith("Pad") && dot > 3 && int.TryParse(word.Substring(3, dot - 3), out int pad) && pad >= 1 && pad <= pads.Length
            && Enum.TryParse(word.Substring(dot + 1), out InputControlType control))
        {
            set = down => pads[pad - 1].SetControl(control, down ? 1f : 0f);
        }
        else if (Enum.TryParse(word, out KeyCode key))
        {
            set = down => Input.SetKey(key, down);
        }
        else
        {
            Console.WriteLine("Unknown key: " + word);
            return;
        }
        set(true);
        PlayerLoop.RunFrame();
        set(false);
        PlayerLoop.RunFrames(FramesAfterPress);
    }

    /// <summary>
    /// The front-most menu under the canvas (the last one on screen), the selected object and the
    /// texts shown in that menu.
    /// </summary>
    public static string DescribeScreen()
    {
        StringBuilder text = new StringBuilder();
        Menu front = FrontMenu();
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        text.Append("[menu] ").AppendLine(front != null ? front.name : "none");
        text.Append("[selected] ").AppendLine(selected != null ? selected.name : "none");
        if (front != null)
        {
            // Empty texts are dropped and the rest are joined with " | "; this last line ends with
            // no newline.
            string[] texts = front.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToArray();
            text.Append("[texts] ").Append(string.Join(" | ", texts));
        }
        return text.ToString();
    }

    public static Menu FrontMenu()
    {
        Transform canvas = MenuSystem.instance.mainCanvas.transform;
        float halfWidth = canvas.GetComponent<RectTransform>().rect.width / 2f;
        Menu front = null;
        // Only direct children of the canvas count, and each match overwrites the one before. So
        // the last active Menu sibling whose local x is within half the canvas width wins: with a
        // width of 1920, a menu at x 1920 is passed over and one at x 0 is kept.
        foreach (Transform child in canvas)
        {
            Menu menu = child.GetComponent<Menu>();
            if (menu != null && child.gameObject.activeInHierarchy && Mathf.Abs(child.localPosition.x) < halfWidth)
                front = menu;
        }
        return front;
    }
}
