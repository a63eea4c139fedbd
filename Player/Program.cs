// The headless player: does the Unity host's part. It fills the Resources registry, registers the
// scene builders, starts the game-server stand-in on loopback, loads Home and runs frames, reading
// typed commands from standard input as its input device.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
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
            switch (parts[0])
            {
                case "click":
                    string buttonName = line.Substring(parts[0].Length).Trim();
                    var button = Find<Button>(buttonName);
                    if (button == null) Console.WriteLine("no active button " + buttonName);
                    else if (button.interactable) button.onClick.Invoke();
                    Step();
                    break;
                case "type":
                    var field = Find<InputField>(parts[1]);
                    if (field == null) Console.WriteLine("no active input field " + parts[1]);
                    else { field.Type(parts.Length > 2 ? parts[2] : ""); field.DeactivateInputField(); }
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
                    var point = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
                    Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
                    Step();
                    Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
                    Step();
                    Input.SetTouches();
                    Step();
                    break;
                case "wait":
                    Step(int.Parse(parts[1]));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: click NAME | type NAME TEXT | key KEYCODE | tap X Y | wait N | quit");
                    break;
            }
            return true;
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

        /// <summary>The active component of that type on an object of that name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }
    }
}
