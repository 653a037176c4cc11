/*
 * Runs a boss built from platforms, bridges and a main tower. Init sets up health and death
 * callbacks and starts Appear, which slides the boss in; Update then moves it left, pauses, and
 * raises two turret rows on timers. Part deaths tick down a UI Damageable and hit the dependants
 * listed in dependencies. The main tower's death runs the ending with explosions and the callback,
 * then removes what remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gamelogic.Extensions;

public class WeaponPlatformBoss : MonoBehaviour
{
	public Damageable[] platforms;
	public Damageable[] bridges;
	public Damageable mainTower;
	public GameObject[] row2Turrets;
	public GameObject[] row3Turrets;
	private Damageable uiDamageable;

	private enum Stage
	{
		APPEARING,
		MOVEMENT,
		STATIC,
		TURRET_2_APPEARED,
		TURRET_3_APPEARED,
		DEAD
	}

	private Stage stage;

	[System.Serializable]
	public struct DependencyStruct
	{
		public Damageable dependant;
		public Damageable dependsOn;
	}

	public DependencyStruct[] dependencies;

	public float MOVEMENT_SPEED = 25f;

	public float stageTime = 0f;
	private float lifeTime = 0f;

	private const float TURRET_APPEAR_TIME = 1f;
	private const float APPEAR_TIME = 3f;
	// Start is called before the first frame update
	void Start()
    {

	}

    // Update is called once per frame
    void Update()
    {
		// Stage starts at APPEARING, the enum default, and Update leaves position alone until
		// Appear sets MOVEMENT.
		if (stage == Stage.MOVEMENT)
		{
			// At 25 units per second, the trip from x 220 to 0 takes about 8.8 seconds.
			transform.position -= new Vector3(Time.deltaTime * MOVEMENT_SPEED, 0f, 0f);
			if (transform.position.x <= 0f)
				stage = Stage.STATIC;

		}
		else if (stage == Stage.STATIC)
		{
			stageTime += Time.deltaTime;
			if (stageTime > 5f)
			{
				stageTime = 0;
				stage = Stage.TURRET_2_APPEARED;
				StartCoroutine(appearTurrets(row2Turrets));
			}
		}
		else if (stage == Stage.TURRET_2_APPEARED)
		{
			stageTime += Time.deltaTime;
			// stageTime was reset on entering this stage, so the third row comes about 10 seconds
			// after the second.
			if (stageTime > 10f)
			{
				stage = Stage.TURRET_3_APPEARED;
				StartCoroutine(appearTurrets(row3Turrets));
			}
			
		}

		lifeTime += Time.deltaTime;
		// Because of the enum order, every stage after MOVEMENT shakes, DEAD included.
		if (stage > Stage.MOVEMENT)
		{
			// Adding 5·sin(20t)·dt each frame moves the boss along a diagonal with an amplitude of
			// about 0.25 units.
			float shaking = 5f * Time.deltaTime * Mathf.Sin(20f * lifeTime);
			transform.position += new Vector3(shaking, shaking, 0f);
		}
	}

	public delegate void BossDeathCallback();

	private BossDeathCallback bossDeathCallback = null;
	private LevelEvents lEvents;

	private IEnumerator appearTurrets(GameObject[] turretList)
	{
		float t = 0f;
		for (int i = 0; i < turretList.Length; i++)
		{
			turretList[i].gameObject.SetActive(true);
			// Each turret starts at zero scale and grows to one over TURRET_APPEAR_TIME, eased by
			// SmoothStep.
			turretList[i].transform.localScale = Vector3.zero;
		}

		while(t < TURRET_APPEAR_TIME)
		{
			t += Time.deltaTime;

			for (int i = 0; i < turretList.Length; i++)
			{
				turretList[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0f, 1f, t / TURRET_APPEAR_TIME));
			}
			yield return null;
		}
	}

	public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
	{
		// uiDamageable is adjusted by 1 here and by 1 per platform and bridge, matching the 1
		// damage each part death deals to it.
		uiDamageable = GetComponent<Damageable>();
		uiDamageable.AdjustHp(1f);
		lEvents = _lEvents;

		StartCoroutine(Appear());
		mainTower.Init();
		for (int i = 0; i < platforms.Length; i++)
		{
			platforms[i].Init();
			platforms[i].deathCallbacks.Add(HandleObjectDeath);
			uiDamageable.AdjustHp(1f);
			// Insane mode adjusts platforms by 20, bridges by 15 and the tower by 100; with more
			// than one player, each is further adjusted by half its current hp.
			if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
				platforms[i].AdjustHp(20f);
			
			if (Session.getInstance().currentPlayerAmount > 1)
				platforms[i].AdjustHp(platforms[i].getHp() / 2f);
		}

		for (int i = 0; i < bridges.Length; i++)
		{
			bridges[i].Init();
			bridges[i].deathCallbacks.Add(HandleObjectDeath);
			uiDamageable.AdjustHp(1f);
			if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
				bridges[i].AdjustHp(15f);

			if (Session.getInstance().currentPlayerAmount > 1)
				bridges[i].AdjustHp(bridges[i].getHp() / 2f);
		}

		if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
			mainTower.AdjustHp(100f);

		if (Session.getInstance().currentPlayerAmount > 1)
			mainTower.AdjustHp(mainTower.getHp() / 2f);

		for (int i = 0; i < row2Turrets.Length; i++)
		{
			row2Turrets[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < row3Turrets.Length; i++)
		{
			row3Turrets[i].gameObject.SetActive(false);
		}


		bossDeathCallback = _bossDeathCallback;
		// Only the tower's death triggers BossDeath; platforms and bridges only feed
		// HandleObjectDeath.
		mainTower.deathCallbacks.Add(BossDeath);
	}

	public void BossDeath(GameObject deadObject)
	{

		AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_3_DEAD);

		lEvents.StartConversation(new ConversationManager.Converastion(
			contents: new ConversationManager.ConversationLine[] {
				new ConversationManager.ConversationLine(
					_portrait_name: "boss3",
					_header: "oxelg_captain",
					_key: "sky_level_1_boss_defeated",
					dType: DialogBox.ActiveBgType.Dying
				),
				lEvents.GetRandomBossDefeatedLine()
			},
			_slowDown: false,
			_postcallback: null,
			_semiTransparent: true
			), false);
		StartCoroutine(BossDeathProcess());
	}

	public IEnumerator BossDeathProcess()
	{
		// DEAD ends the stage timers but keeps the shake running.
		stage = Stage.DEAD;
		float t = 0f;
		float lastExpl = 0f;
		while(t < 2f)
		{
			t += Time.deltaTime;
			lastExpl -= Time.deltaTime;
			// Over the 2 seconds the boss shrinks from scale 1 to 0.7.
			float scale = 1 - (t / 2f) * 0.3f;
			transform.localScale = new Vector3(scale, scale);
			// lastExpl starts at 0, so the first blast comes at once and then one every 0.25
			// seconds, at an integer offset of -12 to 11, shrinking from 0.4 to 0.2 scale.
			if (lastExpl < 0.01f)
			{
				lastExpl = 0.25f;
				GameObject eff = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                scale = t / 2f;
                eff.transform.localScale = new Vector3(0.4f - 0.2f * scale, 0.4f - 0.2f * scale);
			}
			yield return null;
		}
		IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
		EffectDirector.activeDirector.camera.Shake(8, 1, true);
		if (bossDeathCallback != null)
			bossDeathCallback();

		// Leftover active parts are hit for twice their current hp as the boss goes down.
		for (int i = 0; i < platforms.Length; i++)
		{
			if (platforms[i].isActiveAndEnabled && !platforms[i].isDead)
			{
				platforms[i].TakeDamage(platforms[i].getHp() * 2f, true, true);
			}
		}
		for (int i = 0; i < bridges.Length; i++)
		{
			if (bridges[i].isActiveAndEnabled && !bridges[i].isDead)
			{
				bridges[i].TakeDamage(bridges[i].getHp() * 2f, true, true);
			}
		}

		Destroy(mainTower.gameObject);
	}


	private Vector3 targetPosition;
	public IEnumerator Appear()
	{
		targetPosition = new Vector3(220f, 0f, 0f);
		Vector3 basePosition = new Vector3(-600f, 0f, 0f);

		float t = 0f;
		while (t < APPEAR_TIME)
		{
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(basePosition, targetPosition, Mathf.SmoothStep(0f, 1f, t / APPEAR_TIME));
			yield return null;
		}
		lEvents.db.Show("boss3", "oxelg_captain", "sky_level_1_weapon_platform_appeared", null, false, 1f, DialogBox.ActiveBgType.None, true);
		transform.position = targetPosition;

		stage = Stage.MOVEMENT;
	}

	public void HandleObjectDeath(GameObject deadObject)
	{
		EffectDirector.activeDirector.CreateExplosion(deadObject.transform.position, UIUtil.RandomAngle());
		uiDamageable.TakeDamage(1f, true, true);

		for (int i = 0; i < dependencies.Length; i++)
		{
			// When a part dies, each dependant listed against it is hit for twice its current hp.
			if (dependencies[i].dependsOn.gameObject == deadObject)
				dependencies[i].dependant.TakeDamage(dependencies[i].dependant.getHp() * 2f, true, true);
		}

		// The dead part is deactivated only after its dependants are handled.
		deadObject.SetActive(false);
	}
}
