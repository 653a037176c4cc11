/*
 * Holds hit points for players and enemies and turns collisions and damage into knockback, a
 * material flash, health bar updates, buff handling and death callbacks. Init must be called on
 * each reuse: it clears buffs and every callback list, restores hp to maxhp and reinstalls
 * DefaultCollision, so owners add deathCallbacks after it. Trigger contacts go through
 * collisionCallbacks to DefaultCollision, which applies bullet damage and pickup rewards through
 * TakeDamage. Update plays out the knockback, the flash fade and the buff timers, while OnEnable
 * and OnDisable keep the manager's unit counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Damageable : MonoBehaviour
{
	public delegate void OnCollision(Collider2D collider);
    public delegate void OnDamage();
    public delegate void OnDeath(GameObject deadObject);

	/// <summary>
	/// Sets the length of both the flash and the player's invulnerability window after a hit.
	/// </summary>
	const float DAMAGE_WHILE_FLASH_TIME = 0.25f;
	const float ACCUMULATION_DROP_CONSTANT = 18f;
	/// <summary>
	/// A negative start means no window or flash is active; Update counts these down only while
	/// they are positive.
	/// </summary>
	private float lastDamageTime = -0.01f;
	private float lastFlashTime = -0.01f;

	private SpriteRenderer sr;

	public Material damagedMaterial;
	/// <summary>
	/// -1 disables coin drops, since Random.Range(0f,1f) never returns less than it.
	/// </summary>
	public float coinDropChance = -1f;
	public ulong coinCostMultiplier = 1;

	public bool immovable;
	public bool bigUnit;
	public bool countsAsUnit = true;

	private Material normalMaterial;

	[HideInInspector]
	public GameObject shield = null;

	private static readonly Vector3 DEFAULT_MOVEMENT_VECTOR_ON_HIT = new Vector3(6.0f, 0.0f);
	private Healthbar healthBar;

	public int playerNum = -1;
	public bool isPlayer;

	public ulong scoreValue = 5;

	public List<BuffDebuff> activeEffects = new List<BuffDebuff>();

	public OnDamage damageCallback;

	private List<OnCollision> collisionCallbacks = new List<OnCollision>();
	public List<OnDeath> deathCallbacks = new List<OnDeath>();

	public float maxhp;
	private Color flashColor;
	private static readonly Vector3 healthBarShift = new Vector3(40f, -10f, 0f);
	private float hp, accumulatedBackMovement = 0f;
	private bool tookDamage;

	public bool isDead;

	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		normalMaterial = sr.material;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
        // activeInHierarchy is rechecked on each pass, so the remaining callbacks are skipped once
        // one of them deactivates the object.
        for (int i = 0; gameObject.activeInHierarchy && i < collisionCallbacks.Count; i++)
            collisionCallbacks[i](collision);
	}

	// Update is called once per frame
	void Update()
	{
		// Each hit jumps the object 6 units right, and it then slides back at max(18, 3·remaining)
		// units per second. One hit gives 6 units at 18/s, about a third of a second.
		if (tookDamage) {
			transform.position += DEFAULT_MOVEMENT_VECTOR_ON_HIT;
			accumulatedBackMovement += DEFAULT_MOVEMENT_VECTOR_ON_HIT.x;
			tookDamage = false;
		}
		if (accumulatedBackMovement > 0f) {
			transform.position -= new Vector3(Time.deltaTime * Mathf.Max(ACCUMULATION_DROP_CONSTANT, accumulatedBackMovement * 3f), 0f);
			accumulatedBackMovement -= Time.deltaTime * Mathf.Max(ACCUMULATION_DROP_CONSTANT, accumulatedBackMovement * 3f);
		}
		if (lastDamageTime > 0f) {
			lastDamageTime -= Time.deltaTime;
		}
		if (lastFlashTime > 0f) {
			// FlashAmount eases from 1 toward 0 as the 0.25 s flash runs out, and then the normal
			// material returns.
			sr.material.SetColor("_FlashColor", flashColor);
			sr.material.SetFloat("_FlashAmount", Mathf.SmoothStep(0, 1, Mathf.Min(lastFlashTime / DAMAGE_WHILE_FLASH_TIME, 1f)));
			lastFlashTime -= Time.deltaTime;
			if (lastFlashTime <= 0f)
				sr.material = normalMaterial;
		}
		if (isPlayer && healthBar != null) {
			if (healthBar.isActiveAndEnabled)
				healthBar.transform.position = Camera.main.WorldToScreenPoint(transform.position + healthBarShift);
			else {
				// A bar that deactivated itself is handed back to the pool and recreated on the
				// next hit.
				IxnenexPoolManager.Return(healthBar.gameObject);
				healthBar = null;
			}
		}

		// Runs backwards so that RemoveAt does not skip the next effect.
		for (int i = activeEffects.Count - 1; i >= 0; i--) {
			activeEffects[i].Progress(Time.deltaTime);
			if (activeEffects[i].ended) {
				activeEffects.RemoveAt(i);
			}
		}
	}

	public float getHp()
	{
		return hp;
	}

	public float getHpPercentage()
	{
		return hp / maxhp;
	}

	public void AdjustHp(float amnt)
	{
		// Shifts maximum and current hp by the same amount, so missing health is unchanged.
		maxhp += amnt;
		hp += amnt;
	}

	private void DefaultCollision(Collider2D collider)
	{
		if (!sr.isVisible)
			return; //Only handle collisions with damageable objects on-screen!
		DamagingBullet currentBullet = collider.transform.GetComponent<DamagingBullet>();
		// An unused bullet reports the hit and deals its damage. If that killed a countable unit
		// and the bullet belongs to a player, that player's VAMPIRE pickup heals all by 0.04, and
		// ASSASSIN gives their ship a 0.20 speed buff with duration 3, replacing any earlier one.
		if (currentBullet != null && !currentBullet.used) {
			currentBullet.HitTarget(this);
			TakeDamage(currentBullet.getDamage());
			if (currentBullet.currentBullet != null && isDead && currentBullet.currentBullet.p_playerNum > -1 && countsAsUnit) {
				int sourcePlayer = currentBullet.currentBullet.p_playerNum;
				if (Session.getInstance().players[sourcePlayer].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.VAMPIRE)) {
					MasterLevelManager.activeManager.HealAll(0.04f);
				}
				if (Session.getInstance().players[sourcePlayer].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.ASSASSIN)) {
					if (MasterLevelManager.activeManager.playerShips.Length > sourcePlayer && MasterLevelManager.activeManager.playerShips[sourcePlayer] != null) {
						Damageable playerShip = MasterLevelManager.activeManager.playerShips[sourcePlayer].GetComponent<Damageable>();
						playerShip.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN, new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN, "", 3f, new Dictionary<BuffDebuff.VALUE_TYPE, object>() {
							{ BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, 0.20f }
						}));
					}
				}
			}
		}
		else {
			//Do actual collision handling ...
			Damageable damageable = collider.transform.GetComponent<Damageable>();
			// Any other Damageable touching this one takes 1 damage and gets a small explosion at
			// scale 0.2.
			if (damageable != null) {
				damageable.TakeDamage(1);
				GameObject go=IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, collider.transform.position, UIUtil.RandomAngle());
				go.transform.localScale = Vector3.one * 0.2f;
			}
		}
	}


	public void TakeDamage(float amount, bool triggerInvulnerability = true, bool move = true)
	{
		// Checks run in order. Invulnerability ignores the hit, and a shield absorbs one whole hit
		// and is removed along with its object. After that, a player inside the hit window ignores
		// the hit, and so does a dead object.
		if (hasBuff(BuffDebuff.TYPE.INVULNERABLE))
			return;

		if (hasBuff(BuffDebuff.TYPE.SHIELDED)) {
			for (int i = 0; i < activeEffects.Count; i++) {
				if (activeEffects[i].buffType == BuffDebuff.TYPE.SHIELDED) {
					if (shield != null) {
						IxnenexPoolManager.Return(shield);
						shield = null;
					}
					activeEffects.RemoveAt(i);
					return;
				}
			}
		}

		if (isPlayer && lastDamageTime > 0f && triggerInvulnerability)
			return;
		if (isDead)
			return;
		if (!immovable && move)
			tookDamage = true;
		if (damageCallback != null)
			damageCallback();


		if (damagedMaterial != null) {
			// The player's hit window opens only when a damagedMaterial is set. It restarts on
			// every hit, while the material swap and the impact sound happen only when no flash is
			// running.
			lastDamageTime = DAMAGE_WHILE_FLASH_TIME;
			if (lastFlashTime < 0f) {
				sr.material = damagedMaterial;
				lastFlashTime = DAMAGE_WHILE_FLASH_TIME;
				flashColor = Color.white;
				if (isPlayer) { 
					MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.playerImpacts, 0.8f, 1f, 1.2f);
				} else {
					MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.enemyImpacts, 1f, 1f, 0.3f);
				}
			}
			if (isPlayer && triggerInvulnerability && Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.EASY)
				lastDamageTime += 0.5f;
		}
		if (hp > 0f) {
			if (isPlayer) {
				MasterLevelManager.activeManager.ReduceComboMeter();
			}

			if (isPlayer && playerNum > -1 && playerNum < Session.getInstance().currentPlayerAmount) {
				if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.LIGHTLY_ARMORED)) {
					// Light armour subtracts before heavy armour scales: a hit of 1 becomes 0.9,
					// then 0.72. Results below zero are clamped.
					amount = amount - 0.1f;
				}
				if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED)) {
					amount = amount * 0.8f;
				}
			}
			if (amount < 0)
				amount = 0;

			hp -= amount;
			// Death triggers at 0.1 hp or less, not at zero. isDead is set before the callbacks,
			// so any TakeDamage call made from a callback returns early.
			if (hp <= 0.1f) {
				if (!isPlayer) {
					MasterLevelManager.activeManager.IncreaseScore(scoreValue);
					// Enemies with maxhp above 15 pass true to the shake. A coin worth
					// scoreValue·coinCostMultiplier drops with chance coinDropChance.
					EffectDirector.activeDirector.camera.Shake(2f, 0.2f, maxhp > 15f);

					if (UnityEngine.Random.Range(0f,1f) < coinDropChance) {
						MasterLevelManager.activeManager.SpawnCoin(transform.position, scoreValue * coinCostMultiplier);
					}
				}
                isDead = true;
                foreach (OnDeath callback in deathCallbacks)
                    callback(gameObject);
			}
			else if (isPlayer)
				ShowHealthBar();
		}
	}

	private void ShowHealthBar()
	{
		// Taken from the pool on first need and parented to the UI layer without keeping its world
		// position; Update then keeps it over the player.
		if (healthBar == null) {
			GameObject go = IxnenexPoolManager.Create(EffectDirector.activeDirector.healthbarPrefab, transform.position, Quaternion.identity);
			go.transform.SetParent(EffectDirector.activeDirector.uiEffectLayer.transform, false);
			healthBar = go.GetComponent<Healthbar>();
		}
		healthBar.Show();
		healthBar.SetValue(getHpPercentage());
	}

	public void Heal(float amount)
	{
		// Healing is ignored once dead, capped at maxhp and shown as a green flash; it does not
		// open the damage window.
		if (!isDead) {
			hp += amount;
			if (hp > maxhp) {
				hp = maxhp;
			}
			if (isPlayer) {
				ShowHealthBar();
				IxnenexPoolManager.Create(EffectDirector.activeDirector.healedEffect, transform.position, Quaternion.identity).transform.SetParent(transform);
			}
			if (damagedMaterial != null) {
				sr.material = damagedMaterial;
				lastFlashTime = DAMAGE_WHILE_FLASH_TIME;
				flashColor = Color.green;
			}
		}
	}

	public void Init()
	{
		accumulatedBackMovement = 0f;
		tookDamage = false;
        isDead = false;

		activeEffects.Clear();
		deathCallbacks.Clear();
		collisionCallbacks.Clear();
		collisionCallbacks.Add(DefaultCollision);
		hp = maxhp;
	}

	public bool hasBuff(BuffDebuff.TYPE buffType)
	{
		for (int i = 0; i < activeEffects.Count; i++) {
			if (activeEffects[i].buffType == buffType) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces the first effect of the same type in place, so reapplying a buff refreshes it
	/// rather than stacking it.
	/// </summary>
	public void AddReplaceBuff(BuffDebuff.TYPE buffType, BuffDebuff buffRecord)
	{
		for (int i = 0; i < activeEffects.Count; i++) {
			if (activeEffects[i].buffType == buffType) {
				activeEffects[i] = buffRecord;
				return;
			}
		}
		activeEffects.Add(buffRecord);
	}

	private void OnEnable()
	{
		// Uses the same test as OnDisable, so the enable and disable cycles of a pooled enemy
		// balance the big and small unit counters.
		if (!isPlayer && countsAsUnit) {
			if (bigUnit) {
				MasterLevelManager.activeManager.bigUnits++;
			} else {
				MasterLevelManager.activeManager.smallUnits++;
			}
		}
	}

	private void OnDisable()
	{
		if (!isPlayer && countsAsUnit) {
			if (bigUnit) {
				MasterLevelManager.activeManager.bigUnits--;
			} else {
				MasterLevelManager.activeManager.smallUnits--;
			}
		}
	}
}
