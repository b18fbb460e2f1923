// The host's part: loads the scene through SceneBuilder, then reads one command a line from standard input
// and turns it into frames, clicks, taps, contacts and keys for the engine stand-in. It never calls the game.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a scene from the console. Main takes an optional width and height, builds the scene with
/// SceneBuilder.Load, and keeps its root and Canvas in the two static fields, which Run and Show
/// search by name. It reads lines until input ends or Application.Quit sets Engine.QuitRequested.
/// Run maps each line's first word to an Engine call, to a pause or resume broadcast, or to Show,
/// which prints texts, buttons, pots and bullets. Every live script gets OnApplicationQuit once the
/// loop ends.
/// </summary>
public static class Program
{
    private const string USAGE = "commands: frames N | click NAME | tap X Y | collide A B | key Escape N | pause | resume | show";
    /// <summary>
    /// Paths under Canvas that Show prints, each labelled by its last segment, so
    /// "Bullet/BulletCount" prints as BulletCount.
    /// </summary>
    private static readonly string[] TEXTS = new string[] { "Button1/BestScoreCount", "ScoreCount", "Bullet/BulletCount", "Stage/StageCount", "Bullet/PotCount", "Extra", "FPSCount" };
    private static Transform _root;
    private static Transform _canvas;

    public static void Main(string[] args)
    {
        if (2 == args.Length)
        {
            // Runs only with exactly two arguments; for example, "720 1280" sets the width and
            // height that Camera.ScreenPointToRay uses to turn tap pixels into rays.
            Screen.SetResolution(int.Parse(args[0]), int.Parse(args[1]), true);
        }
        Console.WriteLine($"screen {Screen.width}x{Screen.height}; {USAGE}");
        _root = SceneBuilder.Load().transform;
        _canvas = _root.Find("Canvas");
        string line;
        // QuitRequested is checked before each read, so a command that makes the game quit ends
        // the session right after it.
        while (!Engine.QuitRequested && null != (line = Console.ReadLine()))
        {
            Console.WriteLine("> " + line);
            // A missing word, a bad number or an unknown key name only reprints the usage line;
            // any other exception leaves Main.
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException || exception is ArgumentException)
            {
                Console.WriteLine(USAGE);
            }
        }
        Engine.Broadcast("OnApplicationQuit");
    }

    private static void Run(string[] words)
    {
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "frames":
                Engine.Frames(int.Parse(words[1]));
                break;
            case "click":
                // The name is a path relative to Canvas, such as "Button1" or "Text/Score0";
                // activity is checked here because Engine.Click does not check it.
                Transform target = _canvas.Find(words[1]);
                if (null == target || !target.gameObject.activeInHierarchy)
                {
                    Console.WriteLine(words[1] + " is not an active UI object: nothing happens");
                }
                else
                {
                    Engine.Click(target.gameObject);
                }
                break;
            case "tap":
                Engine.Tap(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "collide":
                GameObject a = GameObject.Find(words[1]), b = GameObject.Find(words[2]);
                if (null == a || null == b)
                {
                    Console.WriteLine("no active object " + (null == a ? words[1] : words[2]));
                }
                else
                {
                    Engine.Collide(a, b);
                }
                break;
            case "key":
                Engine.Key(Enum.Parse<KeyCode>(words[1]), int.Parse(words[2]));
                break;
            case "pause":
            case "resume":
                Engine.Broadcast("OnApplicationPause", "pause" == words[0]);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine(USAGE);
                break;
        }
    }

    /// <summary>What the screen shows, as text.</summary>
    private static void Show()
    {
        Console.WriteLine(string.Join(" | ", TEXTS.Select(path => path.Split('/')[^1] + " " + Text(path))));
        // Extra starts at zero scale, so it reports hidden until a script gives it a positive x
        // scale.
        Console.WriteLine(string.Join(", ", new[] { "Clear", "Fail", "Extra" }.Select(name => name + (0 < _canvas.Find(name).localScale.x ? " shows" : " hidden"))));
        Console.WriteLine("buttons: " + string.Join(" ", Enumerable.Range(0, 21).Where(i => _canvas.Find("Button" + i).gameObject.activeSelf)));
        Console.WriteLine($"skin {White(3, 5)}, bullet {White(7, 13)}, sound {(0 < _canvas.Find("Button2/Sound").GetComponent<Image>().color.a ? "off" : "on")}, "
            + $"BG {_root.Find("BG").GetComponent<SpriteRenderer>().sprite?.name}, camera y {_root.Find("Main Camera").position.y}");
        Transform gm = GameObject.Find("GM").transform;
        Transform[] children = Enumerable.Range(0, gm.childCount).Select(gm.GetChild).ToArray();
        foreach (Transform stage in children.Where(child => child.name.StartsWith("Stage")))
        {
            // a pot that breaks leaves its group for the stage's root
            Transform[] groups = Enumerable.Range(0, stage.childCount).Select(stage.GetChild).Where(child => child.name.StartsWith("Group")).ToArray();
            Console.WriteLine(stage.name + " pots: " + string.Join(" ", groups.SelectMany(group => Enumerable.Range(0, group.childCount).Select(i => group.GetChild(i).name))));
        }
        // Comparing with false skips children without a Rigidbody, whose null isKinematic is not
        // false, and lists those that are not kinematic.
        Console.WriteLine("bullets in flight: " + string.Join(" ", children.Where(child => false == child.GetComponent<Rigidbody>()?.isKinematic).Select(child => child.name)));
    }

    private static string Text(string path)
    {
        Text text = _canvas.Find(path).GetComponent<Text>();
        return 0 == text.color.a ? "(hidden)" : "\"" + text.text + "\"";
    }

    private static int White(int first, int last)
    {
        // Gives the offset of the first white button in the range: for 3 to 5 with Button4 white
        // it returns 4 − 3 = 1; with none white, the default first − 1 gives −1.
        return Enumerable.Range(first, last - first + 1).FirstOrDefault(i => _canvas.Find("Button" + i).GetComponent<Image>().color.Equals(Color.white), first - 1) - first;
    }
}
