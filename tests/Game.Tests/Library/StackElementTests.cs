/*
 * Checks the shared stack that UI screens move through. Pushing and popping change which screen is
 * current, shown and active, and which one takes raycasts through its CanvasGroup. Show and hide
 * animations play over frames from timed parameter lists. Every screen sits under a fresh 800 by
 * 600 canvas, and the static stack is cleared at both ends of each test, because every instance
 * and every test shares it. The Action handlers are checked against the stack operations they are
 * named after, the analytics screen log and the stack dump. Escape is checked to pop only screens
 * that ask for it.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.UI;
using UnityEngine;
using Xunit;
using Anim = nl.SOLLETIX.UI.StackElement.StackAnimation;

namespace Game.Tests.Library
{
    /// <summary>
    /// Each test gets a new instance, so the constructor and Dispose run around every single fact.
    /// </summary>
    public class StackElementTests : TestBase
    {
        /// <summary>A screen that pops itself on escape and counts its ended transitions.</summary>
        class Popup : StackElement
        {
            /// <summary>
            /// Counts OnTransitionEnd calls. The instant-show test reads it first and expects
            /// exactly one more, so it never assumes the count starts at zero.
            /// </summary>
            public int Ended;
            protected override void OnTransitionEnd() { Ended++; }
            /// <summary>
            /// Pops itself on Escape. The Escape test relies on this, since a plain screen under it
            /// with no flag must stay put.
            /// </summary>
            protected override void OnEscaped() { ActionPop(); }
        }

        /// <summary>
        /// Every screen is parented here, and its 800 width is the slide distance the transition
        /// test expects on the hidden frame.
        /// </summary>
        readonly Transform m_canvas;

        public StackElementTests()
        {
            // The stack is static and outlives instances, so screens from an earlier test would
            // otherwise still be on it.
            StackElement.Stack.Clear();
            m_canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            ((RectTransform)m_canvas).sizeDelta = new Vector2(800, 600);
        }

        public override void Dispose()
        {
            StackElement.Stack.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Axes become boolParams and values become floatParams, with null axes giving an empty
        /// bool list. vectorParams always holds one Vector3.right, and the int and string lists are
        /// always empty.
        /// </summary>
        static StackElementAnimParams Params(Anim type, float time, float delay, Transform target, bool[] axes = null, params float[] values)
        {
            return new StackElementAnimParams
            {
                transitionType = type, transitionTime = time, timeTillStart = delay, target = target,
                boolParams = new List<bool>(axes ?? new bool[0]), intParams = new List<int>(), floatParams = new List<float>(values),
                vectorParams = new List<Vector3> { Vector3.right }, stringParams = new List<string>()
            };
        }

        /// <summary>A screen under the canvas, with a CanvasGroup, set up as the inspector would before Awake.</summary>
        T Element<T>(string name, params StackElementAnimParams[] show) where T : StackElement
        {
            // m_hideAnimations is set to an empty array, so every hide checked here runs with only
            // the show list given.
            using (Engine.Building())
            {
                var go = new GameObject(name);
                go.AddComponent<RectTransform>().SetParent(m_canvas, false);
                go.AddComponent<CanvasGroup>();
                return go.AddComponent<T>().Set("m_name", name).Set("m_showAnimations", show).Set("m_hideAnimations", new StackElementAnimParams[0]);
            }
        }

        StackElement Element(string name) { return Element<StackElement>(name); }

        /// <summary>
        /// Whether a screen takes input is judged by its CanvasGroup's blocksRaycasts alone.
        /// </summary>
        static bool Blocks(StackElement e) { return e.GetComponent<CanvasGroup>().blocksRaycasts; }

        [Fact]
        public void PushShowsTheTopAndPopPutsTheOneBelowBack()
        {
            var home = Element("Home");
            var settings = Element("Settings");

            StackElement.Push(home);
            // With both flags true, the screen below is expected to end hidden, inactive and not
            // blocking raycasts.
            StackElement.Push(settings, true, true);

            Assert.Same(settings, StackElement.currentElement);
            Assert.Same(home, StackElement.previousElement);
            Assert.True(settings.isShown && settings.isActive && Blocks(settings));
            Assert.True(home.isHidden);
            Assert.False(home.isActive || Blocks(home));

            // A single pop hides the top and restores the one below to shown, active and blocking.
            StackElement.Pop();
            Assert.Same(home, StackElement.currentElement);
            Assert.True(settings.isHidden && !Blocks(settings));
            Assert.True(home.isShown && home.isActive && Blocks(home));

            StackElement.Push(settings);
            StackElement.PopAll();
            Assert.True(StackElement.IsStackEmpty() && home.isHidden && settings.isHidden);
            // Popping an empty stack only logs this message and does not throw.
            StackElement.Pop();
            Assert.Contains("Attempted to Pop an empty stack", Logs);
        }

        [Fact]
        public void TransitionsRunOverFramesAfterTheirDelaysAndEndOnTheirTargets()
        {
            Transform slide = new GameObject("slide").transform, move = new GameObject("move").transform;
            Transform scale = new GameObject("scale").transform, turn = new GameObject("turn").transform;
            // The asserts show each value list as the shown-end triple followed by the hidden-end
            // triple. For example, Translate gives shown (0, 50, 0) and hidden y -200, and Rotate
            // gives shown z 0 and hidden z 90. Translate alone waits 0.25 s before it starts.
            var panel = Element<StackElement>("Panel",
                Params(Anim.Slide, 0.5f, 0f, slide),
                Params(Anim.Translate, 0.5f, 0.25f, move, new[] { false, true, false }, 0, 50, 0, 0, -200, 0),
                Params(Anim.Scale, 0.5f, 0f, scale, new[] { true, true, false }, 1, 1, 0, 0, 0, 0),
                Params(Anim.Rotate, 0.5f, 0f, turn, new[] { false, false, true }, 0, 0, 0, 0, 0, 90),
                Params(Anim.FadeUi, 0.5f, 0f, null, null, 1, 0));
            var group = panel.GetComponent<CanvasGroup>();

            // Awake leaves the screen on the last frame of hiding: slid out by the canvas width
            Assert.Equal(new Vector3(800, 0, 0), slide.localPosition);
            Assert.Equal(-200f, move.localPosition.y);
            Assert.Equal(0f, scale.localScale.x);
            Assert.Equal(90f, turn.localEulerAngles.z, 3);
            Assert.Equal(0f, group.alpha);

            panel.Show();
            // Ten frames is about a third of the 0.5 s transition, so every animation is partway
            // through.
            Engine.Step(10);
            Assert.True(panel.isInTransition);
            Assert.InRange(slide.localPosition.x, 1f, 799f);
            Assert.InRange(turn.localEulerAngles.z, 55f, 70f); // a third of the 90 degrees in a third of the time
            // The 0.25 s delay has not run out yet, so the translate target has not moved from its
            // hidden y.
            Assert.Equal(-200f, move.localPosition.y);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            // Raycasts stay off for the whole transition and come on only once the screen is
            // shown.
            Assert.False(group.blocksRaycasts);

            StepUntil(() => panel.isShown, 90);
            Assert.Equal(Vector3.zero, slide.localPosition);
            Assert.Equal(new Vector3(0, 50, 0), move.localPosition);
            Assert.Equal(Vector3.one, scale.localScale);
            Assert.True(turn.localRotation == Quaternion.identity);
            Assert.True(group.alpha == 1f && group.blocksRaycasts);

            panel.Hide();
            // Hiding retraces the show list back to its hidden ends, with slide at the canvas
            // width and alpha at 0.
            StepUntil(() => panel.isHidden, 90);
            Assert.Equal(new Vector3(800, 0, 0), slide.localPosition);
            Assert.True(group.alpha == 0f && !group.blocksRaycasts);
        }

        [Fact]
        public void InstantShowAndHideJumpToTheEndAndSwitchInput()
        {
            var popup = Element<Popup>("Popup", Params(Anim.FadeUi, 1f, 0f, null, null, 1, 0));
            var group = popup.GetComponent<CanvasGroup>();
            int ended = popup.Ended;

            // Jumps straight to the shown state: alpha 1, input on, and exactly one ended
            // transition with no frames stepped.
            popup.InstantShow();
            Assert.True(popup.isShown && popup.isActive && group.blocksRaycasts);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(ended + 1, popup.Ended);

            popup.Show();
            Engine.Step(5);
            // Called five frames into a 1 s fade-in, it still lands fully hidden with alpha 0.
            popup.InstantHide();
            Assert.True(popup.isHidden && !group.blocksRaycasts);
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void EmptyParameterListsAreFilledInBeforeTheFinalFrameOfAwake()
        {
            Transform slide = new GameObject("slide").transform, scale = new GameObject("scale").transform;
            var slideOut = Params(Anim.Slide, 0.5f, 0f, slide);
            // The slide gets no vector, and the scale gets no float values at all.
            slideOut.vectorParams.Clear();
            Element<StackElement>("Panel", slideOut, Params(Anim.Scale, 0.5f, 0f, scale));

            // The asserts below expect the defaults to have been filled in: slide at the canvas
            // width and scale at one, with nothing logged as an error.
            Assert.Empty(Errors);
            Assert.Equal(new Vector3(800, 0, 0), slide.localPosition);
            Assert.Equal(Vector3.one, scale.localScale);
        }

        [Fact]
        public void ShowUnderAnInactiveParentEndsAtOnce()
        {
            var popup = Element<Popup>("Popup", Params(Anim.FadeUi, 1f, 0f, null, null, 1, 0));
            // With the canvas switched off, the popup is inactive in the hierarchy, so Show must
            // finish without any frame stepped.
            m_canvas.gameObject.SetActive(false);

            popup.Show();
            Assert.True(popup.isShown && popup.isActive && popup.GetComponent<CanvasGroup>().blocksRaycasts);
        }

        [Fact]
        public void PushHandlersPushAsNamedAndLogTheScreenId()
        {
            using (Engine.Building())
            {
                // Analytics is enabled before Awake, so the push below produces a screen log line.
                new GameObject("Analytics").AddComponent<AnalyticsManager>().Set("m_enableAnalytics", true);
            }
            var home = Element("Home").Set("m_id", "home_screen");
            var settings = Element("Settings");
            var popup = Element("Popup");

            home.ActionPush();
            // The logged screen name is the m_id set on the element, not its m_name.
            Assert.Equal("[FirebaseAnalytics] SetCurrentScreen home_screen ()", FirebaseAnalytics.Logged.Last());
            settings.ActionPushHidePrevious();
            Assert.True(home.isHidden && settings.isShown);
            // The popup becomes current but is never set to be shown, and the screen below stays
            // visible yet inactive.
            popup.ActionPushWithoutTransitions();
            Assert.Same(popup, StackElement.currentElement);
            Assert.False(popup.willBeShown);
            Assert.True(settings.isShown && !settings.isActive);

            popup.ActionLogStack();
            Assert.Contains(Logs, l => l.Contains("Name: Settings"));
            // Only lines after the dump header are counted: one per screen on the stack, three
            // here.
            Assert.Equal(3, Logs.SkipWhile(l => l != "Current elements in StackElement stack:").Count(l => l.Contains(", Name: ")));
        }

        [Fact]
        public void PopHandlersPopAsNamed()
        {
            var a = Element("A");
            var b = Element("B");
            var c = Element("C");
            a.ActionPush();

            b.ActionPushHidePrevious();
            // Both end hidden, but the one left below is still marked active.
            b.ActionPopHidePrevious();
            Assert.True(b.isHidden && a.isHidden && a.isActive);
            b.ActionPushHidePrevious();
            // b stays visible, and a stays hidden though active.
            b.ActionPopWithoutTransitions();
            Assert.True(b.isShown && a.isHidden && a.isActive);
            b.ActionPushHidePrevious();
            // After this pop both are shown.
            b.ActionPopShown();
            Assert.True(b.isShown && a.isShown);

            b.ActionPush();
            c.ActionPush();
            // b is not on top (c is), so the pop is refused and logged, and the count stays at a,
            // b and c.
            b.ActionPop();
            Assert.Equal(3, StackElement.elementCount);
            Assert.Contains(Logs, l => l.StartsWith("Attempted to pop a stack element while it was not the last"));
            // Called on a, it still removes the top element c, leaving b current and c hidden.
            a.ActionPopAny();
            Assert.Same(b, StackElement.currentElement);
            Assert.True(c.isHidden);

            c.ActionPush();
            // With false the named element b stays on top; with true below, b is popped as well
            // and a becomes current.
            c.ActionPopAllUpTo(b, false);
            Assert.Same(b, StackElement.currentElement);
            c.ActionPush();
            c.ActionPopAllUpTo(b, true);
            Assert.Same(a, StackElement.currentElement);
            c.ActionPopAll();
            Assert.True(StackElement.IsStackEmpty());
        }

        [Fact]
        public void EscapePopsOnlyAScreenThatAsksForIt()
        {
            var home = Element("Home");
            var popup = Element<Popup>("Popup").Set("m_exitIfEscapePressed", true);
            var settings = Element("Settings").Set("m_exitIfEscapePressed", true);
            StackElement.Push(home);
            StackElement.Push(popup);
            StackElement.Push(settings);

            // The stack runs Home, Popup, Settings, and each round is one frame with Escape down
            // and one with it up. The first press removes the flagged Settings and the second lets
            // Popup pop itself. The third changes nothing, because Home has no escape flag.
            foreach (var expected in new[] { popup, home, home })
            {
                Input.SetKey(KeyCode.Escape, true);
                Engine.Step();
                Input.SetKey(KeyCode.Escape, false);
                Engine.Step();
                Assert.Same(expected, StackElement.currentElement);
            }
            Assert.True(popup.isHidden && settings.isHidden);
        }
    }
}
