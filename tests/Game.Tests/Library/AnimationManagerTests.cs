using nl.SOLLETIX.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Library
{
    public class AnimationManagerTests : TestBase
    {
        static RectTransform Rect(string name, Transform parent = null)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            if (parent != null) rect.SetParent(parent, false);
            return rect;
        }

        void StepUntilStill(RectTransform rect) { StepUntil(() => !AnimationManager.IsAnimated(rect), 60); }

        [Fact]
        public void TweensMoveFadeColourScaleAndTurnOverTheirTime()
        {
            var box = Rect("Box");
            var image = box.gameObject.AddComponent<Image>();
            var label = Rect("Label", box).gameObject.AddComponent<Text>();
            label.color = Color.black;

            AnimationManager.MoveToX(box, 100, 0.5f);
            AnimationManager.MoveY(box, -40, 0.5f);
            AnimationManager.Rescale(box, new Vector2(2, 3), 0.5f);
            AnimationManager.Fade(box, 0.25f, 0.5f);
            Engine.Step(15);
            Assert.True(AnimationManager.IsAnimated(box));
            Assert.InRange(box.anchoredPosition.x, 10f, 90f);
            StepUntilStill(box);
            Assert.Equal(new Vector2(100, -40), box.anchoredPosition);
            Assert.Equal(new Vector2(2, 3), (Vector2)box.localScale);
            Assert.Equal(0.25f, image.color.a);
            Assert.Equal(new Color(0, 0, 0, 0.25f), label.color); // a button's label keeps its own colour

            AnimationManager.MoveX(box, 50, 0.25f);
            AnimationManager.MoveToY(box, 10, 0.25f);
            AnimationManager.ColorSwap(box, Color.red, 0.25f);
            AnimationManager.Rotate(box, 90, 0.25f);
            StepUntilStill(box);
            Assert.Equal(new Vector2(150, 10), box.anchoredPosition);
            Assert.Equal(Color.red, image.color);
            Assert.Equal(90f, box.localEulerAngles.z, 3);
        }

        [Fact]
        public void RotateAroundSwingsAboutThePointAndPutsTheParentBack()
        {
            var panel = Rect("Panel");
            var box = Rect("Box", panel);

            AnimationManager.RotateAround(box, new Vector3(100, 0, 0), 180, 0.25f);
            Assert.NotSame(panel, box.parent);
            Assert.True(AnimationManager.IsAnimated(box, true));
            StepUntil(() => box.parent == panel, 30);
            Engine.Step();

            Assert.True((box.localPosition - new Vector3(200, 0, 0)).magnitude < 0.01f);
            Assert.Null(GameObject.Find("rotationCenter"));
        }

        [Fact]
        public void DelayPulseCancelAndParentChecks()
        {
            var root = Rect("Root");
            var box = Rect("Box", Rect("Middle", root));

            AnimationManager.MoveToX(box, 30, 0.25f, LeanTweenType.linear, 0.5f);
            Engine.Step(20);
            Assert.Equal(0f, box.anchoredPosition.x);
            StepUntilStill(box);
            Assert.Equal(30f, box.anchoredPosition.x);

            AnimationManager.Pulse(box, new Vector2(2, 2), 0.25f, 1);
            Engine.Step(15);
            Assert.InRange(box.localScale.x, 1.5f, 2f);
            StepUntilStill(box);
            Assert.Equal(1f, box.localScale.x);

            AnimationManager.MoveToX(root, 50, 1f);
            Engine.Step(15);
            Assert.True(AnimationManager.IsAnimated(box, true));
            Assert.False(AnimationManager.IsAnimated(box));
            AnimationManager.CancelAnimation(root);
            float x = root.anchoredPosition.x;
            Engine.Step(10);
            Assert.Equal(x, root.anchoredPosition.x);
            Assert.InRange(x, 1f, 49f);
            Assert.False(AnimationManager.IsAnimated(box, true));
        }
    }
}
