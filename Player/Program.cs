// The headless player: does the Unity host's part. It fills the Resources registry, registers the
// scene builders, starts the game-server stand-in on loopback, loads Home and runs frames, reading
// typed commands from standard input as its input device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        /// <summary>When set (the interactive player), frames run at 60 per second of real time, as a device's would.</summary>
        static bool s_realTime;
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        static long s_frames;

        public static int Main(string[] args)
        {
            using (var server = Boot())
            {
                s_realTime = true;
                HostPhysics.Start(true);
                SceneManager.LoadScene("Home");
                Step();
                string line;
                while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    Console.WriteLine("> " + line);
                    try { if (!Run(line.Trim())) break; }
                    catch (Exception ex)
                    {
                        // As in Unity, an exception from a handler is logged and the game goes on.
                        Debug.LogException(ex);
                    }
                }
                if (!Engine.QuitRequested) Application.Quit();
            }
            return 0;
        }

        /// <summary>Registers assets and scenes and starts the server stand-in, its store kept in the data folder; the API base URL setting points at it.</summary>
        public static ApiServer.ApiServer Boot()
        {
            var server = new ApiServer.ApiServer(0, System.IO.Path.Combine(Application.persistentDataPath, "ApiServer.json"));
            server.Start();
            Environment.SetEnvironmentVariable(Scenes.ApiUrlSetting, server.BaseUrl);
            Assets.Register();
            Scenes.Register();
            return server;
        }

        /// <summary>Runs one typed command; false ends the input.</summary>
        public static bool Run(string line)
        {
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "screen":
                    PrintScreen();
                    break;
                case "click":
                    var button = Visible<Button>(args, out string buttonName);
                    if (button == null) Console.WriteLine("no visible button " + buttonName);
                    else if (!button.IsInteractable()) Console.WriteLine(buttonName + " is not interactable");
                    else Queue(button.transform, button.transform.position, EventTriggerType.PointerClick);
                    Step();
                    break;
                case "type":
                    var field = Find<InputField>(parts[1]);
                    if (field == null) Console.WriteLine("no active input field " + parts[1]);
                    else { field.Type(parts.Length > 2 ? parts[2] : ""); field.DeactivateInputField(); }
                    Step();
                    break;
                case "press":
                case "release":
                    var target = Visible<Transform>(args, out string targetName);
                    if (target == null) Console.WriteLine("nothing visible named " + targetName);
                    else if (parts[0] == "press") Queue(target, target.position, EventTriggerType.PointerEnter, EventTriggerType.PointerDown);
                    else Queue(target, target.position, EventTriggerType.PointerUp, EventTriggerType.PointerExit);
                    Step();
                    break;
                case "set":
                    var slider = Visible<Slider>(args.Take(2).ToArray(), out string controlName);
                    var toggle = Visible<Toggle>(args.Take(2).ToArray(), out controlName);
                    var control = (Selectable)slider ?? toggle;
                    if (control == null) Console.WriteLine("no visible slider or toggle " + controlName);
                    else if (!control.IsInteractable()) Console.WriteLine(controlName + " is not interactable");
                    else if (toggle != null) toggle.isOn = bool.Parse(args[2]);
                    else
                    {
                        // A drag on the slider: pointer down, the new value, pointer up.
                        Queue(slider.transform, slider.transform.position, EventTriggerType.PointerDown);
                        Step();
                        slider.value = Number(args[2]);
                        Queue(slider.transform, slider.transform.position, EventTriggerType.PointerUp);
                    }
                    Step();
                    break;
                case "scroll":
                    var scroll = Visible<ScrollRect>(args.Take(2).ToArray(), out string scrollName);
                    if (scroll == null) Console.WriteLine("no visible scroll view " + scrollName);
                    else scroll.verticalNormalizedPosition = Number(args[2]);
                    Step();
                    break;
                case "axis":
                    Input.SetAxis(args[1], Number(args[2]));
                    Step();
                    break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
                    Input.SetKey(key, true);
                    Step();
                    Input.SetKey(key, false);
                    Step();
                    break;
                case "tap":
                    Gesture(0, f => new[] { Point(args, 1) });
                    break;
                case "touch":
                    Gesture(int.Parse(args[3]), f => new[] { Point(args, 1) });
                    break;
                case "swipe":
                    Gesture(int.Parse(args[5]), f => new[] { Vector2.Lerp(Point(args, 1), Point(args, 3), f) });
                    break;
                case "pinch":
                    Gesture(int.Parse(args[9]), f => new[] { Vector2.Lerp(Point(args, 1), Point(args, 5), f), Vector2.Lerp(Point(args, 3), Point(args, 7), f) });
                    break;
                case "drag":
                    var dragged = Visible<Transform>(args.Take(2).ToArray(), out string draggedName);
                    if (dragged == null) { Console.WriteLine("nothing visible named " + draggedName); break; }
                    int frames = int.Parse(args[4]);
                    Vector2 from = dragged.position;
                    Gesture(frames, f => new[] { Vector2.Lerp(from, Point(args, 2), f) }, (i, at) =>
                    {
                        if (i == 0) Queue(dragged, at, EventTriggerType.PointerDown, EventTriggerType.BeginDrag);
                        else if (i <= frames) Queue(dragged, at, EventTriggerType.Drag);
                        else Queue(dragged, at, EventTriggerType.EndDrag, EventTriggerType.PointerUp);
                    });
                    break;
                case "wait":
                    Step(int.Parse(parts[1]));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: screen | click NAME [N] | type NAME TEXT | press NAME [N] | release NAME [N] | set NAME VALUE"
                        + " | scroll NAME VALUE | axis NAME VALUE | key KEYCODE | tap X Y | touch X Y N | swipe X1 Y1 X2 Y2 N"
                        + " | pinch AX1 AY1 BX1 BY1 AX2 AY2 BX2 BY2 N | drag NAME X Y N | wait N | quit");
                    break;
            }
            return true;
        }

        static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
        static Vector2 Point(string[] args, int at) { return new Vector2(Number(args[at]), Number(args[at + 1])); }

        /// <summary>
        /// Fingers (ids 0, 1, ...) at the points that at(fraction) gives, over frames + 2 frames: Began at 0, then
        /// Moved (Stationary when still) for each frame up to 1, then Ended; the mouse follows finger 0, as
        /// Unity's does on a touch screen. each(frame, finger 0) runs before its frame.
        /// </summary>
        static void Gesture(int frames, Func<float, Vector2[]> at, Action<int, Vector2> each = null)
        {
            Vector2[] last = at(0);
            for (int i = 0; i <= frames + 1; i++)
            {
                Vector2[] now = at(frames == 0 ? 1 : Math.Min(i, frames) / (float)frames);
                Input.SetTouches(now.Select((p, id) => new Touch
                {
                    fingerId = id, position = p, deltaPosition = p - last[id],
                    phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : p == last[id] ? TouchPhase.Stationary : TouchPhase.Moved
                }).ToArray());
                Input.SetMousePosition(now[0]);
                each?.Invoke(i, now[0]);
                Step();
                last = now;
            }
            Input.SetTouches();
            Step();
        }

        /// <summary>Pointer events for target at a screen point, delivered in the EventSystem's next update as the input module does.</summary>
        static void Queue(Transform target, Vector2 at, params EventTriggerType[] types)
        {
            foreach (var type in types)
                EventSystem.Queue(target.gameObject, type, new PointerEventData(EventSystem.current) { pointerId = 0, position = at });
        }

        /// <summary>Runs frames, paced to real time in the interactive player.</summary>
        static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
                if (!s_realTime) continue;
                long due = ++s_frames * 1000 / 60 - s_clock.ElapsedMilliseconds;
                if (due > 0) System.Threading.Thread.Sleep((int)due);
            }
        }

        /// <summary>
        /// What the screen shows: the active scene, then each visible Text, Button, InputField, Slider and Toggle in
        /// hierarchy order (repeated names numbered), on-screen controls (EventTriggers) with their screen points, the main camera and each object tagged Player.
        /// </summary>
        static void PrintScreen()
        {
            Console.WriteLine("screen: " + SceneManager.GetActiveScene().name);
            var shown = Hierarchy().Where(t => IsVisible(t) && t.GetComponents<Component>().Any(c => Describe(c) != null)).ToList();
            foreach (var t in shown)
            {
                string name = t.name;
                if (shown.Count(o => o.name == t.name) > 1) name += " #" + (shown.Where(o => o.name == t.name).ToList().IndexOf(t) + 1);
                foreach (var c in t.GetComponents<Component>())
                    if (Describe(c) != null) Console.WriteLine("  " + name + " " + Describe(c));
            }
            var camera = Camera.main;
            if (camera != null) Console.WriteLine("  camera " + camera.transform.position + " size " + camera.orthographicSize.ToString(CultureInfo.InvariantCulture));
            foreach (var player in GameObject.FindGameObjectsWithTag("Player")) Console.WriteLine("  player " + player.transform.position);
        }

        static string Describe(Component c)
        {
            if (c is Behaviour b && !b.enabled) return null;
            switch (c)
            {
                case Text text: return string.IsNullOrEmpty(text.text) ? null : "\"" + text.text.Replace("\n", "\\n") + "\"";
                case Button button: return button.IsInteractable() ? "[button]" : "[button, not interactable]";
                case InputField field: return "[input] \"" + field.text + "\"";
                case Slider slider: return "[slider] " + slider.value.ToString(CultureInfo.InvariantCulture);
                case Toggle toggle: return "[toggle] " + (toggle.isOn ? "on" : "off");
                case EventTrigger _: return "[control] at " + (Vector2)c.transform.position;
                default: return null;
            }
        }

        /// <summary>The active objects of the loaded scene, depth first in hierarchy order.</summary>
        static IEnumerable<Transform> Hierarchy()
        {
            var open = new Stack<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Reverse());
            while (open.Count > 0)
            {
                Transform t = open.Pop();
                if (!t.gameObject.activeSelf) continue;
                yield return t;
                for (int i = t.childCount - 1; i >= 0; i--) open.Push(t.GetChild(i));
            }
        }

        /// <summary>Under an enabled Canvas (none above disabled) and under no CanvasGroup that is clear or lets raycasts through.</summary>
        static bool IsVisible(Transform t)
        {
            bool canvas = false, groups = true;
            for (; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Canvas>()) { if (!c.enabled) return false; canvas = true; }
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (groups && g.enabled && (g.alpha == 0 || !g.blocksRaycasts)) return false;
                    groups &= !(g.enabled && g.ignoreParentGroups);
                }
            }
            return canvas;
        }

        /// <summary>The Nth (args' last word, default 1) visible component of that type on an object named by args' other words after the command.</summary>
        static T Visible<T>(string[] args, out string name) where T : Component
        {
            int n = 1;
            bool numbered = args.Length > 2 && int.TryParse(args[args.Length - 1], out n);
            name = string.Join(" ", args.Skip(1).Take(args.Length - (numbered ? 2 : 1)));
            string wanted = name;
            if (!numbered) n = 1;
            return Hierarchy().Where(t => t.name == wanted && IsVisible(t)).Select(t => t.GetComponent<T>()).Where(c => c != null).Skip(n - 1).FirstOrDefault();
        }

        /// <summary>The active component of that type on an object of that name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }
    }
}
