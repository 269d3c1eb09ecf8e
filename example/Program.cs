// The start: does the host's part that Unity does for the game. It builds the three scenes as the
// engine would load them (0 logo, 1 movie, 2 main), runs frames at real-time pace and reads one
// command a line from standard input, printing the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Utils;
using Plugins.Downloader;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

/// <summary>
/// The game is only built from code here, so this class plays the editor's part too: it creates
/// every scene object, wires the serialized fields an editor would fill, then drives frames from
/// console commands.
/// </summary>
public static class Host
{
    /// <summary> Frames at real-time pace; off, they run as fast as they can. </summary>
    public static bool Paced = true;

    /// <summary>
    /// Each command line is followed by a fresh screen dump, even after a failed command, so the
    /// effect or the error shows at once.
    /// </summary>
    public static void Main()
    {
        // This must come before Engine.Load(0), which calls Scenes[0]() and would throw on an
        // empty list.
        RegisterScenes();
        Engine.Load(0);
        Print();
        string command;
        // ReadLine gives null at the end of input, so piping a script of commands in runs it and
        // then exits.
        while ((command = Console.ReadLine()) != null)
        {
            try
            {
                Run(command);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Cannot do \"{command}\": {e.Message}");
            }
            Print();
        }
    }

    /// <summary> wait S, click [N], key K, press NAME, type NAME TEXT, call METHOD [ARG] </summary>
    public static void Run(string command)
    {
        // A limit of three parts keeps spaces in the last one: "type Nickname Jo Doe" gives
        // ["type", "Nickname", "Jo Doe"].
        var words = command.Split(' ', 3);
        // Null when the command has no argument; the parse calls below then throw and Main reports
        // it.
        var argument = words.ElementAtOrDefault(1);
        switch (words[0])
        {
            case "wait":
                // Whole frames of Time.deltaTime run until the seconds are used up, so "wait 1"
                // runs about 50 frames of 0.02 s; "wait 0" runs none.
                for (float left = float.Parse(argument); left > 0; left -= Time.deltaTime) Step();
                break;
            case "click":
                // Defaults to one click. Each click gets its own frame, because Engine.Step clears
                // the mouse state at the end of each frame.
                for (int i = int.Parse(argument ?? "1"); i > 0; i--)
                {
                    Engine.Click();
                    Step();
                }
                break;
            case "key":
                // The key is held only for the one frame stepped right after; an unknown key name
                // throws in Enum.Parse.
                Engine.Press(Enum.Parse<KeyCode>(argument));
                Step();
                break;
            case "press":
                // The handler runs at once with no frame stepped; anything it leaves for Update or
                // coroutines shows only after a later wait, click or key.
                Find<Button>(argument).onClick.Invoke();
                break;
            case "type":
                Find<InputField>(argument).text = words.ElementAtOrDefault(2) ?? string.Empty;
                break;
            case "call":
                // GetMethod(string) finds public methods only, and only active objects are
                // searched. The one argument is always passed as a string, so the method must take
                // a single string or nothing.
                var target = Object.FindObjectsOfType<MonoBehaviour>(false).First(c => c.GetType().GetMethod(argument) != null);
                target.GetType().GetMethod(argument).Invoke(target, words.Length > 2 ? new object[] { words[2] } : null);
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    static void Step()
    {
        Engine.Step();
        // With pacing on, each 0.02 s frame also takes about 20 ms of real time.
        if (Paced) Thread.Sleep((int)(Time.deltaTime * 1000));
    }

    /// <summary> The active component of that type on the object of that name. </summary>
    public static T Find<T>(string name) where T : Object =>
        Object.FindObjectsOfType<Behaviour>(false).OfType<T>().First(c => ((Component)(object)c).gameObject.name == name);

    /// <summary>
    /// The log is cleared after printing, so each logged sound or animation appears only once.
    /// </summary>
    static void Print()
    {
        Console.WriteLine($"--- scene {Engine.ActiveScene}, {Time.time:0.00}s");
        foreach (var root in Engine.Objects.Where(o => o.transform.parent == null)) Print(root.transform, string.Empty);
        foreach (var line in Engine.Log) Console.WriteLine("> " + line);
        Engine.Log.Clear();
    }

    static void Print(Transform transform, string indent)
    {
        var go = transform.gameObject;
        // An inactive object is skipped with its whole subtree, matching what would be on screen.
        if (!go.activeSelf) return;
        var line = indent + go.name;
        var text = go.GetComponent<Text>();
        if (text) line += ": " + text.text;
        var field = go.GetComponent<InputField>();
        if (field) line += " [" + field.text + "]";
        var graphic = go.GetComponent<Graphic>();
        if (graphic && !graphic.color.Equals(Color.white)) line += " " + graphic.color;
        var image = go.GetComponent<Image>();
        if (image && image.fillAmount < 1) line += $" fill {image.fillAmount:0.00}";
        var video = go.GetComponent<VideoPlayer>();
        // This reads clip.length, so any object with a VideoPlayer needs a clip by then, as the
        // movie scene sets.
        if (video) line += $" video {video.time:0.0}/{video.clip.length}s";
        Console.WriteLine(line);
        foreach (var child in transform.children) Print(child, indent + "  ");
    }

    /// <summary>
    /// List order is the build index used by Engine.Load: 0 logo, 1 movie, 2 main. Clearing first
    /// keeps a second call from appending duplicate scenes.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.Scenes.Clear();
        Engine.Scenes.Add(() =>
        {
            var logo = Add<LogoInOut>("Logo", null);
            // Set and Get reach private fields by name; a misspelled name gives a null FieldInfo
            // and a NullReferenceException.
            Set(logo, "bgTweenTime", 0.5f);
            Set(logo, "inTime", 0.5f);
            Set(logo, "showTime", 1f);
            Set(logo, "outTime", 0.5f);
        });
        Engine.Scenes.Add(() =>
        {
            var movie = Add<MovieIntro>("Movie", null);
            var player = (VideoPlayer)Get(movie, "player");
            player.clip = new VideoClip { name = "Intro", length = 2 };
        });
        // Scenes are built inside Engine.Load, where Refresh is held off, so no Awake runs until
        // every object here exists; Game.Awake then finds all singletons, inactive panels
        // included.
        Engine.Scenes.Add(() =>
        {
            // Game, Downloader and Canvas are root objects, so Wire hands these same components to
            // any later field of their type instead of making new ones.
            Add<Game>("Game", null).gameObject.AddComponent<DebugLog>();
            Add<Downloader>("Downloader", null);
            var canvas = Add<MainGameUI>("Canvas", null).transform;
            Add<BlockingScreen>("BlockingScreen", canvas);
            Add<IntroUIPanel>("IntroUIPanel", canvas, false);
            var view = Add<MainGameView>("MainGameView", canvas).transform;

            var nickname = Add<NicknameChanger>("Nickname", Add<MainMenuUIPanel>("MainMenuUIPanel", view).transform);
            // The text field and error text, wired as children of the Nickname object, move under
            // Dialog so that hiding Dialog hides them too.
            var dialog = (Transform)Get(nickname, "Dialog");
            ((Component)Get(nickname, "textfield")).transform.parent = dialog;
            ((Component)Get(nickname, "errorText")).transform.parent = dialog;
            dialog.gameObject.SetActive(false);

            Add<InGameUIPanel>("InGameUIPanel", view, false);
            Add<ClockUIPanel>("ClockUIPanel", view, false);
            var dialogue = Add<DialogueUIPanel>("DialogueUIPanel", view, false);
            // Three option buttons, each with an Image as its target graphic; Game picks its
            // random option from the Buttons count.
            for (int i = 1; i <= 3; i++)
            {
                var option = Add<Button>("Option" + i, dialogue.transform);
                option.targetGraphic = option.gameObject.AddComponent<Image>();
                dialogue.Buttons.Add(option);
            }
            Add<DogUIPanel>("DogUIPanel", view, false);
            Add<SelfieUIPanel>("SelfieUIPanel", view, false);
            var skateboard = Add<SkateboardUIPanel>("SkateboardUIPanel", view, false);
            foreach (var flying in new[] { "Bird", "Ball", "Plane" })
            {
                skateboard.FlyingObjects.Add(Add<AudioSource>(flying, skateboard.transform).gameObject);
            }
            Add<PauseUIPanel>("PauseUIPanel", view).WithBlockingScree = true;
            var summary = Add<SummaryUIPanel>("SummaryUIPanel", view);
            summary.WithBlockingScree = true;

            var leaderboards = Get(summary, "leaderboards");
            foreach (var board in new[] { "daily", "global" })
            {
                // Each board's content moves under its scroll, then gets ten Text lines stored in
                // ScoresDaily or ScoresGlobal as a List<Text>.
                var content = (Transform)Get(leaderboards, board + "Content");
                content.parent = (Transform)Get(leaderboards, board + "Scroll");
                var lines = Enumerable.Range(1, 10).Select(i => Add<Text>(board + i, content)).ToList();
                Set(leaderboards, board == "daily" ? "ScoresDaily" : "ScoresGlobal", lines);
            }
        });
    }

    /// <summary> A new object holding a new component whose fields are wired as Wire says. </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Behaviour, new()
    {
        // The object is parented and its active state set before the component is added, so the
        // component is created already in place.
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        var component = go.AddComponent<T>();
        Wire(component);
        return component;
    }

    /// <summary>
    /// Each empty serialized field of the game's component types gets the component of that type on
    /// a root object, else a new child object named after the field, holding a blank one, itself wired.
    /// </summary>
    static void Wire(Component owner)
    {
        // Walks the base classes until the engine's own assembly, so inherited fields of game
        // classes are wired but fields of engine classes are not; DeclaredOnly visits each field
        // once.
        for (var type = owner.GetType(); type.Assembly != typeof(Component).Assembly; type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Fields already set, non-component fields, and private fields without
                // SerializeField are left alone, as the editor would serialize none of them.
                if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.GetValue(owner) != null
                    || !field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                // Only Behaviours on root objects are matched, inactive ones too; a field of type
                // Downloader gets the root Downloader component.
                Component component = Object.FindObjectsOfType<Behaviour>(true).FirstOrDefault(c => c.transform.parent == null && field.FieldType.IsInstanceOfType(c));
                if (component == null)
                {
                    var child = new GameObject(field.Name);
                    child.transform.parent = owner.transform;
                    // The new object already owns a RectTransform, so a RectTransform field takes
                    // that one instead of adding another.
                    component = field.FieldType == typeof(RectTransform) ? (Component)child.transform
                        : (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(child, null);
                    Wire(component);
                }
                field.SetValue(owner, component);
            }
        }
    }

    /// <summary>
    /// GetField on the runtime type does not return private fields declared in a base class.
    /// </summary>
    static object Get(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
