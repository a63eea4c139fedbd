/// <summary>
/// The player's six inputs: A jumps and B flips, plus the four directions.
/// </summary>
public enum Buttons
{
    A,
    B,
    Left,
    Right,
    Up,
    Down
}
