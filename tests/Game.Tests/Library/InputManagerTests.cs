using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.Domain;
using nl.SOLLETIX.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Library
{
    public class InputManagerTests : TestBase
    {
        readonly List<string> m_seen = new List<string>();
        readonly InputManager m_input;

        public InputManagerTests()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            m_input = new GameObject("Input").AddComponent<InputManager>();
            InputManager.OnClick += Click;
            InputManager.OnUnClick += UnClick;
            InputManager.OnHold += Hold;
            InputManager.OnDrag += Drag;
            InputManager.OnMultipleTouches += Multi;
        }

        void Click() { m_seen.Add("click"); }
        void UnClick() { m_seen.Add("unclick"); }
        void Hold() { m_seen.Add("hold"); }
        void Drag() { m_seen.Add("drag"); }
        void Multi() { m_seen.Add("multi"); }

        public override void Dispose()
        {
            InputManager.OnClick -= Click;
            InputManager.OnUnClick -= UnClick;
            InputManager.OnHold -= Hold;
            InputManager.OnDrag -= Drag;
            InputManager.OnMultipleTouches -= Multi;
            EventSystem.PointerOverGameObject = false;
            base.Dispose();
        }

        static Touch At(float x, TouchPhase phase, int finger = 0)
        {
            return new Touch { fingerId = finger, position = new Vector2(x, 100), phase = phase };
        }

        static void Frames(int count, params Touch[] touches)
        {
            Input.SetTouches(touches);
            Engine.Step(count);
        }

        [Fact]
        public void TouchClicksDragsPastFiftyPixelsAndReleases()
        {
            Frames(1, At(100, TouchPhase.Began));
            Assert.Equal(new[] { "click" }, m_seen);
            Frames(2, At(140, TouchPhase.Moved));
            Assert.DoesNotContain("drag", m_seen);

            Frames(2, At(200, TouchPhase.Moved));
            Assert.Contains("drag", m_seen);
            var drag = (Drag)m_input.Get("currentDrag");
            Frames(70, At(260, TouchPhase.Moved));
            Assert.Equal(60f, drag.Length, 3);
            Assert.Equal(Vector2.right, drag.Direction);

            Frames(1, At(260, TouchPhase.Ended));
            Assert.Equal("unclick", m_seen.Last());
            Assert.DoesNotContain("hold", m_seen);
        }

        [Fact]
        public void TouchHoldsAfterASecondTwoFingersAreMultiTouchAndUiTouchesAreIgnored()
        {
            Frames(1, At(100, TouchPhase.Began));
            Frames(58, At(100, TouchPhase.Stationary));
            Assert.DoesNotContain("hold", m_seen);
            Frames(5, At(100, TouchPhase.Stationary));
            Assert.Equal(new[] { "click", "hold" }, m_seen);
            Frames(1, At(100, TouchPhase.Ended));

            Frames(1);
            Frames(1, At(100, TouchPhase.Began, 0), At(300, TouchPhase.Began, 1));
            Assert.Equal("multi", m_seen.Last());

            m_seen.Clear();
            Frames(1);
            EventSystem.PointerOverGameObject = true;
            Frames(1, At(100, TouchPhase.Began));
            Frames(1);
            Frames(1, At(100, TouchPhase.Began, 0), At(300, TouchPhase.Began, 1));
            Assert.Empty(m_seen);
        }

        [Fact]
        public void ACanceledTouchOrOneLiftedBesideASecondFingerReleases()
        {
            Frames(1, At(100, TouchPhase.Began));
            Frames(1, At(100, TouchPhase.Canceled));
            Frames(70);
            Assert.Equal(new[] { "click", "unclick" }, m_seen);

            Frames(1, At(100, TouchPhase.Began));
            Frames(1, At(100, TouchPhase.Stationary), At(300, TouchPhase.Began, 1));
            Frames(1, At(100, TouchPhase.Ended), At(300, TouchPhase.Stationary, 1));
            Frames(70, At(300, TouchPhase.Stationary, 1));
            Assert.Equal(new[] { "click", "unclick", "click", "unclick" }, m_seen);
        }

        [Fact]
        public void MouseClicksHoldsDragsAndRightButtonIsMultiTouch()
        {
            m_input.Set("useMouseInput", true);
            Input.SetMousePosition(new Vector3(50, 50));
            Input.SetMouseButton(0, true);
            Engine.Step(65);
            Input.SetMousePosition(new Vector3(80, 50));
            Engine.Step(2);
            Input.SetMouseButton(0, false);
            Engine.Step();
            Assert.Equal(new[] { "click", "hold", "unclick" }, m_seen);

            m_seen.Clear();
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMousePosition(new Vector3(90, 50));
            Engine.Step(2);
            Input.SetMouseButton(0, false);
            Input.SetMouseButton(1, true);
            Engine.Step();
            Assert.Equal(new[] { "click", "drag", "unclick", "multi" }, m_seen);
        }
    }
}
