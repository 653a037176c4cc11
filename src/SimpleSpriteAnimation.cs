/*
 * Cycles the Image through sequence, moving to the next sprite when more than slideTime scaled
 * seconds pass and wrapping to 0 after the last; leftover time past slideTime is dropped.
 */
using UnityEngine;
using UnityEngine.UI;

	public class SimpleSpriteAnimation : MonoBehaviour
	{
		public Sprite[] sequence;

		public float slideTime = 0.2f;

		public int index;

		private float currentTime;

		private Image sourceImage;

		// Use this for initialization
		void Start()
		{
			sourceImage = this.GetComponent<Image>();
		}

		// Update is called once per frame
		void Update()
		{
			currentTime += Time.deltaTime;
			if (currentTime > slideTime)
			{
				index++;
				if (index >= sequence.Length)
				{
					index = 0;
				}
				sourceImage.sprite = sequence[index];
				currentTime = 0.0f;
			}
		}
	}
