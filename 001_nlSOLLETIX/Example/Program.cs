// The library as a caller uses it, on the Unity stand-in: screens pushed and popped on the
// StackElement stack, a setting kept with PlayerPrefsManager and heard by a listener, and a text
// file saved and read back with FileManager. Engine.Step runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.UI;
using UnityEngine;

namespace Example
{
    /// <summary>A screen that fades in and out in a quarter of a second, set up as the inspector would.</summary>
    public class Page : StackElement
    {
        protected override void Awake()
        {
            m_name = name;
            m_showAnimations = new[]
            {
                new StackElementAnimParams { transitionType = StackAnimation.FadeUi, transitionTime = 0.25f, floatParams = new List<float> { 1f, 0f } }
            };
            m_hideAnimations = new StackElementAnimParams[0];
            base.Awake();
        }

        protected override void OnTransitionEnd()
        {
            Debug.Log(name + (isShown ? " is shown" : " is hidden") + ", alpha " + GetComponent<CanvasGroup>().alpha + ", takes input: " + isActive);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The stand-in's persistentDataPath comes from this setting; the example keeps its files in a temp folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "nlSOLLETIX-example"));

            Console.WriteLine("-- screens");
            Page home = NewPage("Home"), settings = NewPage("Settings");
            StackElement.Push(home);
            Engine.Step(20);
            settings.ActionPushHidePrevious();
            Engine.Step(20);
            StackElement.LogStack();
            settings.ActionPop();
            Engine.Step(20);
            Console.WriteLine("on top: " + StackElement.currentElement.screenName);

            Console.WriteLine("-- settings");
            PlayerPrefsManager.SetFloat("music volume", 1f);
            PlayerPrefsManager.AddListener("music volume", (before, after) => Console.WriteLine("music volume changed from " + before + " to " + after));
            PlayerPrefsManager.SetFloat("music volume", 0.5f);
            Console.WriteLine("music volume is " + PlayerPrefsManager.GetFloat("music volume"));

            Console.WriteLine("-- files");
            var files = new GameObject("Files").AddComponent<FileManager>();
            files.SaveTextFile(StorageTypes.LOCAL, "/notes/hello.txt", "Hello from the example", Encoding.UTF8,
                result => Console.WriteLine("saved: " + result.Data));
            files.LoadTextFile(StorageTypes.LOCAL, "/notes/hello.txt", Encoding.UTF8,
                result => Console.WriteLine("read back (" + result.LoadingState + "): " + result.Data));
        }

        /// <summary>A screen object under its own canvas group, as a scene would hold it.</summary>
        static Page NewPage(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<CanvasGroup>();
            return go.AddComponent<Page>();
        }
    }
}
