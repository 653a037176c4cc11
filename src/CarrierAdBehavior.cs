/*
 * Spins a pooled enemy at 180° per second and circles it with radius 4 around where it stood at
 * 0.5 s. On death it explodes and returns to the pool.
 */
using UnityEngine;

public class CarrierAdBehavior : MonoBehaviour
{
	private Damageable damageable;

	private float lifeTime;
	private Vector3 originalpos;

	private void OnEnable()
	{
		if (damageable == null)
			damageable = GetComponent<Damageable>();
		damageable.Init();
		damageable.deathCallbacks.Add(HandleDeath);
		lifeTime = 0;
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		lifeTime += Time.deltaTime;
		// Until 0.5 s the current position is sampled each frame as the circle's centre. At the
		// switch the object jumps to offset (4·sin 1, 4·cos 1).
		if (lifeTime > 0.5f) {
			transform.Rotate(0, 0, 180f * Time.deltaTime);
			transform.position = originalpos + new Vector3(4f * Mathf.Sin(lifeTime * 2f), 4f * Mathf.Cos(lifeTime * 2f));
		}
		else {
			originalpos = transform.position;
		}
	}

	public void HandleDeath(GameObject deadObject)
	{
		EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
		IxnenexPoolManager.Return(this.gameObject);
	}
}
