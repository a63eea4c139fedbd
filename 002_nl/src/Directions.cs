/// <summary>
/// Facing along x; the integer value is the sign of horizontal movement.
/// </summary>
public enum Directions
{
    Left = -1,
    Right = 1
}
