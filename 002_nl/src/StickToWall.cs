/*
 * While the collision state reports a wall, this calls OnStick once and disables the other
 * scripts. When the wall contact ends, it restores gravity and drag and re-enables them. The
 * isOnWall flag makes both transitions fire only on the edge.
 */
using UnityEngine;

public class StickToWall : AbstractPlatformerEntity
{
    [Header("Wall-Stick")] [SerializeField]
    // ReSharper disable once InconsistentNaming
    protected float wallDrag;

    protected bool isOnWall;

    private float defaultGravityScale;
    private float defaultDrag;

    private void Start()
    {
        defaultGravityScale = body2D.gravityScale;
        defaultDrag = body2D.drag;
    }

    protected virtual void Update()
    {
        if (collisionState.OnWall)
        {
            if (!isOnWall)
            {
                OnStick();
                ToggleScripts(false);
                isOnWall = true;
            }
        }
        else if (isOnWall)
        {
            OffWall();
            ToggleScripts(true);
            isOnWall = false;
        }
    }

    /// <summary>
    /// The entity sticks only while airborne and moving against its gravity: upward normally, or
    /// downward when upside down. Gravity is then zeroed and wallDrag slows the entity.
    /// </summary>
    protected virtual void OnStick()
    {
        if (!IsGrounded)
        {
            if (!IsUpsideDown && body2D.velocity.y > 0 || IsUpsideDown && body2D.velocity.y < 0)
            {
                body2D.gravityScale = 0f;
                body2D.drag = wallDrag;
            }
        }
    }

    protected virtual void OffWall()
    {
        // This only restores when gravity was changed. The sign follows the current orientation,
        // so an upside-down entity gets negative gravity back.
        if (!body2D.gravityScale.Equals(defaultGravityScale))
        {
            body2D.gravityScale = defaultGravityScale * (IsUpsideDown ? -1 : 1);
            body2D.drag = defaultDrag;
        }
    }
}
