/*
 * Runs a two-turret platform enemy that Init sets up. The ship either glides to a target and
 * patrols, or is steered by FollowerShip. The platform's own collider stays off until both turrets
 * die: OnTurretDeath counts them down, leaves a flame on each wreck, then enables the collider,
 * after which the platform burns for 1 damage every 0.5 s. Platform death shrinks the ship under
 * explosions and returns the tracked flames, then the ship, to the pool. Update reads
 * platformCollider and platformHandler, so Init must run before the first frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonShip : MonoBehaviour
{
	private Collider2D platformCollider;
	private float lifeTime, lastBurnTime;
	private float takePositionTime = 2f;

	public List<GameObject> flames = new List<GameObject>();

	private FollowerShip fship;
	private Vector3 startPos;
	private Vector3 targetPos;
	private Transform followedObject;

	[HideInInspector]
	public Damageable platformHandler;
	private Damageable turretOne, turretTwo;

	private short activeTurrets = 0;

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Without a followed object the ship moves here; with one it is left to FollowerShip.
		if (followedObject == null) {
			//In pos-taking phase ...
			if (lifeTime < takePositionTime) {
				// Eases with smoothstep over takePositionTime, then snaps to targetPos so that a
				// frame's overshoot cannot leave the ship short of it.
				transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0, 1, lifeTime / takePositionTime));
				lifeTime += Time.deltaTime;
				if (lifeTime > takePositionTime) {
					transform.position = targetPos;
					startPos = targetPos;
				}
			}
			else {

				lifeTime += Time.deltaTime;
				// Patrol: x swings ±350/3 ≈ 116.7 with a 2π s period. It starts near zero because
				// the sine uses the time since arrival. y bobs by ±2.
				transform.position = targetPos + new Vector3(350f / 3f * Mathf.Sin(lifeTime - takePositionTime), 2f * Mathf.Cos(lifeTime * 4f));
			}
		}
		// The collider is on only after both turrets die and before platform death disables it, so
		// the burn runs only in that window.
		if (platformCollider.enabled) {
			lastBurnTime += Time.deltaTime;
			if (lastBurnTime > 0.5f) {
				lastBurnTime = 0;
				platformHandler.TakeDamage(1f);
			}
		}
	}

	private void OnTurretDeath(GameObject deadObject)
	{
		activeTurrets--;
		deadObject.gameObject.SetActive(false);
		if (activeTurrets == 0) {
			platformCollider.enabled = true;
		}
		var go = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
		var sc = UnityEngine.Random.Range(0.45f, 0.55f);
		go.transform.localScale = new Vector3(sc, sc);
		// The flame sits 5 units above the wreck and is kept in flames so that
		// PlatformDeathProcess can return it together with the ship.
		var f = IxnenexPoolManager.Create(EffectDirector.activeDirector.flamePrefab, deadObject.transform.position + new Vector3(0, 5), Quaternion.identity);
		f.GetComponent<BurningFlame>().Init(GetComponent<SpriteRenderer>());
		flames.Add(f);
	}

	/// <summary>
	/// Caches the named child's Damageable through the ref field on first use. Init clears old
	/// callbacks before OnTurretDeath is added, so a reused ship does not count a turret death
	/// twice.
	/// </summary>
	private void ActivateTurret(string tName, ref Damageable activeObj)
	{
		if (activeObj == null) {
			activeObj = transform.Find(tName).gameObject.GetComponent<Damageable>();
		}
		activeObj.gameObject.SetActive(true);
		activeObj.Init();
		activeObj.deathCallbacks.Add(OnTurretDeath);
	}

	public void Init(float startx, float starty, float targetx, float targety, Transform _followedObject = null, float _takePositionTime = 2f)
	{
		if (fship == null) { fship = GetComponent<FollowerShip>(); }
		followedObject = _followedObject;
		if (followedObject == null) {
			fship.enabled = false;
		}
		else {
			fship.enabled = true;
			fship.RegisterTarget(followedObject);
		}
		startPos = new Vector3(startx, starty);
		targetPos = new Vector3(targetx, targety);
		lifeTime = 0f; lastBurnTime = 0f;
		takePositionTime = _takePositionTime;

		transform.localScale = Vector3.one;

		// Reset before the turrets are activated so that each turret death counts down from two.
		activeTurrets = 2;
		flames.Clear();

		ActivateTurret("PlatformTurret1", ref turretOne);
		ActivateTurret("PlatformTurret2", ref turretTwo);

		if (platformCollider == null) { platformCollider = GetComponent<Collider2D>(); }
		platformCollider.enabled = false;

		if (platformHandler == null) {
			platformHandler = GetComponent<Damageable>();
		}
		platformHandler.Init();
		platformHandler.deathCallbacks.Add(OnPlatformDeath);
	}

	public void OnPlatformDeath(GameObject deadObject)
	{
		StartCoroutine(PlatformDeathProcess());
	}

	public IEnumerator PlatformDeathProcess()
	{
		// Disabled first so that the burn in Update stops during the 2 s shrink.
		platformCollider.enabled = false;
		const float HALT_TIME = 2f;
		float t = 0;
		float lastExpl = 0f;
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
		EffectDirector.activeDirector.camera.Shake(8f, 0.5f, true);
		IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
		foreach (GameObject go in flames)
			IxnenexPoolManager.Return(go);
		IxnenexPoolManager.Return(gameObject);
	}
}
