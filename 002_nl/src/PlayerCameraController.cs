using UnityEngine;

/// <summary>
/// Keeps the camera over the player once started, at its own depth. The level wraps and its
/// edges are copied, so when the player warps the camera jumps with it instead of sweeping back.
/// </summary>
public class PlayerCameraController : MonoBehaviour
{
    private Transform target;

    /// <summary>
    /// Stops following; the player is about to be destroyed and rebuilt.
    /// </summary>
    public void Reset()
    {
        target = null;
    }

    public void StartController(PlatformerEntityManager player)
    {
        target = player.transform;
        Follow();
    }

    /// <summary>
    /// Follows after the player's frame, so the camera never lags one frame behind it.
    /// </summary>
    private void LateUpdate()
    {
        if (target)
            Follow();
    }

    private void Follow()
    {
        transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
    }
}
