/*
 * Runs one level's spawn schedule from Update, which waits out dialogs and pending conversations.
 * A major-wave timer counts wavesLeft down, bringing ally transports at set counts, random strong
 * groups otherwise, and the boss coroutine at zero. A minor-wave timer goes through
 * TriggerMinorSpawn to side and centre row helpers, sometimes adding an extra group from SpawnAds.
 * Unlike the ground levels there is no missile volley, and a live big unit slows minor waves to a
 * third of their pace. bossSpawned ends minor spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkyLevel1Manager : GenericLevelManager
{

	private void Start()
	{
		base.Start();
		eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "sky_level_objective"),
			new ConversationManager.ConversationLine("oxelg_captain", "boss3", "sky_level_xelg_start")
		}));

		MusicHolder.instance.PlayRandomSoundtrack();
	}

	private void Awake()
	{
		Init();
		// Init runs in Awake, ahead of any Start. The minor timer is then preloaded with
		// minorSpawnDelay instead of zero.
		lastMinorSpawn = minorSpawnDelay;
	}
	
	public void Update()
	{
		// Both timers freeze while a dialog shows or a conversation is scheduled.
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
					// HUMAN_VETERAN unlocked, the transport's callback drops ally pickup 2 at its
					// position. Otherwise a plain transport spawns and the plot conversation is
					// scheduled.
					if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.HUMAN_VETERAN))
					{
						masterLevelManager.SpawnTransport(delegate(GameObject transport)
						{
							GameObject[] objects = { masterLevelManager.bonusHandler.CreateAllyPickup(2,
								transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) => {
									// Pickup index 2 unlocks HUMAN_VETERAN; the true
									// return value is passed back to CreateAllyPickup.
									Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;

									eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
										new ConversationManager.ConversationLine("veteran_name", "veteran_normal", "veteran_rescued_1"),
										new ConversationManager.ConversationLine("veteran_name", "veteran_normal", "veteran_rescued_2")
									}, true));

									return true;
								}) };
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
							masterLevelManager.SpawnGuardShips();
							break;
						
						case 1:
							masterLevelManager.SpawnTortoises(3);
							break;
						
						default:
						masterLevelManager.SpawnGunPlatforms();
							break;
					}
				}
				else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
				{
					// bossSpawned keeps a second boss from starting.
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
			if (masterLevelManager.bigUnits > 0)
			{
				// At 0.33, one second of play adds only 0.33, so minor waves come about three
				// times slower while a big unit lives.
				lastMinorSpawn += Time.deltaTime * 0.33f;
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
		eventManager.WarnAboutBoss("sky_level_1_boss_approaching");

		yield return new WaitForSecondsRealtime(5);
		
		spawnedBossReference = Instantiate(bossPrefab, new Vector3(-600f, 0), Quaternion.identity);
		// WeaponPlatformBoss is taken from the prefab root and receives BossDied as its death
		// callback.
		spawnedBossReference.GetComponent<WeaponPlatformBoss>().Init(eventManager, masterLevelManager.BossDied);
	}
	
	private void SpawnAds()
	{
		// Two equal cases: eight mines, or a pair of fighter lines.
		int spawnType = UnityEngine.Random.Range(0, 2);
		switch (spawnType)
		{
			case 0:
				masterLevelManager.SpawnMines(8);
				break;
				
			case 1:
				// On INSANE, 1 or 2 razor ships replace the fighter lines. The break inside the if
				// skips those lines.
				if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
				{
					masterLevelManager.SpawnRazorShips(UnityEngine.Random.Range(1, 3));
					break;
				}
				// y is 0, 1 or 2, giving fighter lines at 30/45/60 and 210/225/240.
				int y = UnityEngine.Random.Range(0, 3);
				masterLevelManager.SpawnFigherLine(30 + y * 15, 150, 4);
				masterLevelManager.SpawnFigherLine(210 + y * 15, 150, 4);
				break;
		}
	}
	
	private void TriggerMinorSpawn()
	{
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
			// Range(0, 2) > 0 matches only 1, a 50% chance here instead of the 2-in-3 used above.
			if (UnityEngine.Random.Range(0, 2) > 0) // 50% chance
				SpawnAds();
		}
	}

	public void SpawnMinibossAds()
	{
		switch (UnityEngine.Random.Range(0, 3))
		{
			case 0:
				// Spawns 1 to 3 non-shooting followers, or 5 to 7 on INSANE.
				masterLevelManager.SpawnRandomPathFollower(new []{ masterLevelManager.waypointFollowerNonShootingFighterPrefab },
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
		int spawnType = UnityEngine.Random.Range(0, 1);
		switch (spawnType)
		{
			case 0: // targeting fighters
				int amount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
				masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -(110 - (amount * 30)));
				break;
			
			case 1: // spawns a line of double gun platforms
				masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 :3);
				break;
		}
	}
	
	private void SpawnMinorRowSides(bool upper)
	{
		int spawnType = UnityEngine.Random.Range(0, 3);
		switch (spawnType)
		{
			case 0: // slow hp shooting enemy
				// The rhino comes from the pool at x 400, y ±113.33, rotated 90 degrees. Its
				// SinEnemyMovement is initialised before the static InitSpawnedEnemy is called on
				// it.
				GameObject masterRhino = IxnenexPoolManager.Create(masterLevelManager.rhinoPrefab, new Vector3(400, (upper) ? 113.33333333f : -113.33333333f), Quaternion.Euler(0, 0, 90));
				masterRhino.GetComponent<SinEnemyMovement>().Init(-50, 60, -5000, true, 0);
				MasterLevelManager.InitSpawnedEnemy(masterRhino);
				break;
			
			case 1: // regular fighters
				// Range(3, 7) gives 3 to 6 followers, or 6 to 9 on INSANE. The upper row passes 2,
				// 2 and the lower row 3, 3.
				masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
					UnityEngine.Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0), UnityEngine.Random.Range(120, 150), (upper) ? 2 : 3, (upper) ? 2 : 3);
				break;
			
			case 2:
				int amount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
				// The lower row offset gives -50 for amount = 2 and 10 for amount = 4.
				masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -(110 - (amount * 30)));
				break;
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
		if (UnityEngine.Random.Range(0, 3) == 0) // 33% to spawn a wave of sin fighters
		{
			// 6 or 7 sin fighters, or 10 or 11 on INSANE.
			masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(100, 175), 0);
		} else
		{
		
			SpawnGreaterRow(true);
			SpawnGreaterRow(false);
		}
	}
}
