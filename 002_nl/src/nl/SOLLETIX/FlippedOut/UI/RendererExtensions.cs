/*
 * Extension methods that tell how much of a RectTransform a camera shows. They project its four
 * world corners to screen space and count those inside the full screen rectangle; fully visible
 * needs all four corners, partly visible needs one.
 */
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.UI
{
    public static class RendererExtensions
    {
        // Helper function to determine visibility.
        static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
            Vector3[] objectCorners = new Vector3[4];
            // GetWorldCorners fills the array in the order bottom-left, top-left, top-right,
            // bottom-right.
            rectTransform.GetWorldCorners(objectCorners);

            int visibleCorners = 0;
            Vector3 tempScreenSpaceCorner; // Cached
            for (var i = 0; i < objectCorners.Length; i++) // For each corner in rectTransform
            {
                tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
                // Rect.Contains with a Vector3 tests only x and y, so the projected depth plays no
                // part.
                if (screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
                {
                    visibleCorners++;
                }
            }
            return visibleCorners;
        }
        // Determine if the RectTransform is fully visible.
        public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
        }
        // Determine if the RectTransform is at least partially visible.
        public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            // Only corners are counted, so a rect larger than the screen with all four corners
            // outside it returns false.
            return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
        }
    }    
}
