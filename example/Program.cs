// The host: does Unity's part for the game (loads the first scene, runs frames, turns typed commands into input).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Frames run after the first scene loads and after each command that changes input, so the
    /// game has reacted before the next line is read. "wait", "show" and commands that fail their
    /// own checks return before these frames run.
    /// </summary>
    private const int SettleFrames = 5;

    /// <summary>Between pause and resume the app runs no frames, as on a device in the background.</summary>
    private static bool _paused;

    /// <summary>
    /// Takes an optional data folder as the first argument, loads the bootstrap scene, then serves
    /// stdin commands until "quit", end of input or a quit request from the game. Every way out
    /// returns 0. Only a FormatException from a command is caught, so any other exception leaves
    /// Main.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length > 0)
        {
            // Only the first argument is read; later ones are ignored.
            Engine.DataFolder = args[0];
        }
        GameScenes.Register();
        Application.LoadLevel(DirtTrackinConstants.BOOTSTRAP_SCENE);
        // No command is read until these frames have run, or fewer if the game asks to quit first.
        Run(SettleFrames);

        // Stdin is read on its own thread; while no command is waiting the game keeps running in
        // real time, as on a device, so network messages are handled between commands.
        var lines = new System.Collections.Concurrent.BlockingCollection<string>();
        // The reader is a background thread, so a console read still blocked when Main returns
        // does not keep the process alive. At end of input CompleteAdding is called: lines already
        // queued are still taken, and IsCompleted becomes true only once the queue is empty.
        new System.Threading.Thread(() =>
        {
            string read;
            while ((read = Console.ReadLine()) != null)
            {
                lines.Add(read);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Engine.QuitRequested && !lines.IsCompleted)
        {
            // The wait is one frame's length in milliseconds, truncated. With FrameDelta at 0.02
            // it waits up to 20 ms, and on timeout one frame runs, so time keeps passing while no
            // command arrives. A FrameDelta under 0.001 gives a zero wait. While paused, Run(1)
            // does nothing and the loop only waits.
            if (!lines.TryTake(out string line, (int)(Engine.FrameDelta * 1000)))
            {
                Run(1);
                continue;
            }
            // Blank lines are skipped without running any frame.
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // "quit" must be the whole trimmed line; it ends the loop with no further frames.
            if (line == "quit")
            {
                break;
            }
            // The FormatException comes from Number when a slide, press, tilt or wait argument is
            // not a number, an empty one included. It is printed and the next line is read.
            try
            {
                Execute(line);
            }
            catch (FormatException e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// Stops early on a quit request and runs nothing while paused. Every caller, the idle loop
    /// included, therefore advances no time between "pause" and "resume".
    /// </summary>
    private static void Run(int frames)
    {
        for (int i = 0; i < frames && !Engine.QuitRequested && !_paused; i++)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// The first word picks the command and the trimmed rest is its argument. Commands that reach
    /// their break fall through to the settle frames. A null from Find in click, toggle, press or
    /// release also breaks, so those frames run even then.
    /// </summary>
    private static void Execute(string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        GameObject target;
        switch (command)
        {
            case "click":
                if ((target = Find(rest)) != null)
                {
                    Engine.Click(target);
                }
                break;
            case "toggle":
                if ((target = Find(rest)) != null)
                {
                    // Unlike "click", "toggle" refuses an object with no Toggle and then runs no
                    // frames.
                    if (target.GetComponent<Toggle>() == null)
                    {
                        Console.WriteLine("error: '" + rest + "' is not a toggle");
                        return;
                    }
                    Engine.Click(target);
                }
                break;
            case "type":
            {
                // A quoted name may hold spaces, and whatever follows it is the text, possibly
                // empty. For `type "Race name" Speed Week` the field is "Race name" and the text
                // is "Speed Week".
                string name = TakeName(ref rest);
                InputField field = Find(name)?.GetComponent<InputField>();
                if (field == null)
                {
                    Console.WriteLine("error: no input field '" + name + "'");
                    return;
                }
                Engine.TypeText(field, rest);
                break;
            }
            case "slide":
            {
                string name = TakeName(ref rest);
                Slider slider = Find(name)?.GetComponent<Slider>();
                if (slider == null)
                {
                    Console.WriteLine("error: no slider '" + name + "'");
                    return;
                }
                // With no value after the name, Number throws and Main prints the error.
                Engine.SetSlider(slider, Number(rest));
                break;
            }
            case "press":
            {
                string name = TakeName(ref rest);
                if ((target = Find(name)) != null)
                {
                    // The optional number is the pointer's x offset and y is always 0. "press
                    // GasPedal" gives (0, 0) and "press GasPedal 12.5" gives (12.5, 0).
                    Engine.PointerDown(target, new Vector2(rest.Length > 0 ? Number(rest) : 0f, 0f));
                }
                break;
            }
            case "release":
                if ((target = Find(rest)) != null)
                {
                    Engine.PointerUp(target, Vector2.zero);
                }
                break;
            case "swipe":
                Swipe(rest);
                break;
            case "key":
                // Names match case-insensitively. Enum.TryParse also accepts a number as text,
                // whether or not a KeyCode has that value.
                if (!Enum.TryParse(rest, true, out KeyCode key))
                {
                    Console.WriteLine("error: unknown key '" + rest + "'");
                    return;
                }
                Engine.PressKey(key);
                break;
            case "tilt":
                // Only x comes from the argument; y is always 0 and z always -1.
                Engine.SetAcceleration(new Vector3(Number(rest), 0f, -1f));
                break;
            case "gui":
                // The argument must match a listed "[button] " label exactly, case included.
                if (!Engine.GuiLabels.Contains("[button] " + rest))
                {
                    Console.WriteLine("error: no GUI button '" + rest + "'");
                    return;
                }
                Engine.ClickGuiButton(rest);
                break;
            case "wait":
                // Run would do nothing while paused, so the seconds are slept instead. Either
                // branch returns before the settle frames.
                if (_paused)
                {
                    // Real time passes, as for a device left in the background.
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Number(rest)));
                    return;
                }
                // Seconds become whole frames, rounded up. With FrameDelta 0.02, "wait 1" runs 50
                // frames and "wait 0.05" runs ceil(2.5) = 3.
                Run((int)Math.Ceiling(Number(rest) / Engine.FrameDelta));
                return;
            case "pause":
                // The engine is paused before _paused is set and resumed after it is cleared. Both
                // cases then reach the settle frames: after "pause" they run nothing, and after
                // "resume" five frames run at once.
                Engine.Pause(true);
                _paused = true;
                break;
            case "resume":
                _paused = false;
                Engine.Pause(false);
                break;
            case "show":
                // DescribeScreen's lines are framed by fixed start and end lines; no frames run.
                Console.WriteLine("== screen ==");
                foreach (string shown in Engine.DescribeScreen())
                {
                    Console.WriteLine(shown);
                }
                Console.WriteLine("== end ==");
                return;
            default:
                Console.WriteLine("error: unknown command '" + command + "'");
                return;
        }
        Run(SettleFrames);
    }

    /// <summary>A finger moves 200 pixels across the middle of the screen in one frame.</summary>
    private static void Swipe(string direction)
    {
        // Only the four exact lowercase words are accepted; anything else prints an error and sets
        // no touch.
        Vector2 d;
        switch (direction)
        {
            case "left": d = Vector2.left; break;
            case "right": d = Vector2.right; break;
            case "up": d = Vector2.up; break;
            case "down": d = Vector2.down; break;
            default:
                Console.WriteLine("error: swipe left, right, up or down");
                return;
        }
        // On an 800×600 screen, "swipe left" starts at (400, 300), ends at (200, 300) and reports
        // deltaPosition (-200, 0).
        var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 end = start + d * 200f;
        // The Began touch gets one frame and the Ended touch the next, then the list is emptied
        // before Execute's settle frames. While paused, both touches are set and cleared without
        // any frame seeing them.
        Engine.SetTouches(new Touch { position = start, phase = TouchPhase.Began, tapCount = 1 });
        Run(1);
        Engine.SetTouches(new Touch { position = end, deltaPosition = end - start, phase = TouchPhase.Ended, tapCount = 1 });
        Run(1);
        Engine.SetTouches();
    }

    /// <summary>Takes the first word, or a "quoted name", off the front of rest.</summary>
    private static string TakeName(ref string rest)
    {
        string name;
        // A name is quoted only if a closing quote follows. For `"Race name" abc` the close is at
        // index 10, so the name is characters 1 to 9 and rest becomes "abc". Without a close, the
        // quote stays in the first word and Find strips it.
        if (rest.StartsWith("\"", StringComparison.Ordinal) && rest.IndexOf('"', 1) > 0)
        {
            int close = rest.IndexOf('"', 1);
            name = rest.Substring(1, close - 1);
            rest = rest.Substring(close + 1).Trim();
            return name;
        }
        // Unquoted, the name runs to the first space. With no space the whole argument is the name
        // and rest is empty.
        int space = rest.IndexOf(' ');
        name = space < 0 ? rest : rest.Substring(0, space);
        rest = space < 0 ? "" : rest.Substring(space + 1).Trim();
        return name;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same everywhere. Non-numeric text, empty text
    /// included, throws FormatException.
    /// </summary>
    private static float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

    /// <summary>The one active object with that name, or whose path ends with "parent/child"; else prints an error.</summary>
    private static GameObject Find(string path)
    {
        // click, toggle and release pass their argument unparsed, so outer quotes are stripped
        // here; quotes inside the name stay.
        path = path.Trim('"');
        List<GameObject> found = Engine.FindGameObjects(path);
        if (found.Count == 1)
        {
            return found[0];
        }
        if (found.Count == 0)
        {
            Console.WriteLine("error: no active object '" + path + "'");
            return null;
        }
        // For an ambiguous name every match is listed with its full path, built root first by
        // walking parents. Any one can then be named by a longer parent/child suffix.
        var paths = new List<string>();
        foreach (GameObject go in found)
        {
            string full = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                full = t.name + "/" + full;
            }
            paths.Add(full);
        }
        Console.WriteLine("error: '" + path + "' is not unique: " + string.Join(", ", paths));
        return null;
    }
}
