/*
 * Instant-hit weapon that registers GunFire with the ship controls in the same way as the other
 * guns. Each shot casts a ray 500 units along the gun's up axis against enemy, obstacle and
 * destructible bullet layers. A Damageable hit spawns a damaging explosion plus a visual one, and
 * the weapon effect is drawn either to the hit point or without an end point.
 */
using UnityEngine;

public class HitscanGun : WeaponRegistrator
{
	public int BULLETS_PER_SHOT = 1;
	public float reloadTime = 0.25f;
	public float damage;
	public WeaponEffect2DBase weaponEffect;
	public GameObject damagingExplosionPrefab;
	public MuzzleFlash muzzleFlash;

	private float lastShot;
	private int layerMask;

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

		layerMask = LayerMask.GetMask(
			"ShipsEnemy",
			"GroundEnemy",
			"NeutralObstacles",
			"DestructibleEnemyBullets"
		);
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
		if (lastShot <= 0 && transform != null)
		{
			lastShot = reloadTime * GetReloadModifier();

			RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, 500f, layerMask);
			if (hit.collider != null)
			{
				if(hit.collider.gameObject.GetComponent<Damageable>() != null)
				{
					// The explosion spawns at the collider's transform position, not at hit.point,
					// and its damage is scaled by the session's modifier for this player and
					// owner: damage 10 with a modifier of 1.5 gives 15.
					DamagingBullet dBull = IxnenexPoolManager.Create(damagingExplosionPrefab, hit.collider.transform.position, UIUtil.RandomAngle()).GetComponent<DamagingBullet>();
					dBull.damage = damage * (Session.getInstance().getDamageModifiers(playerNum, ownerType));
					IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, hit.collider.transform.position, UIUtil.RandomAngle());
				}
				weaponEffect.PlayEffect(gameObject.transform.position, hit.point);
			} else
            {
				weaponEffect.PlayEffect(gameObject.transform.position);
			}

			OnShot();
			if (muzzleFlash != null)
				muzzleFlash.OnShot();
		}
	}

}
