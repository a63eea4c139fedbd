using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;

/// <summary>
/// Holds per-button pressed flags and hold times, plus facing and absolute velocity, for the other
/// components.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(Debugger))]
public class InputState : MonoBehaviour
{
    /// <summary>
    ///     Class for storing button state.
    /// </summary>
    private class ButtonState
    {
        internal bool value;
        internal float holdTime;
    }

    public Directions CurrentDirection { get; internal set; }

    public Vector2 AbsVelocity { get; protected set; }

    private readonly Dictionary<Buttons, ButtonState> buttonStates =
        new Dictionary<Buttons, ButtonState>();

    private Rigidbody2D body2D;
    private Debugger debugger;

    private void Awake()
    {
        body2D = GetComponent<Rigidbody2D>();
        debugger = GetComponent<Debugger>();
        // Starts facing right.
        CurrentDirection = Directions.Right;
        AbsVelocity = Vector2.zero;
    }

    /// <summary>
    /// AbsVelocity is refreshed once per physics step. Hold time grows by the fixed step while
    /// pressed.
    /// </summary>
    private void FixedUpdate()
    {
        // precache velocity
        AbsVelocity = new Vector2(
            Mathf.Abs(body2D.velocity.x),
            // ReSharper disable once Unity.InefficientPropertyAccess
            Mathf.Abs(body2D.velocity.y)
        );

        // iterate through buttons
        foreach (var state in buttonStates.Values)
            // track hold time of button
            if (state.value)
                state.holdTime += Time.deltaTime;
    }

    /// <summary>
    ///     Set the value of a button.
    /// </summary>
    /// <param name="key">The button.</param>
    /// <param name="value">have we pressed the button.</param>
    public void SetButtonValue(Buttons key, bool value)
    {
        // While paused, writes are dropped, so a button held at pause stays pressed until a write
        // after unpausing.
        if (GameController.Instance && GameController.Instance.Paused) return;

        // new buttons will get added to the buttonStates list at runtime.
        // we could initialize to the full range of values in the enum upon start.
        if (!buttonStates.ContainsKey(key))
            buttonStates.Add(key, new ButtonState());


        var state = buttonStates[key];

        // button changes state
        if (!state.value && value)
        {
            //button press
            LogExtensions.Log(LoggingLevel.Info, $"Button {key} pressed", debugger.LoggingLevel, null, true);
        }
        else if (state.value && !value)
        {
            // button release
            LogExtensions.Log(LoggingLevel.Info, $"Button {key} released after {state.holdTime}", debugger.LoggingLevel, null, true);
            // Reset only on release, so a new press reads 0 until the next physics step.
            state.holdTime = 0;
        }

        state.value = value;
    }

    /// <summary>
    ///     Get the value of a button.
    /// </summary>
    /// <param name="key">The button</param>
    public bool GetButtonValue(Buttons key)
    {
        return buttonStates.ContainsKey(key) && buttonStates[key].value;
    }

    // get the current hold time of a button
    public float GetButtonHoldTime(Buttons key)
    {
        return buttonStates.ContainsKey(key) ? buttonStates[key].holdTime : 0;
    }
}
