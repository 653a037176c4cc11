/*
 * Grows a pooled bullet from zero to full size while pinning it to its parent's position. It then
 * flies along its local up axis until it passes x = 700 and returns to the pool. Init starts the
 * growth coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnakeSpecialBullet : MonoBehaviour
{
	float SCALE_TIME = 2.5f;

	float speed;

	private bool flying;

	private Transform parentTransform;

	public void Init(Transform _parentTransform, int pnum)
	{
		transform.localScale = Vector3.zero;
		parentTransform = _parentTransform;
		flying = false;
		StartCoroutine(Prepare(pnum));
	}

	public IEnumerator Prepare(int pnum)
	{
		speed = 600;
		// Reset on every Prepare so the pickup's halving does not compound across pooled reuses.
		// With the pickup, growth takes 1.25 s and speed doubles to 1200.
		SCALE_TIME = 2.5f;

		if (Session.getInstance().players[pnum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET)) {
			speed = 1200f;
			SCALE_TIME /= 2f;
		}

		float t = 0;
		while (t < SCALE_TIME) {
			t += Time.deltaTime;
			transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / SCALE_TIME));
			transform.position = parentTransform.position;
			yield return null;
		} 
		flying = true;
	}


	public void Update()
	{
		if (flying) {
			transform.Translate(Vector3.up * speed * Time.deltaTime);
		}
		if (transform.position.x > 700) {
			IxnenexPoolManager.Return(this.gameObject);
		}
	}

}
