/*
 * Sets the shared InputState's facing direction from two buttons and mirrors the transform's x
 * scale to match. The direction only changes while a GameController exists and is not paused.
 * Scaling runs every frame regardless, so a direction set elsewhere, such as by a wall jump, is
 * still shown.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;

public class FaceDirection : AbstractPlatformerEntity
{
    private void Update()
    {
        if (GameController.Instance && !GameController.Instance.Paused)
        {

        // Index 0 of inputButtons is treated as left and index 1 as right. When both are held,
        // left wins because it is checked first.
        var leftButtonPressed = inputState.GetButtonValue(inputButtons[0]);
        var rightButtonPressed = inputState.GetButtonValue(inputButtons[1]);

        if (leftButtonPressed)
        {
            inputState.CurrentDirection = Directions.Left;
            LogExtensions.Log(LoggingLevel.Info, "Facing Left", debugger.LoggingLevel, null, true);
        }
        else if (rightButtonPressed)
        {
            inputState.CurrentDirection = Directions.Right;
            LogExtensions.Log(LoggingLevel.Info, "Facing Right", debugger.LoggingLevel, null, true);
        }
        }

        // Always update scaling
        UpdateScale();
    }

    /// <summary>
    /// The sign of x is only negated when it disagrees with the direction, so calling this every
    /// frame does not toggle back and forth. While upside down the entity is rotated 180 degrees,
    /// so the required sign is reversed: facing left needs a positive x scale.
    /// </summary>
    private void UpdateScale()
    {
        if (!IsUpsideDown)
        {
            if (inputState.CurrentDirection == Directions.Left && transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
            else if (inputState.CurrentDirection == Directions.Right && transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
        }
        else
        {
            if (inputState.CurrentDirection == Directions.Left && transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
            else if (inputState.CurrentDirection == Directions.Right && transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
        }
    }
}
