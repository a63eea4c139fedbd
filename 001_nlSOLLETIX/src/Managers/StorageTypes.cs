namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// Storage destinations
    /// </summary>
    public enum StorageTypes
    {
        /// <summary>
        /// Numeric values are fixed explicitly so stored or serialized values keep their meaning if
        /// members are reordered.
        /// </summary>
        REMOTE = 0,
        LOCAL = 1,
        /// <summary>
        /// The game's own files (levels): stored locally, under persistentDataPath.
        /// </summary>
        Asset = LOCAL,
    }
}
