// The host: plays Unity's part and no more. Builds the two scenes the game's project held, runs the frame loop,
// starts the game-server stand-in and carries out typed commands (show, click, drag, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using G.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Holds the host's shared state for Boot and Run. Ended becomes true on a quit command, or
    /// when the game itself asks to quit during the frames after a command. Program's read loop
    /// stops on it.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Boot and every command that does something step this many frames afterwards. Work a
        /// command started, such as the scene load begun in Boot or the reaction to a click, gets
        /// frames to run before the captured output is returned.
        /// </summary>
        const int FramesAfterCommand = 5;
        public static bool Ended { get; private set; }

        // Starts a game: save folder (null = the engine's default), server, scene builders, scene 0.
        public static string Boot(string saveDir = null)
        {
            // The steps run in a fixed order. The save folder is set before anything can read it.
            // The server address is assigned before any web request. Both scene builders are
            // registered before any scene is loaded.
            return Capture(() =>
            {
                Ended = false;
                if (saveDir != null) Application.persistentDataPath = saveDir;
                UnityWebRequest.ServerAddress = GameServer.Start();
                SceneManager.RegisterScene(0, BuildEntryScene);
                SceneManager.RegisterScene(1, BuildMainScene);
                SceneManager.LoadSceneAsync(0);
                Frames(FramesAfterCommand);
            });
        }

        // Carries out one typed command; returns what it printed (it is printed as well).
        public static string Run(string command)
        {
            return Capture(() =>
            {
                Console.WriteLine("> " + command);
                // The command is split on spaces with empty entries dropped. For example, "  drag
                // 1  2 3 4 " gives five tokens, and a blank line gives none, so the switch sees
                // "".
                var a = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (a.Length == 0 ? "" : a[0])
                {
                    // A blank line returns at once, so no frames are stepped for it.
                    case "": return;
                    case "show": Show(); break;
                    // The path is cut from the trimmed text after the five letters of "click", not
                    // rebuilt from the tokens. A node name that contains spaces stays whole:
                    // "click Shop/Buy Button" looks up "Shop/Buy Button".
                    case "click": Click(command.Trim().Substring(5).Trim()); break;
                    // The guard needs exactly four numeric arguments. Any other shape falls
                    // through to default, which prints the usage line.
                    case "drag" when a.Length == 5 && a.Skip(1).All(IsNumber): Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4])); break;
                    case "wait" when a.Length == 2 && IsNumber(a[1]): EngineLoop.RunSeconds(F(a[1])); break;
                    // A method with no argument sends an empty string. A bare "phone" has one
                    // token, fails the guard and gets the usage line.
                    case "phone" when a.Length == 2 || a.Length == 3: Phone(a[1], a.Length == 3 ? a[2] : ""); break;
                    // Quit returns before the frames are stepped, and Ended stops Program's loop.
                    case "quit": Ended = true; return;
                    default: Console.WriteLine("commands: show | click PATH | drag X1 Y1 X2 Y2 | wait SECONDS | phone METHOD [ARG] | quit"); return;
                }
                Frames(FramesAfterCommand);
                // This check catches a quit the game requested itself, for example from a button,
                // during the frames above.
                if (Application.quitRequested) { Ended = true; Console.WriteLine("(the game quit)"); }
            });
        }

        /// <summary>
        /// F is only reached for tokens that already passed IsNumber. Both use the invariant
        /// culture, so "1.5" parses the same under any machine locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static bool IsNumber(string s) => float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _);

        static void Frames(int n)
        {
            // The loop stops early once the game requests quit, so no frame runs after quitting.
            for (int i = 0; i < n && !Application.quitRequested; i++) EngineLoop.Frame();
        }

        // Scene 0: the privacy/entry screen.
        static void BuildEntryScene()
        {
            var view = Object.Instantiate(Resources.Load<GameObject>("EntryView"));
            // Instantiate appends "(Clone)" to the name. The name is reset because show, click and
            // Find all start paths with the view's name.
            view.name = "EntryView";
            AddCameraAndEventSystem();
        }

        // Scene 1: GameMain, UIManager with its canvas layers, a camera and an event system.
        static void BuildMainScene()
        {
            var ui = new GameObject("UIManager");
            ui.SetActive(false);   // UIManager.Awake reads CanvasLayers: build them first
            var layers = new GameObject("CanvasLayers");
            layers.AddComponent<Canvas>();
            layers.transform.SetParent(ui.transform, false);
            // One child canvas is made for each CanvasLayerOption name, in enum order. Views
            // treats later children as higher layers, so this order is the stacking order.
            foreach (var name in Enum.GetNames(typeof(CanvasLayerOption)))
            {
                var layer = new GameObject(name);
                layer.AddComponent<Canvas>();
                layer.transform.SetParent(layers.transform, false);
            }
            // The component is added while its object is inactive, so Awake waits for
            // SetActive(true). By then every layer child exists.
            ui.AddComponent<UIManager>();
            ui.SetActive(true);
            new GameObject("GameMain").AddComponent<GameMain>();
            AddCameraAndEventSystem();
        }

        static void AddCameraAndEventSystem()
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.transform.position = new Vector3(0, 0, -10);
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        // The open views, topmost first: later canvas layer and later sibling are on top.
        static List<GameObject> Views(bool activeOnly)
        {
            // Layers are walked from last to first, and the views in each layer from last child to
            // first. With layers A and B each holding x then y, the order is B/y, B/x, A/y, A/x.
            // The entry view, if any, comes last.
            var views = new List<GameObject>();
            if (UIManager.Instance)
            {
                var layers = UIManager.Instance.transform.Find("CanvasLayers");
                for (int l = layers.childCount - 1; l >= 0; l--)
                    for (int i = layers.GetChild(l).childCount - 1; i >= 0; i--)
                        views.Add(layers.GetChild(l).GetChild(i).gameObject);
            }
            var entry = Object.FindObjectOfType<EntryView>();
            if (entry) views.Add(entry.gameObject);
            // Show asks for active views only. Find and PathOf pass false, so they also reach
            // hidden views.
            return views.Where(v => !activeOnly || v.activeInHierarchy).ToList();
        }

        static void Show()
        {
            var views = Views(true);
            if (views.Count == 0) Console.WriteLine("(no view open)");
            foreach (var v in views)
            {
                Console.WriteLine(v.name);
                Walk(v.transform, "", v.name, false);
            }
        }

        static void Walk(Transform t, string path, string view, bool blocked)
        {
            // Only activeSelf is checked, node by node. Returning here skips the whole subtree of
            // an inactive node.
            if (!t.gameObject.activeSelf) return;
            var group = t.GetComponent<CanvasGroup>();
            // Blocking is inherited. Below any CanvasGroup that is non-interactable or doesn't
            // block raycasts, nothing is listed as clickable, though its text still prints.
            blocked |= group && (!group.interactable || !group.blocksRaycasts);
            var text = t.GetComponent<Text>();
            if (text && text.enabled && text.font && !string.IsNullOrEmpty(text.text))   // a Text with no font draws nothing
                Console.WriteLine($"  {(path == "" ? "." : path)}: \"{text.text.Replace("\n", "\\n")}\"");
            var button = t.GetComponent<Button>();
            // A node counts as clickable if it has an enabled, interactable Button, or any other
            // pointer click handler. Handlers that are Behaviours must be enabled; other handler
            // components always count.
            bool clickable = (button && button.interactable && button.enabled) ||
                t.GetComponents<Component>().Any(c => c is IPointerClickHandler && !(c is Button) && (!(c is Behaviour b) || b.enabled));
            if (clickable && !blocked) Console.WriteLine($"  click {view}{(path == "" ? "" : "/" + path)}");
            for (int i = 0; i < t.childCount; i++)
                Walk(t.GetChild(i), path == "" ? Segment(t.GetChild(i)) : path + "/" + Segment(t.GetChild(i)), view, blocked);
        }

        // PATH = view name, then the node's path under the view root.
        public static GameObject Find(string path)
        {
            // Only the first slash separates the view name. "MainView/Panel/Ok#2" gives view
            // "MainView" and rest "Panel/Ok#2". A path with no slash names the view root.
            int cut = path.IndexOf('/');
            string view = cut < 0 ? path : path.Substring(0, cut), rest = cut < 0 ? "" : path.Substring(cut + 1);
            // Several views can share a name. Active ones are tried first, and the first view
            // under which the whole path resolves wins.
            foreach (var v in Views(false).Where(v => v.name == view).OrderBy(v => v.activeInHierarchy ? 0 : 1))
            {
                var node = v.transform;
                foreach (var seg in rest.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    var c = node;
                    node = null;
                    // Each segment takes the first child whose Segment matches. If no child
                    // matches, this view is given up and the next one with the name is tried.
                    for (int i = 0; i < c.childCount && !node; i++)
                        if (Segment(c.GetChild(i)) == seg) node = c.GetChild(i);
                    if (!node) break;
                }
                if (node) return node.gameObject;
            }
            return null;
        }

        // A node's name in a path; the 2nd, 3rd... sibling of the same name is `name#2`, `name#3`...
        static string Segment(Transform t)
        {
            int same = 1;
            // Same-named siblings before this one are counted. The third "Item" under one parent
            // becomes "Item#3". A node with no parent keeps its plain name.
            for (int i = 0; t.parent && t.parent.GetChild(i) != t; i++)
                if (t.parent.GetChild(i).name == t.name) same++;
            return same == 1 ? t.name : t.name + "#" + same;
        }

        // The path `show` prints for a node (view name first).
        public static string PathOf(GameObject go)
        {
            var views = Views(false);
            var names = new List<string>();
            // The walk goes upward until it meets a view object. The view adds its plain name, and
            // each node below it adds its Segment. An object under no known view gives null.
            for (var t = go.transform; t; t = t.parent)
            {
                if (views.Contains(t.gameObject)) { names.Insert(0, t.name); return string.Join("/", names); }
                names.Insert(0, Segment(t));
            }
            return null;
        }

        static void Click(string path)
        {
            var go = Find(path);
            if (!go) { Console.WriteLine("no such node: " + path); return; }
            // A non-null result is the reason the click was refused, and it is printed with the
            // path.
            var refusal = EventSystem.Click(go);
            if (refusal != null) Console.WriteLine($"refused: {path}: {refusal}");
        }

        static void Drag(float x1, float y1, float x2, float y2)
        {
            // The drag presses at the start, makes six evenly spaced moves and releases at the
            // end, one frame each, eight frames in all. From (0,0) to (60,0) the pointer passes x
            // = 10, 20, 30, 40, 50, 60.
            const int steps = 6;
            Input.SetMouse(true, new Vector3(x1, y1, 0));
            EngineLoop.Frame();
            for (int i = 1; i <= steps; i++)
            {
                Input.SetMouse(true, Vector3.Lerp(new Vector3(x1, y1, 0), new Vector3(x2, y2, 0), i / (float)steps));
                EngineLoop.Frame();
            }
            Input.SetMouse(false, new Vector3(x2, y2, 0));
            EngineLoop.Frame();
        }

        // A call from the phone into the game (DataStatistics' *_A2U handlers), as the Android stand-in sends its ad answer.
        // Ad results stay the ad stand-in's own answer.
        static void Phone(string method, string arg)
        {
            // Names starting with "AdResult" are turned away here. Every other method is
            // forwarded, with its argument, to the DataStatistics object.
            if (method.StartsWith("AdResult")) Console.WriteLine("refused: " + method + ": ad results come from the ad stand-in only");
            else AndroidJavaObject.SendToGame("DataStatistics", method, arg);
        }

        // Runs a step with Console.Out copied into a buffer; returns the copy.
        static string Capture(Action step)
        {
            var outer = Console.Out;
            var copy = new StringWriter();
            // Each write goes both to the real console and to the buffer. The finally block
            // restores the original writer even if the step throws, so Console.Out is never left
            // pointing at the Tee.
            Console.SetOut(TextWriter.Synchronized(new Tee(outer, copy)));
            try { step(); }
            finally { Console.Out.Flush(); Console.SetOut(outer); }
            return copy.ToString();
        }

        /// <summary>
        /// Only Write(char), Write(string) and Flush are overridden. TextWriter's other Write and
        /// WriteLine overloads end up in these, so both writers get all output. The encoding
        /// reported is the first writer's.
        /// </summary>
        sealed class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding => a.Encoding;
            public override void Write(char c) { a.Write(c); b.Write(c); }
            public override void Write(string s) { a.Write(s); b.Write(s); }
            public override void Flush() { a.Flush(); b.Flush(); }
        }
    }
}
