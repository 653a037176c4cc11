/*
 * Schedules one level's enemies from Update, which pauses during dialogs or a pending
 * conversation. A major-wave timer counts wavesLeft down, placing ally transports at set counts,
 * random strong groups in between, and the boss coroutine at zero. A minor-wave timer sends
 * formations through TriggerMinorSpawn into row helpers, some of which place pooled boxes via
 * SpawnBox. A 16-second countdown fires missile volleys. Setting bossSpawned ends minor waves and
 * volleys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundLevel2Manager : GenericLevelManager
{
	/// <summary>
	/// Instantiated through IxnenexPoolManager by SpawnBox at x 390.
	/// </summary>
	public GameObject boxPrefab;
	public AudioClip rocketsInbound;

	private const float MISSILE_TIME = 16;
	/// <summary>
	/// The zero start makes the first volley fire on the first unpaused frame before the boss.
	/// Later volleys wait MISSILE_TIME.
	/// </summary>
	private float lastMissileSpawn = 0;

	public LargeLevelParallaxHolder parallaxHolder;

	private void Start()
	{
		base.Start();
		eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "ground_level_2_objective"),
			new ConversationManager.ConversationLine("oxelg_captain", "boss6", "ground_level_2_xelg_start")
		}));

		MusicHolder.instance.PlayRandomSoundtrack();
	}

	private void Awake()
	{
		Init();
		// Init runs in Awake, ahead of any Start. The minor timer is then preloaded with
		// minorSpawnDelay instead of zero.
		lastMinorSpawn = minorSpawnDelay;

		GameObject cloud = parallaxHolder.SpawnCloud(true);
		cloud.transform.position = Vector3.zero;
	}

	public void Update()
	{
		// Nothing advances while a dialog shows or a conversation waits, including the rescue
		// dialogue a pickup schedules.
		if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
			return;

		// Major waves need no live big unit. Once wavesLeft is below zero, this block is skipped.
		if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0) // spawn first part
		{
			lastMajorSpawn += Time.deltaTime;

			if (lastMajorSpawn > majorSpawnDelay)
			{
				lastMajorSpawn = 0;
				// Each major wave takes one second off the minor timer.
				lastMinorSpawn--;

				wavesLeft--;
				// On the second wave, a transport appears if OWL_BRUTE is unlocked and in the
				// team.
				if (wavesLeft == levelWaveAmount - 2 && (short) session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE]
				         >= (short) AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
				{
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
				}
				else if (wavesLeft == levelWaveAmount / 2)
				{
					// Example: levelWaveAmount = 10 reaches this check at wavesLeft 5. Without
					// UNKILLABLE_GIRL unlocked, the transport's callback drops ally pickup 5 at
					// its position. Otherwise a plain transport spawns and the plot conversation
					// is scheduled.
					if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.UNKILLABLE_GIRL))
					{
						masterLevelManager.SpawnTransport(delegate(GameObject transport)
						{
							GameObject[] objects = { masterLevelManager.bonusHandler.CreateAllyPickup(5,
								transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) => {
									// Pickup index 5 unlocks UNKILLABLE_GIRL; the true
									// return value is passed back to CreateAllyPickup.
									Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;

									eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
										new ConversationManager.ConversationLine("girl_name", "girl_joy", "girl_rescued_1"),
										new ConversationManager.ConversationLine("girl_name", "girl_normal", "girl_rescued_2")
									}, true));

									return true;
								})
							};
							// The pickup is moved by a coroutine owned by this manager.
							StartCoroutine(masterLevelManager.MoveBonuses(objects));
						});
					}
					else
					{
						masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
						eventManager.SchedulePlotConversation(masterLevelManager);
					}
				}
				else if (canSpawnStrongEnemies())
				{

					// 0, 1 and 2 each choose one group with equal chance.
					switch (UnityEngine.Random.Range(0, 3))
					{
						case 0:
							masterLevelManager.SpawnRotatingTurrets();
							break;

						case 1:
							masterLevelManager.SpawnTortoises(3);
							break;

						default:
							masterLevelManager.SpawnHunters();
							break;
					}

				}
				else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
				{
					// bossSpawned keeps this branch and the minor block from running again.
					bossSpawned = true;
					masterLevelManager.bigUnits += 1; // blocks minor spawn routine
					// The extra big unit also closes the major-wave block above, which needs
					// bigUnits == 0.
					StartCoroutine(InitBossSpawn());
				}
			}
		}
		if (!bossSpawned) // regular minor spawns
		{
			lastMissileSpawn -= Time.deltaTime;
			if (lastMissileSpawn <= 0)
			{
				// One six-missile volley every 16 seconds of unpaused play.
				lastMissileSpawn = MISSILE_TIME;
				SpawnMissiles(6);
			}
			if (masterLevelManager.bigUnits > 0)
			{
				// With a big unit alive the minor timer runs at 75% speed.
				lastMinorSpawn += Time.deltaTime * 0.75f;
			}
			else
			{
				lastMinorSpawn += Time.deltaTime;
			}

			// Fires on the timer, or at once when the small-unit count falls to the limit.
			if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
			{
				TriggerMinorSpawn();
				lastMinorSpawn = 0;
			}
		}
	}

	/// <summary>
	/// Prepares the boss spawn. A warning is shown, and after some delay the boss is spawned, reporting to the level manager when it is slain.
	/// </summary>
	/// <returns>The boss spawn.</returns>
	public IEnumerator InitBossSpawn()
	{
		// The warning comes first, then a 5-second wait in unscaled time.
		eventManager.WarnAboutBoss("ground_level_2_boss_approaching");

		yield return new WaitForSecondsRealtime(5);

		spawnedBossReference = Instantiate(bossPrefab, new Vector3(-600f, 0), Quaternion.identity);
		// ShieldedBoss is looked up among children, so it may sit below the prefab root. It
		// receives BossDied as its death callback.
		spawnedBossReference.GetComponentInChildren<ShieldedBoss>().Init(eventManager, masterLevelManager.BossDied);
	}

	private void SpawnAds()
	{
		// y is 0, 1 or 2, giving fighter lines at 30/45/60 and 210/225/240.
		int y = UnityEngine.Random.Range(0, 3);
		masterLevelManager.SpawnFigherLine(30 + y * 15, 150, 4);
		masterLevelManager.SpawnFigherLine(210 + y * 15, 150, 4);
	}

	private void TriggerMinorSpawn()
	{
		// Only escort groups spawn while a big unit is alive. Otherwise there is a 2-in-3 roll for
		// three rows.
		if (masterLevelManager.bigUnits > 0)
		{
			SpawnMinibossAds();
		}
		else if (UnityEngine.Random.Range(0, 3) > 0) // 66% chance
		{
			SpawnThreeRows();
		}
		else
		{
			SpawnTwoRows();
			if (UnityEngine.Random.Range(0, 3) > 0) // 66% chance
				SpawnAds();
		}
	}

	public void SpawnMinibossAds()
	{
		switch (UnityEngine.Random.Range(0, 3))
		{
			case 0:
				// Spawns 1 to 3 non-shooting followers, or 5 to 7 on INSANE.
				masterLevelManager.SpawnRandomPathFollower(new[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab }, 
				    UnityEngine.Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 3, 0);

				break;

			case 1:
				masterLevelManager.SpawnTargetingEnemy(4, 60, false);
				break;

			case 2:
				masterLevelManager.SpawnTurningFighters(false);
				break;
		}
	}

	private void SpawnGreaterRow(bool upper)
	{
		int spawnType = UnityEngine.Random.Range(0, 2);
		switch (spawnType)
		{
			case 0: // targeting fighters
                int amount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
				// Lower-row offset: amount 4 gives -(110 - 120) = 10, and amount 8 on INSANE gives
				// 130.
				masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -(110 - (amount * 30)));
				break;

			case 1: // spawns a line of double gun platforms
				// The upper row passes 2, 2 and the lower row 3, 3.
				masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
				break;
		}
	}

	private void SpawnMinorRowSides(bool upper)
	{
		// Half the time a box row spawns. Otherwise seven stopping fighters spawn in two
		// interleaved columns.
		int spawnType = UnityEngine.Random.Range(0, 2);

		if (spawnType == 0)
		{
			SpawnBox(upper);
		}
		else
		{
			for (int i = 0; i < 4; i++)
			{
				// Four fighters at x 400 and y 113.33 down to 53.33 in steps of 20, then three at
				// x 430 offset by 10. The lower row mirrors the signs.
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400, upper ? 113.33333333f - i * 20 : -113.33333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));
			}
			for (int i = 0; i < 3; i++)
			{
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430, upper ? 103.33333333f - i * 20 : -103.33333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));
			}
		}

	}

	private void SpawnMinorRowCenter()
	{
		switch (UnityEngine.Random.Range(0, 2))
		{
			case 0: // single line sin fighters
				// 3 or 4 sin fighters, or 8 or 9 on INSANE.
				masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), UnityEngine.Random.Range(100, 175), 0); 
				break;

			case 1:
				masterLevelManager.SpawnTurningFighters(true);
				break;
		}
	}

	private void SpawnThreeRows()
	{
		// Each side and the centre roll their formations independently.
		SpawnMinorRowSides(true);
		SpawnMinorRowCenter();
		SpawnMinorRowSides(false);
	}

	private void SpawnTwoRows()
	{
		if (UnityEngine.Random.Range(0, 3) == 0) // 33% to spawn two large mixed packs
		{
			// Each mixed pack has 6 or 7 followers, or 10 or 11 on INSANE.
			masterLevelManager.SpawnRandomPathFollower(new[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
				UnityEngine.Random.Range(120, 150), 4, 4);
			masterLevelManager.SpawnRandomPathFollower(new[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
				UnityEngine.Random.Range(120, 150), 5, 5);
		}
		else
		{

			SpawnGreaterRow(true);
			SpawnGreaterRow(false);
		}
	}

	public void SpawnBox(bool upper)
	{
		// The box comes from the pool at (390, ±85). Range(0, 4) < 2 matches 0 or 1, a 50% chance
		// of a basic fighter at x -390 on the same row, rotated -90 degrees.
		IxnenexPoolManager.Create(boxPrefab, upper ? new Vector3(390, 85) : new Vector3(390,-85), Quaternion.identity);
		if (UnityEngine.Random.Range(0, 4) < 2)
		{
			masterLevelManager.SpawnStraightMovingShip(masterLevelManager.basicFighterPrefab, -390, upper ? 85 : -85, 120, Quaternion.Euler(0, 0, -90));
		}
	}

	public void SpawnMissiles(int amount)
	{
		MusicHandler.currentHandler.PlayAudio(rocketsInbound, 1, 1, 1, true, false);
		// 700 / (amount + 2) spaces the missiles off both ends of the -350..350 span.
		float interval = (Mathf.Abs(-350) + 350) / (amount + 2);
		// One side is chosen for the whole volley.
		int side = UnityEngine.Random.Range(0, 2);
		for (int i = 0; i < amount; i++)
		{
			// With amount 6 the integer interval is 700 / 8 = 87, so x runs from -263 to 172. Side
			// 0 starts at y -470 unrotated, side 1 at y 470 turned 180 degrees.
			masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab, -350 + interval * (i + 1),
				side == 0 ? -470 : 470, 150, side == 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180));
		}
	}
}
