/*
 * Turns a Color into a #RRGGBB string through Color32 and drops alpha, so red 1.0 becomes FF.
 */
using UnityEngine;

namespace Garmerel.Extension
{
    public static class ColorPF
    {
        public static string ToHex(Color color)
        {
            Color32 color32 = color;
            return "#" + color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
        }
    }
}
