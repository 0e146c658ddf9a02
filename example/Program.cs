// The engine's part: builds the scene, registers it as level 0, runs frames at 60 a second in
// real time (--speed N runs N times as fast) and applies typed commands, one a frame. A reader
// thread takes one command a line; end of input quits.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        // The speed factor is read only when there are exactly two arguments and the first is
        // --speed; anything else runs at 1. The number is parsed with the invariant culture, so
        // "--speed 0.5" uses a dot whatever the machine's locale.
        double speed = args.Length == 2 && args[0] == "--speed" ? double.Parse(args[1], CultureInfo.InvariantCulture) : 1;
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        // The reader thread only enqueues lines, and the main loop dequeues them. A "wait N" line
        // sleeps this thread for N real seconds, which delays the commands after it without
        // pausing frames. It is a background thread, so it does not keep the process alive once
        // Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.StartsWith("wait "))
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5), CultureInfo.InvariantCulture)));
                else
                    commands.Enqueue(line);
            }
            // End of input becomes an ordinary quit command placed after every line already
            // queued, so those lines are still applied first.
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Engine.RegisterLevel(0, Scene.Build);
        Engine.LoadLevel(0);
        Stopwatch clock = Stopwatch.StartNew();
        KeyCode tapped = KeyCode.None;
        for (long frame = 0; ; frame++)
        {
            // Frame n is due n / (60 * speed) seconds after start. With --speed 2, frame 120 is
            // due at 1 s. When the loop is behind, wait is not positive, so frames run back to
            // back until they catch up.
            double wait = frame / (60 * speed) - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            // A tap holds its key for exactly one Step. Apply presses it, the Step sees it, and
            // the next iteration releases it before the next command is read.
            if (tapped != KeyCode.None)
                Input.SetKey(tapped, false);
            tapped = KeyCode.None;
            string command;
            // At most one command is taken per frame. Apply returns false only for quit, and the
            // break skips that frame's Step.
            if (commands.TryDequeue(out command) && !Apply(command, ref tapped))
                break;
            Engine.Step();
        }
        Network.Disconnect();
    }

    static bool Apply(string command, ref KeyCode tapped)
    {
        // The command splits into its first word and the rest. Rest is empty when the command has
        // only one word, so "look" and "quit" need nothing after them.
        string[] word = command.Trim().Split(new[] { ' ' }, 2);
        string rest = word.Length > 1 ? word[1] : "";
        try
        {
            switch (word[0])
            {
                case "click": GUI.Click(rest); break;
                // The first word of rest is the integer, and the text starts after the first
                // space. "type 2 hello world" gives 2 and "hello world". With no space, IndexOf
                // gives -1, so the text is the whole of rest.
                case "type": GUI.Type(int.Parse(rest.Split(' ')[0]), rest.Substring(rest.IndexOf(' ') + 1)); break;
                case "press": Input.SetKey(Key(rest), true); break;
                case "release": Input.SetKey(Key(rest), false); break;
                case "tap": Input.SetKey(tapped = Key(rest), true); break;
                case "mouse":
                    string[] xy = rest.Split(' ');
                    Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                    break;
                case "mousedown": Input.SetMouseButton(true); break;
                case "mouseup": Input.SetMouseButton(false); break;
                case "touch": Input.AddTouch(); break;
                case "look": Look(); break;
                case "inspect": Inspect(rest); break;
                case "quit": return false;
                case "": break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }
        catch (FormatException e)
        {
            Console.WriteLine(command + ": " + e.Message);
        }
        return true;
    }

    /// <summary>
    /// Matching is case-insensitive, so "space" and "Space" give the same KeyCode.
    /// </summary>
    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    // What the screen would show.
    public static void Look()
    {
        Console.WriteLine("GUI:");
        foreach (GUIControl c in GUI.controls)
            Console.WriteLine("  " + c);
        Console.WriteLine("texts:");
        // Text meshes whose text is empty are left out of the listing.
        foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>().Where(t => t.text != ""))
            Console.WriteLine("  " + t.name + ": " + t.text);
        // Only sources that are playing are listed, each as clip name followed by the owning
        // object's name in brackets.
        Console.WriteLine("sounds: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>()
            .Where(a => a.isPlaying).Select(a => a.clip.name + " (" + a.name + ")")));
        Console.WriteLine("quality: " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }

    public static void Inspect(string name)
    {
        // OrderBy puts false first, so active objects come before inactive ones. An active object
        // therefore wins over an inactive one with the same name, and the stable sort keeps scene
        // order among equals.
        GameObject go = Engine.Objects().OrderBy(o => !o.activeInHierarchy).FirstOrDefault(o => o.name == name);
        if (go == null)
        {
            Console.WriteLine("no object " + name);
            return;
        }
        Console.WriteLine(go.name + " at " + go.transform.position + (go.activeInHierarchy ? "" : " (inactive)") + ", tag " + go.tag +
            ", parent " + (go.transform.parent != null ? go.transform.parent.name : "none"));
        for (int i = 0; i < go.transform.childCount; i++)
            Console.WriteLine("  child " + go.transform.GetChild(i).name + " at " + go.transform.GetChild(i).position);
        foreach (Component c in go.GetComponents<Component>())
        {
            Console.WriteLine("  " + c.GetType().Name);
            // Only public instance fields are listed, read by reflection on each component's
            // runtime type.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                Console.WriteLine("    " + f.Name + " = " + Show(f.GetValue(c)));
        }
    }

    static string Show(object value)
    {
        // Arrays and lists print in brackets, with each element passed through Show again, so
        // nested lists print recursively.
        if (value is IList && !(value is string))
            return "[" + string.Join(", ", ((IList)value).Cast<object>().Select(Show)) + "]";
        Object o = value as Object;
        // Engine objects print by name. The test on o uses the engine's boolean conversion, so a
        // destroyed object prints as null.
        if (o is GameObject || o is Component)
            return o ? o.name : "null";
        return value == null ? "null" : value.ToString();
    }
}
