/*
 * While on a wall and airborne, a fresh press of the first button reverses the facing direction
 * and launches the entity away. The other scripts are disabled until delayBetweenJumps has passed,
 * then re-enabled.
 */
using UnityEngine;

public class WallJump : AbstractPlatformerEntity
{
    [Header("WallJump")] [SerializeField] private Vector2 jumpVelocity = new Vector2(50f, 200f);


    [SerializeField] private float delayBetweenJumps = .2f;
    private float timeElapsed;


    private bool isWallJumping;

    private void Update()
    {
        if (collisionState.OnWall && !IsGrounded)
        {
            var pressed = inputState.GetButtonValue(inputButtons[0]);

            // Hold time only grows in InputState's physics step while pressed, so 0 means the
            // press is new. Holding the button therefore cannot chain jumps.
            if (pressed && !isWallJumping &&
                inputState.GetButtonHoldTime(inputButtons[0]).Equals(0))
            {
                inputState.CurrentDirection =
                    inputState.CurrentDirection.Equals(Directions.Left) ? Directions.Right : Directions.Left;
                // The y launch is negated when upside down, so it still pushes away from the
                // surface the entity stands on.
                body2D.velocity = new Vector2(jumpVelocity.x * (int) inputState.CurrentDirection,
                    jumpVelocity.y * (IsUpsideDown ? -1 : 1));

                ToggleScripts(false);
                isWallJumping = true;
            }
        }

        if (!isWallJumping) return;

        timeElapsed += Time.deltaTime;

        // For example, with a delay of 0.2, scripts come back on the first frame after 0.2 seconds
        // have accumulated.
        if (!(timeElapsed > delayBetweenJumps)) return;

        ToggleScripts(true);
        isWallJumping = false;
        timeElapsed = 0;
    }
}
