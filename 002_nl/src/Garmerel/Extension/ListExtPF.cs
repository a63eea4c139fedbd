/*
 * Shifts list items one slot in place, dropping the item pushed off and filling the freed end with
 * default(T). A copy of the list supplies the old values.
 */
using System.Collections.Generic;

namespace Garmerel.Extension
{
    public static class ListExtPF
    {
        public static void ShiftLeft<T>(this List<T> list)
        {
            var previous = new List<T>(list);
            list[list.Count - 1] = default(T);

            // Example: [a, b, c] becomes [b, c, default].
            for (int i = list.Count - 2; i >= 0; i--)
            {
                list[i] = previous[i + 1];
            }
        }

        public static void ShiftRight<T>(this List<T> list)
        {
            var previous = new List<T>(list);
            list[0] = default(T);

            // Example: [a, b, c] becomes [default, a, b].
            for (int i = 1; i < list.Count; i++)
            {
                list[i] = previous[i - 1];
            }
        }
    }
}
