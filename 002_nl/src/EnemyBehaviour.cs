/*
 * Moves an enemy toward the object holding the PlatformerEntityManager, but only once the
 * GameController reports ReadyToStart. It chases when the player is within TriggerDistance of the
 * enemy itself or of its first child. The start position is recorded in Start so that
 * ReturnToOrgin can put the enemy back there.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class EnemyBehaviour : MonoBehaviour
{
    [SerializeField, Tooltip("The distance at which the enemy gets aggresive")] private float TriggerDistance;
    [SerializeField, Tooltip("The chasing speed of the enemy")] private float Speed;
    private GameObject player;
    private Vector3 origin;

    private void Start()
    {
        Init();
    }


    private void Update()
    {
        // If no PlatformerEntityManager was found at Start, player stays null and the enemy never
        // moves.
        if(player != null)
            FollowPlayer();
    }

    public void ReturnToOrgin()
    {
        transform.position = origin;
    }



    private void Init()
    {
        origin = transform.position;
        // The player is looked up only once, so an entity manager created later is not picked up.
        var playerManager = FindObjectOfType<PlatformerEntityManager>();
        player = playerManager != null ? playerManager.gameObject : null;
    }

    private void FollowPlayer()
    {
        if (!SingletonBehaviour<GameController>.Instance || !SingletonBehaviour<GameController>.Instance.ReadyToStart)
            return;
        
        if (Vector3.Distance(player.transform.position, transform.position) < TriggerDistance)
        {
            var direction = (player.transform.position - transform.position).normalized;
            // Each frame the enemy steps Speed times deltaTime units along the unit direction; for
            // example, Speed 3 at 60 fps moves 0.05 units per frame.
            transform.position += direction * Speed * Time.deltaTime;
            // The z is reset to 0 so the enemy stays on the 2D plane even when the player's z
            // differs.
            transform.position = new Vector3(transform.position.x, transform.position.y,0);
        }
        else if (transform.childCount != 0 && Vector3.Distance(player.transform.position, transform.GetChild(0).position) < TriggerDistance)
        {
            // Distance and direction are measured from the first child, but the whole enemy is
            // moved.
            var direction = (player.transform.position - transform.GetChild(0).transform.position).normalized;
            transform.position += direction * Speed * Time.deltaTime;
            transform.position = new Vector3(transform.position.x, transform.position.y,0);
        }
    }
}
