/*
 * Attaches a flame sprite to a parent renderer at unit local scale and draws it one sorting order
 * above the parent, on the parent's sorting layer.
 */
using UnityEngine;

public class BurningFlame : MonoBehaviour
{
	private SpriteRenderer sr;

	public void Init(SpriteRenderer parentRenderer)
	{
		if (sr == null)
			sr = GetComponent<SpriteRenderer>();

		transform.parent = parentRenderer.transform;
		transform.localScale = Vector3.one;

		sr.sortingLayerID = parentRenderer.sortingLayerID;
		sr.sortingOrder = parentRenderer.sortingOrder + 1;
	}
}
