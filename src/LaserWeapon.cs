/*
 * Holds its LaserRay on only in frames where GunFire ran since the previous Update: Update
 * switches the ray on, or instantly off, from the firing flag and then clears the flag. Each
 * accepted GunFire also reports the shot and passes the owner a fresh speed buff lasting
 * modifierDuration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LaserWeapon : WeaponRegistrator
{
	public float RELOAD_TIME = 0.25f;
	public float modifierDuration = 0.5f;
	public bool canShoot = true;
	public float moveSpeedPercentageChange;
	private float lastShot;
	public LaserRay laserRay;
	private bool firing;

	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		if(firing)
		{
			if (laserRay.turnedOn == false)
				laserRay.TurnOn();
		}
		else
		{
			if (laserRay.turnedOn == true)
				laserRay.TurnOff(true);
		}
		// Clearing the flag here means a single missed GunFire call turns the beam off on the next
		// Update.
		firing = false;
	}

	void FixedUpdate()
	{
		if (lastShot > 0)
		{
			lastShot -= Time.deltaTime;
			if (lastShot <= 0)
			{
				OnReload();
			}
		}
	}

	public void OnEnable()
	{
		base.OnEnable();
		OnShipControlsSet();
	}

	public void OnDisable()
	{
		if (activeShipControls != null)
		{
			activeShipControls.RemoveFiringWeapon(GunFire);
		}
	}

	public override void OnShipControlsSet()
	{
		if (activeShipControls != null)
		{
			activeShipControls.AddFiringWeapon(GunFire);
		}
	}

	public void GunFire()
	{
		if (canShoot && lastShot <= 0)
		{
			OnShot();
			firing = true;
			ownerDamageable.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, "", modifierDuration, new Dictionary<BuffDebuff.VALUE_TYPE, object> { { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, moveSpeedPercentageChange } }));

		}
	}

}
