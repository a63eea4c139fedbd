/*
 * Each physics step, while either walk button is held and the entity is not on a wall, sets the
 * horizontal velocity to the facing direction's integer value times a speed that ramps up to
 * maxSpeed. Afterwards, any horizontal motion is damped by floor or air drag.
 */
using UnityEngine;

public class Walk : AbstractPlatformerEntity
{
    public bool left { get; private set; }
    public bool right { get; private set; }

    [Header("Speed")] private float currentVel;

    [SerializeField] protected float floorDrag = 3;
    [SerializeField] protected float airDrag = 2;
    [SerializeField] protected float acceleration = .01f;
    [SerializeField] protected float maxSpeed = 1.5f;

    private void FixedUpdate()
    {
        left = inputState.GetButtonValue(inputButtons[0]);
        right = inputState.GetButtonValue(inputButtons[1]);

        if (!collisionState.OnWall && (left || right))
        {
            // The facing direction, which is set elsewhere, chooses the side rather than which
            // button is held.
            float multiplier = (int) inputState.CurrentDirection;

            multiplier *= currentVel;
            // apply speed sufficiently

            // ReSharper disable once Unity.InefficientPropertyAccess
            body2D.velocity = new Vector2(multiplier, body2D.velocity.y);
            // The ramp is applied after the velocity, so the first held step moves at speed 0. For
            // example, with acceleration 0.01 and a step of 0.02, each step adds only 0.0002.
            if (currentVel < maxSpeed)
                currentVel += Time.deltaTime * acceleration;
            currentVel = Mathf.Clamp(currentVel, 0, maxSpeed);
        }
        else
        {
            // Releasing the buttons or touching a wall restarts the ramp from zero.
            currentVel = 0;
        }

        // For example, with floorDrag 3 and a step of 0.02, x is multiplied by 0.94 on each
        // grounded step.
        if (inputState.AbsVelocity.x > 0)
            body2D.velocity =
                new Vector2(body2D.velocity.x * (1 - Time.deltaTime * (IsGrounded ? floorDrag : airDrag)), body2D.velocity.y);
    }
}
