using UnityEngine;

	public class Selector : MonoBehaviour
	{
		public RectTransform leftArrow;
		public RectTransform rightArrow;

		public void Adjust(float w)
		{
			// Each arrow sits 48 units outside half of width w; for w = 200 the arrows land at
			// -148 and 148.
			leftArrow.localPosition = new Vector3(-w / 2.0f - 48.0f, leftArrow.localPosition.y);
			rightArrow.localPosition = new Vector3(w / 2.0f + 48.0f, rightArrow.localPosition.y);
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}
}
