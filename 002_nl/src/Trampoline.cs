using UnityEngine;

public class Trampoline : MonoBehaviour
{
	[SerializeField] private float propultionForce;

	private Animator animator;

	private void Start()
	{
		//Caching
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Sends to any colliding object. Without an OnJumpInputDown receiver, Unity logs an error.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision)
	{
		// Launch player in the air ;)
		collision.gameObject.SendMessage("OnJumpInputDown", propultionForce);

		// make me bouncy
		animator.SetTrigger("boing");
	}
}
