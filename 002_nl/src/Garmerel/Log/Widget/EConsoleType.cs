namespace Garmerel.Log.Widget
{
    /// <summary>
    /// Kind of a console entry, valued as UnityEngine.LogType so a LogType casts straight to it.
    /// </summary>
    public enum EConsoleType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
