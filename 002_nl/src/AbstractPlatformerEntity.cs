using UnityEngine;

/// <summary>
/// Base of the player's behaviours: caches the components they share and exposes the player's
/// orientation, velocity and ground contact.
/// </summary>
public abstract class AbstractPlatformerEntity : MonoBehaviour
{
    /// <summary>
    /// The buttons this behaviour reads, by index; their meaning is up to the behaviour.
    /// </summary>
    [SerializeField] protected Buttons[] inputButtons;

    /// <summary>
    /// Sibling behaviours that ToggleScripts switches off and on.
    /// </summary>
    [SerializeField] private MonoBehaviour[] disableScripts = new MonoBehaviour[0];

    protected InputState inputState;
    protected Rigidbody2D body2D;
    protected CollisionState collisionState;
    protected Debugger debugger;

    /// <summary>
    /// Read from the rotation, since a flip turns the player 180°. Gravity is no guide: wall
    /// sticking sets it to 0.
    /// </summary>
    public bool IsUpsideDown { get { return transform.up.y < 0; } }

    public Vector2 Velocity { get { return body2D.velocity; } }

    protected bool IsGrounded { get { return collisionState.Standing; } }

    /// <summary>
    /// Airborne and moving toward the ground side: down when upright, up when upside down.
    /// </summary>
    protected bool IsFalling
    {
        get { return !IsGrounded && (IsUpsideDown ? Velocity.y > 0 : Velocity.y < 0); }
    }

    protected virtual void Awake()
    {
        inputState = GetComponent<InputState>();
        body2D = GetComponent<Rigidbody2D>();
        collisionState = GetComponent<CollisionState>();
        debugger = GetComponent<Debugger>();
    }

    protected void ToggleScripts(bool value)
    {
        foreach (MonoBehaviour script in disableScripts)
        {
            script.enabled = value;
        }
    }
}
