using nl.SOLLETIX.FlippedOut.General;
using UnityEngine;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>The editor camera: two fingers pan it within the grid and pinch it between sizes 2 and 16.</summary>
    public class CameraTests : EditorTestBase
    {
        /// <summary>Two fingers moved for one frame, from where they were by the given deltas.</summary>
        static void TwoFingers(Vector2 a, Vector2 deltaA, Vector2 b, Vector2 deltaB)
        {
            Input.SetTouches(
                new UnityEngine.Touch { fingerId = 0, position = a + deltaA, deltaPosition = deltaA, phase = TouchPhase.Moved },
                new UnityEngine.Touch { fingerId = 1, position = b + deltaB, deltaPosition = deltaB, phase = TouchPhase.Moved });
            Engine.Step();
            Input.SetTouches();
            Engine.Step();
        }

        [Fact]
        public void TwoFingersPanWithinTheGridAndPinchZoomsBetweenTwoAndSixteen()
        {
            OpenEditor();
            var camera = Camera.main;
            Vector3 start = camera.transform.position;
            float size = camera.orthographicSize;

            // Both fingers drag 100 px left: the level follows them, the camera goes right.
            TwoFingers(new Vector2(900, 500), new Vector2(-100, 0), new Vector2(1100, 500), new Vector2(-100, 0));
            Assert.Equal(start.x + 100 * size / 16f * 0.02f, camera.transform.position.x, 3);
            Assert.Equal(start.y, camera.transform.position.y, 3);
            TwoFingers(new Vector2(900, 500), new Vector2(-9000, -9000), new Vector2(1100, 500), new Vector2(-9000, -9000));
            Assert.Equal(new Vector3(21, 16, -10), camera.transform.position);
            Assert.Equal(size, camera.orthographicSize);

            // Fingers spread 40 px apart: zoom in by 4; far apart: down to 2; pinched together: up to 16.
            TwoFingers(new Vector2(900, 500), new Vector2(-20, 0), new Vector2(1100, 500), new Vector2(20, 0));
            Assert.Equal(size - 4f, camera.orthographicSize, 3);
            TwoFingers(new Vector2(900, 500), new Vector2(-800, 0), new Vector2(1100, 500), new Vector2(800, 0));
            Assert.Equal(2f, camera.orthographicSize);
            foreach (var layer in LevelLoader.Instance.GetParallax().GetElementsAndSpeed())
                Assert.Equal(2f * (layer.Value + 1f), layer.Key.localScale.x, 3);
            TwoFingers(new Vector2(100, 500), new Vector2(800, 0), new Vector2(1800, 500), new Vector2(-800, 0));
            Assert.Equal(16f, camera.orthographicSize);
            foreach (var layer in LevelLoader.Instance.GetParallax().GetElementsAndSpeed())
                Assert.Equal(layer.Value + 1f, layer.Key.localScale.x, 3);
            Assert.Empty(Errors);
        }
    }
}
