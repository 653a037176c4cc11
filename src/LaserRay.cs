/*
 * Draws a beam from three sprites that grows outward while on and stops at the first collider in
 * targetableLayers, damaging it every frame. TurnOn and TurnOff animate the y scale open and shut
 * over EXPAND_TIME through coroutines, and turning on stops any running hide; an instant TurnOff
 * collapses and deactivates at once. The white sprites flicker in alpha and thickness, driven by
 * lifeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserRay : MonoBehaviour
{
	public AudioClip turnonSound;
	public float EXPANSION_SPEED_PER_SECOND = 2000f;
	private const float MAX_DISTANCE = 1020f;
	public float EXPAND_TIME = 0.25f;

	public GameObject laserStart;
	public GameObject laserMiddle;
	public SpriteRenderer[] laserWhite;
	public GameObject laserEnd;

	public float laserDamage = 1f;

	public string[] targetableLayers;
	public bool nonColliding;

	[HideInInspector]
	public bool turnedOn = false;
	private int layerMask;

	private float activeDistance;

	private GameObject lastObjectHit;
	private Damageable lastDamageable;

	private Vector3 laserEndPos;
	private float lifeTime;

	private bool initialScaleSet = false;
	private Vector3 initialScale;

	// Start is called before the first frame update
	void Start()
	{
		laserEndPos = laserEnd.transform.localPosition;
		gameObject.SetActive(false);
		// A random starting lifeTime puts separate beams out of phase in their flicker.
		lifeTime = Random.Range(0f, 2.25f);
	}

	// Update is called once per frame
	void Update()
	{
		if (turnedOn)
		{
			lifeTime += Time.deltaTime;
			RaycastHit2D hit = new RaycastHit2D();
			if (nonColliding == false)
				hit = Physics2D.Raycast(transform.position, transform.right, 1050f, layerMask);

			// Growth is capped at 1020: at 2000 per second the beam reaches the cap in about 0.51
			// seconds.
			activeDistance += EXPANSION_SPEED_PER_SECOND * Time.deltaTime;
			activeDistance = Mathf.Min(activeDistance, MAX_DISTANCE);

			if (hit.collider != null)
			{
				// The beam stops at the distance to the hit collider's transform position, not at
				// hit.point.
				float hDistance = Vector2.Distance(hit.collider.transform.position, transform.position);
				activeDistance = Mathf.Min(hDistance, activeDistance);

				// The Damageable is looked up only when the hit object changes; TurnOn clears
				// lastObjectHit to force a fresh lookup.
				if(lastObjectHit != hit.collider.gameObject)
				{
					lastObjectHit = hit.collider.gameObject;
					lastDamageable = hit.collider.gameObject.GetComponent<Damageable>();
				}

				if (lastDamageable != null && laserDamage > 0f)
				{
					// laserDamage is a per-second rate, scaled here by frame time.
					lastDamageable.TakeDamage(laserDamage * Time.deltaTime, false, false);
				}

				// The middle sprite stretches to the length in x, and the end cap sits at that
				// distance along local x.
				laserMiddle.transform.localScale = new Vector3(activeDistance, 1f);
				laserEnd.transform.localPosition = new Vector2(activeDistance, 0f);
			}
			else
			{
				laserMiddle.transform.localScale = new Vector3(activeDistance, 1f);
				laserEnd.transform.localPosition = new Vector2(activeDistance, 0f);
			}

			if(laserWhite != null && laserWhite.Length > 0)
			{
				// Alpha swings between 0.8 and 1.0 and y scale between 0.8 and 1.0, at different
				// rates so the two do not line up.
				float alpha = 0.9f + 0.1f * Mathf.Sin(lifeTime * 10f);
				Vector3 scaleChanger = new Vector3(1f, 0.9f + 0.1f * Mathf.Sin(lifeTime * 16f));
				for (int i = 0; i < laserWhite.Length; i++)
				{
					laserWhite[i].transform.localScale = scaleChanger;
					laserWhite[i].color = new Color(laserWhite[i].color.r, laserWhite[i].color.g, laserWhite[i].color.b, alpha);
				}
			}

		}
	}
	
	public void OnEnable()
	{
		// The mask is rebuilt from targetableLayers on every enable.
		layerMask = LayerMask.GetMask(
			targetableLayers
		);
	}

	public void TurnOff(bool instantly = false)
	{
		if (initialScaleSet == false)
		{
			// A turn-off before the first turn-on records the full scale first.
			initialScale = new Vector3(transform.localScale.x, transform.localScale.y);
			initialScaleSet = true;
		}
		turnedOn = false;
		activeDistance = 0f;

		if (instantly == false)
		{
			// A hide coroutine can only start on an active object, so an inactive beam is left as
			// it is.
			if (gameObject.activeInHierarchy)
				StartCoroutine(HideLaser());
		} else
		{
			StopAllCoroutines();
			transform.localScale = new Vector3(initialScale.x, 0f);
			gameObject.SetActive(false);
		}
	}

	public void TurnOnIfDisabled()
	{
		if(turnedOn == false)
			TurnOn();
	}

	public void TurnOn()
	{
		gameObject.SetActive(true);

		if(turnonSound != null)
			MusicHandler.currentHandler.PlayAudio(turnonSound, 1f, 1f, 1f, true, false);

		if (initialScaleSet == false)
		{
			// Records the full scale once, here or at an earlier turn-off, because turn-offs leave
			// the y scale at zero.
			initialScale = new Vector3(transform.localScale.x, transform.localScale.y);
			initialScaleSet = true;
		}

		lastObjectHit = null;

		turnedOn = true;
		// A hide still running from a turn-off would collapse and deactivate the beam.
		StopAllCoroutines();
		StartCoroutine(ExpandLaser());
	}


	private IEnumerator ExpandLaser()
	{
		Vector3 startingScale = new Vector3(initialScale.x, 0f);
		float t = 0f;
		while (t < EXPAND_TIME)
		{
			t += Time.deltaTime;
			transform.localScale = Vector3.Lerp(startingScale, initialScale, Mathf.SmoothStep(0f, 1f, t / EXPAND_TIME));
			yield return null;
		}
		transform.localScale = initialScale;
	}


	private IEnumerator HideLaser()
	{
		Vector3 finalScale = new Vector3(initialScale.x, 0f);
		float t = 0f;
		while (t < EXPAND_TIME)
		{
			t += Time.deltaTime;
			transform.localScale = Vector3.Lerp(initialScale, finalScale, Mathf.SmoothStep(0f, 1f, t / EXPAND_TIME));
			yield return null;
		}
		transform.localScale = finalScale;
		gameObject.SetActive(false);
	}

}
