/*
 * Caps the size of a stretched RectTransform once, at Start, by pulling its offsets inward equally
 * on both sides so it stays centred.
 */
using UnityEngine;

public class StretchingLayoutMaxSize : MonoBehaviour
{
    [SerializeField]
    private float maxWidth = float.MaxValue;
    [SerializeField]
    private float maxHeight = float.MaxValue;

    private void Start()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        if (!rectTransform)
            return;

        Vector2 newOffsetMin = rectTransform.offsetMin;
        Vector2 newOffsetMax = rectTransform.offsetMax;

        // Example: height 800 with maxHeight 600 leaves 200 extra, which moves the top and bottom
        // in by 100 each. The default float.MaxValue gives a negative excess and no change.
        float extraHeight = rectTransform.rect.height - maxHeight;
        float extraWidth = rectTransform.rect.width - maxWidth;


        if (extraHeight > 0)
        {
            Vector2 newOffset = new Vector2(0, extraHeight / 2);
            newOffsetMax -= newOffset;
            newOffsetMin += newOffset;
        }

        if (extraWidth > 0)
        {
            Vector2 newOffset = new Vector2(extraWidth / 2, 0);
            newOffsetMax -= newOffset;
            newOffsetMin += newOffset;
        }

        rectTransform.offsetMin = newOffsetMin;
        rectTransform.offsetMax = newOffsetMax;
    }
}
