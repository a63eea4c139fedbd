/*
 * Checks the debug HUD that Home holds. Turning a node's toggle on spawns its widget. The console
 * widget lists every log as a row with its own colour and type, and it survives a scene load while
 * the scene's nodes do not. The orientation node switches the screen and adds its own widget. The
 * second test checks that a player's Debugger logs only the messages at or above its logging
 * level.
 */
using System.Linq;
using Garmerel.Log.Node;
using Garmerel.Log.Widget;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Build = Player.Build;

namespace Game.Tests.Home
{
    /// <summary>
    /// The debug HUD as Home holds it: toggles whose Garmerel nodes show their widgets, the console
    /// widget with its row prefab; and Debugger.
    /// </summary>
    public class HudTests : HomeTestBase
    {
        /// <summary>
        /// HUD nodes are Toggles, looked up by their object name.
        /// </summary>
        static Toggle Node(string name) { return global::Player.Program.Find<Toggle>(name); }

        static ConsoleItemView[] Rows(ConsoleWidget widget)
        {
            return widget.GetComponentsInChildren<ConsoleItemView>();
        }

        [Fact]
        public void NodesToggleTheirWidgetsAndTheConsoleListsEachLogInItsColour()
        {
            LoadScene("Home");
            Engine.Step();
            var console = Node("tgl_Console");

            // Turning the toggle on creates exactly one ConsoleWidget, whose ParentNode is this
            // toggle's ConsoleNode.
            console.isOn = true;
            var widget = Assert.Single(Object.FindObjectsOfType<ConsoleWidget>());
            Assert.Same(console.GetComponent<ConsoleNode>(), widget.ParentNode);
            // MainMock is expected to log LOG TEST, WARNING TEST and ERROR TEST on its first
            // frame, which gives the first three rows.
            new GameObject("MainMock").AddComponent<MainMock>();
            Engine.Step();
            Debug.LogException(new System.InvalidOperationException("boom"));
            Debug.Log(new string('x', 350));
            Engine.Step();

            var rows = Rows(widget);
            // Row text is cut to 200 characters while the stored message keeps all 350. An
            // exception shows as "Type: message" and counts as an error.
            Assert.Equal(new[] { "LOG TEST", "WARNING TEST", "ERROR TEST", "InvalidOperationException: boom", new string('x', 200) },
                rows.Select(r => r.label.text));
            Assert.Equal(new[] { Color.white, Color.yellow, Color.red, Color.red, Color.white }, rows.Select(r => r.label.color));
            Assert.Equal(new[] { EConsoleType.Log, EConsoleType.Warning, EConsoleType.Error, EConsoleType.Error, EConsoleType.Log },
                rows.Select(r => r.item.Type));
            Assert.Equal(350, rows[4].item.Message.Length);

            // The widget stays over a scene load; the scene's node goes.
            LoadScene("Home");
            // A UnityEngine.Object converts to false once it is destroyed. Here the old widget is
            // still alive, while the old scene's toggle is gone.
            Assert.True(widget);
            Assert.False(console);
            Debug.Log("in Home");
            Engine.Step();
            Assert.Contains(Rows(widget), r => r.label.text == "in Home");
            // Cleared because the console test logged ERROR TEST and an exception on purpose.
            Errors.Clear();

            console = Node("tgl_Console");
            var orientation = Node("tgl_Orientation");
            console.isOn = true;
            // A new node makes a second widget. Turning the node off destroys that widget by the
            // next frame.
            var second = Object.FindObjectsOfType<ConsoleWidget>().Single(w => w != widget);
            Assert.Same(console.GetComponent<ConsoleNode>(), second.ParentNode);
            console.isOn = false;
            Engine.Step();
            Assert.False(second);

            // Turning orientation on sets portrait and adds a widget beside the surviving console
            // widget. Turning it off returns the screen to LandscapeLeft and removes that widget
            // again.
            orientation.isOn = true;
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Assert.Equal(2, Object.FindObjectsOfType<ConsoleWidget>().Length);
            orientation.isOn = false;
            Engine.Step();
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Assert.Single(Object.FindObjectsOfType<ConsoleWidget>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void AnObjectsDebuggerLevelDecidesWhichOfItsMessagesAreLogged()
        {
            LoadScene("Home");
            var player = GameObject.FindWithTag("Player");
            // The intro presses Right for the player after two seconds: below the Release level, not logged.
            Engine.Step(125);
            Assert.True(player.GetComponent<InputState>().GetButtonValue(Buttons.Right));
            Assert.DoesNotContain(Logs, l => l.Contains("Button Right"));

            // Build.Set writes the private loggingLevel field. Info is low enough to let the
            // player's button message through.
            Build.Set(player.GetComponent<Debugger>(), "loggingLevel", LoggingLevel.Info);
            Assert.Equal(LoggingLevel.Info, player.GetComponent<Debugger>().LoggingLevel);
            // Entering the checkpoint's trigger is expected to release Right. The release is
            // logged with an [Info] prefix and the time the button was held.
            Engine.Send(Object.FindObjectOfType<CollectibleCheckpoint>().gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Assert.Contains(Logs, l => l.StartsWith("[Info] Button Right released after "));
            Assert.Empty(Errors);
        }
    }
}
