using nl.SOLLETIX.FlippedOut.General;
using UnityEngine;

public class CustomUtils
{
    /// <summary>
    /// Remaps a given Float value from a range to another range.
    /// </summary>
    /// <param name="value">The value to Remap</param>
    /// <param name="low1">The minimum value of the value to Remap</param>
    /// <param name="high1">The maximum value of the value to Remap</param>
    /// <param name="low2">The minimum output value</param>
    /// <param name="high2">The maximum output value</param>
    /// <returns>The remapped value of the float value parameter</returns>
    public static float Remap(float value, float low1, float high1, float low2, float high2)
    {
        // Linear remap with no clamping, so inputs outside low1..high1 land outside low2..high2.
        // Example: 5 in 0..10 to 100..200 gives 150. Equal low1 and high1 divide by zero.
        return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
    }
}
