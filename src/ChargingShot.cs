/*
 * Drives an enemy's charged shot as a small state machine. On enable it hides the charge at zero
 * scale, rolls activationChance and picks a random delay; the delay only counts while the object
 * is inside the ±350 by ±170 area. Then movement stops while the charge grows back to its stored
 * scale and fires through shotControls. Non-looping shots stop for good; looping ones wait
 * reloadTime with movement on and recharge only if still inside the area.
 */
using UnityEngine;

public class ChargingShot : MonoBehaviour
{
	public ParticleSystem ps;
	public UbhShotCtrl shotControls;

	private float lifeTime;
	public float startShootingMin;
	public float startShootingMax;

	public float activationChance = 1f;

	public StraightEnemyMovement movement;

	private Vector3 initialScale;
	public float shotChargeTime;
	public bool looping;
	public float reloadTime;
	private float determinedShotTime;

	private enum ShotState
	{
		ENABLED,
		DISABLED,
		SHOT_ONCE,
		CHARGING
	}

	private ShotState currentShotState;

    void Awake()
    {
		if (transform.localScale.x > 0.1)
		{
			initialScale = transform.localScale;
			if (movement != null)
				movement.enabled = true;
		}
    }

	private void OnEnable()
	{
		// Scale is stored only when x exceeds 0.1, so a re-enable after the charge was zeroed
		// keeps the earlier full scale.
		if (transform.localScale.x > 0.1)
		{
			initialScale = transform.localScale;
		}

		transform.localScale = Vector3.zero;
		ps.gameObject.SetActive(false);

		if(movement != null)
			movement.enabled = true;

		// Random.value lies in 0 to 1 inclusive, so a chance of 1 always enables, and 0.3 enables
		// about three times in ten.
		if (activationChance >= Random.value)
			currentShotState = ShotState.ENABLED;
		else
			currentShotState = ShotState.DISABLED;

		lifeTime = 0f;
		determinedShotTime = Random.Range(startShootingMin, startShootingMax);
	}

	// Update is called once per frame
	void Update()
    {
		if (currentShotState == ShotState.DISABLED)
			return;

		switch(currentShotState)
		{
			case ShotState.ENABLED:
				if (transform.position.x > -350f && transform.position.x < 350f && transform.position.y > -170f && transform.position.y < 170f)
				{
					lifeTime += Time.deltaTime;
					if (lifeTime > determinedShotTime)
					{
						if (movement != null)
							movement.enabled = false;

						ps.gameObject.SetActive(true);
						currentShotState = ShotState.CHARGING;
						lifeTime = 0f;
					}

				}
				break;
			case ShotState.CHARGING:
				lifeTime += Time.deltaTime;
				// SmoothStep eases the growth: halfway through shotChargeTime the scale is half
				// the stored scale.
				transform.localScale = Vector3.Lerp(Vector3.zero, initialScale, Mathf.SmoothStep(0f, 1f, lifeTime / shotChargeTime));
				if (lifeTime > shotChargeTime)
				{
					shotControls.StartShotRoutine();

					if(looping == false)
						currentShotState = ShotState.DISABLED;
					else
						currentShotState = ShotState.SHOT_ONCE;

					lifeTime = 0f;
					transform.localScale = Vector3.zero;
					ps.gameObject.SetActive(false);
				}
				break;
			case ShotState.SHOT_ONCE:
				lifeTime += Time.deltaTime;

				if (movement != null)
					movement.enabled = true;

				if (lifeTime > reloadTime)
				{
					if (transform.position.x > -350f && transform.position.x < 350f && transform.position.y > -170f && transform.position.y < 170f)
					{

						if (movement != null)
							movement.enabled = false;

						lifeTime = 0f;
						ps.gameObject.SetActive(true);
						currentShotState = ShotState.CHARGING;
					}
					else
						currentShotState = ShotState.DISABLED;
				}
				break;
		}
	}
}
