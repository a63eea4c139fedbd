/*
 * Fades this object's sprite to transparent over fadeOutTimer seconds, then deactivates the
 * object.
 */
using UnityEngine;

public class FadeOutAndDestroy: MonoBehaviour
{
	public float fadeOutTimer;
	private SpriteRenderer renderer;

	void Start()
	{
		renderer = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
		// Alpha towards 0
		Color color = renderer.color;
		// Alpha falls by 1/fadeOutTimer per second, so with fadeOutTimer 2 a full alpha of 1
		// reaches 0 after 2 seconds.
		color.a = Mathf.MoveTowards(color.a, 0.0f, (1.0f / fadeOutTimer) * Time.deltaTime);
		renderer.color = color;

		// Deactivate once fully transparent
		if (color.a <= 0)
		{
			gameObject.SetActive(false);
		}
	}
}
