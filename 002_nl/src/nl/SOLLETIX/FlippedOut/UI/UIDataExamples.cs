using nl.SOLLETIX.FlippedOut.General;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// Helpers for the example data in UIData.cs.
    /// </summary>
    public static class UIDataExamples
    {
        /// <summary>
        /// A random two-word name, such as "Sunny Canyon": a word from Resources UI/Texts/RLN0 and
        /// one from UI/Texts/RLN1, the same lists the generated level names use.
        /// </summary>
        public static string RandomName()
        {
            return RandomLevelName.GetRandomLevelName();
        }
    }
}
