using UnityEngine;

/// <summary>
/// Ground and wall contact from small overlap circles beside the player. The wall is checked on
/// the facing side; flipped, the ground check moves to the top, because gravity then pulls up.
/// </summary>
public class CollisionState : MonoBehaviour
{
    [SerializeField] private LayerMask collisionLayer;

    /// <summary>
    /// Offsets from the player's position in world axes, as when upright and facing right.
    /// </summary>
    [SerializeField] private Vector2 groundCheckOffset = new Vector2(0, -0.5f);
    [SerializeField] private Vector2 wallCheckOffset = new Vector2(0.5f, 0);
    [SerializeField] private float collisionRadius = 0.1f;

    private InputState inputState;
    private bool isFlipped;

    public bool Standing
    {
        get { return Physics2D.OverlapCircle(CheckPoint(groundCheckOffset), collisionRadius, collisionLayer); }
    }

    public bool OnWall
    {
        get
        {
            Vector2 offset = new Vector2(wallCheckOffset.x * (int) inputState.CurrentDirection, wallCheckOffset.y);
            return Physics2D.OverlapCircle(CheckPoint(offset), collisionRadius, collisionLayer);
        }
    }

    private void Awake()
    {
        inputState = GetComponent<InputState>();
    }

    public void Flip()
    {
        isFlipped = !isFlipped;
    }

    public void SetFlipped(bool flipped)
    {
        isFlipped = flipped;
    }

    /// <summary>
    /// Only the height of an offset turns over with gravity; its side stays in world x.
    /// </summary>
    private Vector2 CheckPoint(Vector2 offset)
    {
        return (Vector2) transform.position + new Vector2(offset.x, isFlipped ? -offset.y : offset.y);
    }
}
