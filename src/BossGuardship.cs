/*
 * Drives a pooled enemy that grows in from zero scale on enable, holds still for 1.5 seconds, then
 * sways left and right around the spot where it stopped. Its Damageable is reinitialized on each
 * enable, and HandleDeath is registered after Init because Init clears the callback list. Death
 * runs a shrinking, exploding coroutine before the object goes back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossGuardship : MonoBehaviour
{
	private Damageable damageable;

	private float lifeTime;
	private bool swaying;

	private Vector3 targetPos;

	private void OnEnable()
	{
		if (damageable == null)
			damageable = GetComponent<Damageable>();
		damageable.Init();
		damageable.deathCallbacks.Add(HandleDeath);
		transform.localScale = Vector3.zero;
		lifeTime = 0;
		swaying = false;
		StartCoroutine(UIUtil.Rescale(gameObject, Vector3.one, 1f));
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	public void HandleDeath(GameObject deadObject)
	{
		StartCoroutine(BigUnitDeathProcess());
	}

	// Update is called once per frame
	void Update()
	{
		lifeTime += Time.deltaTime;
		// The offset is -300·sin(lifeTime/4), a period of about 25 s. The offset has no y part, so
		// the y sign never changes and only picks the starting direction by which side of y = 0
		// the object is on.
		if (swaying) {
			transform.position = targetPos + new Vector3(-300f * Mathf.Sin(lifeTime / 4f) * (transform.position.y > 0 ? 1 : -1), 0);
			return;
		}
		if (lifeTime > 1.5f) {
			targetPos = transform.position;
			swaying = true;
			lifeTime = 0;
		}
	}

	public IEnumerator BigUnitDeathProcess()
	{
		const float HALT_TIME = 1f;
		float t = 0;
		float lastExpl = 0f;
		// Over 1 s the scale falls from 1 to 0.7. An explosion spawns on the first frame and then
		// about every 0.25 s at integer offsets -12..11, and its scale drops from 0.4 to 0.2.
		while (t < HALT_TIME) {
			t += Time.deltaTime;
			lastExpl -= Time.deltaTime;
			var sx = 1f - (t / HALT_TIME) * 0.3f;
			transform.localScale = new Vector3(sx, sx);
			if (lastExpl < 0.01f) {
				lastExpl = 0.25f;
				var go = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
				var sc = (t / HALT_TIME);
				go.transform.localScale = new Vector3(.4f - .2f * sc, .4f - .2f * sc);
			}
			yield return null;
		}
		IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
		EffectDirector.activeDirector.camera.Shake(8f, 1f, true);
		IxnenexPoolManager.Return(gameObject);
	}
}
