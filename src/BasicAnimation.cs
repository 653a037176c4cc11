/*
 * Steps a SpriteRenderer through animationParts once animTime passes per frame; after the last
 * frame it hands the object to IxnenexPoolManager.Return, wraps to frame zero, or deactivates it.
 */
using UnityEngine;

public class BasicAnimation : MonoBehaviour
{
	public float animTime;
	public bool loop = true;
	private int index = 0;
	private float time = 0f;
	public bool shuffle;
	public bool returnOnFinish = true; // Else disable
	private SpriteRenderer sr;
	public Sprite[] animationParts;

	private void OnEnable()
	{
		if (sr == null)
			sr = GetComponent<SpriteRenderer>();

		// A random start frame and phase keep copies enabled together out of step.
		if (shuffle)
		{
			index = Random.Range(0, animationParts.Length);
			time = Random.Range(0f, animTime);
		}
		else
		{
			index = 0;
			time = 0f;
		}

		sr.sprite = animationParts[index];
	}

	void Update()
    {
		time += Time.deltaTime;

		if(time > animTime)
		{
			// Zeroing drops the overshoot, so each frame lasts at least animTime: 4 parts at 0.1
			// take just over 0.4 seconds.
			time = 0f;
			index++;

			if(animationParts.Length <= index)
			{
				if (returnOnFinish)
					IxnenexPoolManager.Return(gameObject);
				else
				{
					if (loop)
					{
						index = 0;
						sr.sprite = animationParts[index];
					} else
						gameObject.SetActive(false);
				}

				return;
			}

			sr.sprite = animationParts[index];
		}
    }

	public void Restart()
	{
		gameObject.SetActive(true);
		index = 0;
		time = 0f;
		sr.sprite = animationParts[index];
	}
}
