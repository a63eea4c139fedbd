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
		Color tmp = renderer.color;
		// Alpha drops by 1/fadeOutTimer per second: with fadeOutTimer 2, alpha goes from 1 to 0 in
		// 2 seconds.
		tmp.a = Mathf.MoveTowards(tmp.a, 0.0f, (1.0f / fadeOutTimer) * Time.deltaTime);
		renderer.color = tmp;

		// Deactivate once fully transparent
		if (tmp.a <= 0)
		{
			gameObject.SetActive(false);
		}
	}
}
