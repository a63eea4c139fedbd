using UnityEngine;

public class FalseFloor: MonoBehaviour
{
	#region Methods

	[Tooltip("This is public just so you can test it out in the inspector, idealy some game system will change this once.")]
	public bool triggerFloor;

	public GameObject particles;

	void Update()
	{
		// The flag moves the collapse out of the trigger callback into Update. Clearing it keeps
		// the collapse from running again on the next frame.
		if (triggerFloor)
		{
			TriggerFloor();
			triggerFloor = false;
		}
	}

	/// <summary>
	/// This instantiates a partical system of rocks that fall
	/// and instantly destroys the block
	/// </summary>
	private void TriggerFloor()
	{
		// Spawn particles at current position and don't use a parent
		GameObject part = Instantiate(particles, null);

		// Match particle to block position
		part.transform.position = transform.position;

		// destory 
		Destroy(gameObject);
	}

	/// <summary>
	/// Only an object named Player arms the floor, and only while it is not already armed.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision)
	{
		// If the player enters the trigger, trigger the floor
		// (OnTrigger is not sinc so could cause issues)
		if (collision.gameObject.name == "Player" && triggerFloor == false)
			triggerFloor = true;
	}

	#endregion Methods
}
