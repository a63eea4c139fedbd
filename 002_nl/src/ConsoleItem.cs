/*
 * Immutable record of one console entry. It keeps the full message, a copy cut to at most 200
 * characters, the stack trace, and a severity and color picked from the given output palette. The
 * constructor folds the incoming severity so that only Log, Warning or Error is ever stored.
 */
using Garmerel.Log.Widget;
using System;
using UnityEngine;

public struct ConsoleItem
{
    const int MESSAGE_LENGTH_LIMIT = 200;

    readonly string _message;
    readonly string _stripMessage;
    readonly string _stackTrace;
    readonly EConsoleType _type;
    readonly Color _color;

    public ConsoleItem(string message, string stackTrace, EConsoleType type, ConsoleWidget.OutputColor color)
    {
        _message = message;
        // Math.Min keeps short messages whole: a 50-character message stays 50, while a
        // 350-character one is cut to its first 200.
        _stripMessage = message.Substring(0, Math.Min(message.Length, MESSAGE_LENGTH_LIMIT));
        _stackTrace = stackTrace;

        switch (type)
        {
            case EConsoleType.Log:
                _color = color.Log;
                _type = EConsoleType.Log;
                break;
            // Assert and Exception are stored as Error with the error color, so anything that
            // reads Type sees them as errors.
            case EConsoleType.Assert:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
            case EConsoleType.Warning:
                _color = color.Warning;
                _type = EConsoleType.Warning;
                break;
            case EConsoleType.Error:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
            case EConsoleType.Exception:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
            // Any other value is styled and stored as Log.
            default:
                _color = color.Log;
                _type = EConsoleType.Log;
                break;
        }
    }

    public string Message
    {
        get { return _message; }
    }

    public string StripMessage
    {
        get { return _stripMessage; }
    }

    public string StackTrace
    {
        get { return _stackTrace; }
    }

    public EConsoleType Type
    {
        get { return _type; }
    }

    public Color Color
    {
        get { return _color; }
    }
}
