using UnityEngine.UI;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// The ScrollRect of the game's level and high score lists; its users need only what ScrollRect
    /// offers.
    /// </summary>
    public class CustomScrollRect : ScrollRect
    {
    }
}
