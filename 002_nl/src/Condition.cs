/// <summary>
/// How an axis reading is compared with its off value to count as pressed.
/// </summary>
public enum Condition
{
    GreaterThan,
    LessThan
}
