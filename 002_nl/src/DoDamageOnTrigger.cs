/*
 * Sends ReceiveDamage with damageValue to an object named Player repeatedly while it stays in this
 * trigger.
 */
using UnityEngine;

public class DoDamageOnTrigger : MonoBehaviour
{
	[SerializeField] private float damageValue;

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.gameObject.name == "Player")
			collision.gameObject.SendMessage("ReceiveDamage", damageValue);
	}
}
