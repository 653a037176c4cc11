/*
 * Registers GunFire with the owning ship's controls while enabled and removes it on disable. Each
 * allowed shot sets a cooldown, starts the shot routine, may shake the camera and gives the owner
 * a move speed buff. FixedUpdate counts the cooldown down and calls OnReload once when it reaches
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BurstGun : WeaponRegistrator
{
	public float RELOAD_TIME = 0.25f;
	public float modifierDuration = 0.25f;
	public bool canShoot = true;
	public float moveSpeedPercentageChange;
	public float screenShake;
	private float lastShot;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	void FixedUpdate()
	{
		if(lastShot > 0)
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
			// The cooldown scales with the reload modifier: 0.25 with a modifier of 0.8 gives 0.2
			// seconds.
			lastShot = RELOAD_TIME * GetReloadModifier();
			shotControl.StartShotRoutine();
			OnShot();

			// Shake values of 0.5 or less produce no shake.
			if (screenShake > 0.5f)
				EffectDirector.activeDirector.camera.Shake(screenShake, 0.2f, false);

			ownerDamageable.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, "", modifierDuration, new Dictionary<BuffDebuff.VALUE_TYPE, object> { { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, moveSpeedPercentageChange } }));
		}
	}

}
