namespace nl.SOLLETIX.FlippedOut.General
{
    /// <summary>What a block is. Solid comes first: Tiling treats type 0 as tileable.</summary>
    public enum BlockType
    {
        Solid,
        Player,
        PlayTestStart,
        Goal,
        Trigger,
        TriggerBlock,
        NoGoBlock,
        Collectable,
        Checkpoint,
        Hazard,
        Chaser,
        OneWay,
        Cosmetic
    }

    /// <summary>The kinds of content, in the order of the level editor's tabs.</summary>
    public enum ContentType
    {
        Structure,
        Entities,
        Interaction,
        Decoration,
        Level
    }

    /// <summary>The layers of a cell's content; the values index into it.</summary>
    public enum ContentLayer
    {
        Blocks = 0,
        Modifiers = 1,
        Decoration = 2
    }

    /// <summary>
    /// What a trigger does. The four moves are in turning order, so (x + 2) % 4 is the opposite one.
    /// </summary>
    public enum TriggerType
    {
        MoveUp,
        MoveRight,
        MoveDown,
        MoveLeft,
        PlaySound,
        None = 5
    }
}
