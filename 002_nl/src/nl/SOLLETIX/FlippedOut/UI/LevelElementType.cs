namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// Whose level a LevelElement shows: SAVED for the player's own saved levels, OTHER for levels
    /// by others, such as the community levels.
    /// </summary>
    public enum LevelElementType
    {
        SAVED,
        OTHER
    }
}
