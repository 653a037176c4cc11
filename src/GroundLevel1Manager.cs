/*
 * Drives one level's enemy schedule from Update, which does nothing while a dialog shows or a
 * conversation is pending. A major-wave timer counts wavesLeft down, placing ally transports at
 * fixed counts, random strong groups in between, and the boss coroutine at zero. A minor-wave
 * timer picks random formations through TriggerMinorSpawn and its row helpers, all of which call
 * masterLevelManager spawn methods. A separate countdown fires missile volleys. Once bossSpawned
 * is set, minor waves and volleys stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundLevel1Manager : GenericLevelManager
{
	private const float MINEFIELD_TIME = 24;
	/// <summary>
	/// Starts at zero, so the first volley fires on the first unpaused frame that reaches the
	/// minor-spawn block. After that it counts down from MINEFIELD_TIME.
	/// </summary>
	private float lastMineFieldSpawn = 0;

	public LargeLevelParallaxHolder parallaxHolder;
	public AudioClip rocketsInbound;

	private void Start()
	{
		// The inherited start-up runs first, and only then is the opening two-line conversation
		// started.
		base.Start();
		eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "ground_level_1_objective"),
			new ConversationManager.ConversationLine("oxelg_captain", "boss5", "ground_level_1_xelg_start")
		}));
		
		MusicHolder.instance.PlayRandomSoundtrack();
	}

	private void Awake()
	{
		// Awake runs before any Start, so Init is done before base.Start. The minor timer is then
		// preloaded with minorSpawnDelay instead of zero.
		Init();
		lastMinorSpawn = minorSpawnDelay;

		GameObject cloud = parallaxHolder.SpawnCloud(true);
		cloud.transform.position = Vector3.zero;
	}
	
	public void Update()
	{
		// No timer advances while this holds, so the rescue dialogue a pickup schedules also
		// freezes spawning until it ends.
		if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
			return;
		
		// Major waves run only while no big unit is alive. Once wavesLeft drops below zero, this
		// block is skipped.
		if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0) // spawn first part
		{
			lastMajorSpawn += Time.deltaTime;
			
			if (lastMajorSpawn > majorSpawnDelay)
			{
				lastMajorSpawn = 0;
				// Each major wave also pulls the minor timer back by one second.
				lastMinorSpawn--;
				
				wavesLeft--;
				// Example with levelWaveAmount = 10: this transport check hits at wavesLeft 8 and
				// the rescue branch below at 5. If both counts coincide, this branch wins.
				if (wavesLeft == levelWaveAmount - 2 && (short) session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE]
                         >= (short) AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
				{
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
				}
				else if (wavesLeft == levelWaveAmount / 2)
				{
					// If OWL_BRUTE is already unlocked, a plain transport spawns and the plot
					// conversation is scheduled. Otherwise, the callback given to SpawnTransport
					// drops ally pickup 4 at the transport's position.
					if (Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.OWL_BRUTE))
					{
						masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
						eventManager.SchedulePlotConversation(masterLevelManager);
					} 
					else
					{
						masterLevelManager.SpawnTransport(delegate(GameObject transport)
						{
							GameObject[] objects = { masterLevelManager.bonusHandler.CreateAllyPickup(4,
								transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) => {
									// Collecting the pickup unlocks OWL_BRUTE and queues
									// the rescue dialogue; the true return value is passed back to
									// CreateAllyPickup.
									Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;

									eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
										new ConversationManager.ConversationLine("owl_name", "owl_joy", "owl_rescued_1"),
										new ConversationManager.ConversationLine("owl_name", "owl_normal", "owl_rescued_2")
									}, true));

									return true;
								}) };
							// MoveBonuses runs as a coroutine owned by this manager, so it stops
							// if this object is disabled or destroyed.
							StartCoroutine(masterLevelManager.MoveBonuses(objects));
						});
					}
				}
				else if (canSpawnStrongEnemies())
				{
					
					// Integer Random.Range excludes its upper bound, so 0, 1 and 2 each pick one
					// group with equal chance.
					switch (UnityEngine.Random.Range(0, 3))
					{
						case 0:
							masterLevelManager.SpawnGuardShips();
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
					// bossSpawned keeps this branch from starting a second boss.
					bossSpawned = true;
					masterLevelManager.bigUnits += 1; // blocks minor spawn routine
					// The extra big unit also closes the major-wave block above, which requires
					// bigUnits == 0.
					StartCoroutine(InitBossSpawn());
				}
			}
		}

		if (!bossSpawned) // regular minor spawns
		{
			lastMineFieldSpawn -= Time.deltaTime;
			if (lastMineFieldSpawn <= 0)
			{
				// Resetting to MINEFIELD_TIME gives one six-missile volley every 24 seconds of
				// unpaused play.
				lastMineFieldSpawn = MINEFIELD_TIME;
				SpawnMissiles(6);
			}
			
			if (masterLevelManager.bigUnits > 0)
			{
				// With a big unit alive the minor timer runs at 75% speed, so one second of play
				// adds 0.75.
				lastMinorSpawn += Time.deltaTime * 0.75f;
			}
			else
			{
				lastMinorSpawn += Time.deltaTime;
			} 
			
			// A minor wave fires when the timer passes the delay or when the small-unit count
			// falls to the limit, so a thinned field is refilled at once.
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
		// The warning shows first. WaitForSecondsRealtime counts unscaled time, so the 5 seconds
		// pass even if Time.timeScale changes.
		eventManager.WarnAboutBoss("ground_level_1_boss_approaching");

		yield return new WaitForSecondsRealtime(5);
		
		// The boss appears at x = -600, and its RotatingBoss component gets the event manager and
		// BossDied as its death callback.
		spawnedBossReference = Instantiate(bossPrefab, new Vector3(-600f, 0), Quaternion.identity);
		spawnedBossReference.GetComponent<RotatingBoss>().Init(eventManager, masterLevelManager.BossDied);
	}
	
	private void SpawnAds()
	{
		// y is 0, 1 or 2, so the two fighter lines start at 30/45/60 and 210/225/240.
		int y = UnityEngine.Random.Range(0,3);
		masterLevelManager.SpawnFigherLine(30 + y * 15, 150, 4);
		masterLevelManager.SpawnFigherLine(210 + y * 15, 150, 4);
	}
	
	private void TriggerMinorSpawn()
	{
		// While a big unit is alive, only the smaller escort groups from SpawnMinibossAds appear.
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
				// Spawns 1 to 3 non-shooting path followers, or 5 to 7 on INSANE.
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
		int spawnType = UnityEngine.Random.Range(0, 2);
		switch (spawnType)
		{
			case 0: // targeting fighters
				int amount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
				// The lower row is placed so the group of amount ships ends near the bottom edge.
				// Example: amount = 4 gives -(110 - 120) = 10; amount = 8 gives 130.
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
		if (spawnType == 0)
		{
			// Four fighters at x 400 and y 113.33, 93.33, 73.33, 53.33 for the upper row, then
			// three at x 430 offset by 10, so the two columns interleave. The lower row mirrors
			// the signs.
			for (int i = 0; i < 4; i++)
			{
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400, upper ? 113.33333333f - i * 20 : - 113.33333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));
			}
			for (int i = 0; i < 3; i++)
			{
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430, upper ? 103.33333333f - i * 20 : -103.33333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));
			}
		} else
		{
			// Half the group size used by SpawnGreaterRow; the same offset formula then gives -50
			// for amount = 2 and 10 for amount = 4.
			int amount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
			masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -(110 - (amount * 30)));
		}
	}
	
	
	
	private void SpawnMinorRowCenter()
	{
		switch (UnityEngine.Random.Range(0, 2))
		{
			case 0: // single line sin fighters
				// Range(3, 5) gives 3 or 4 sin fighters, or 8 or 9 on INSANE.
				masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), UnityEngine.Random.Range(100, 175), 0); 
				break;
			
			case 1:
				masterLevelManager.SpawnTurningFighters(true);
				break;
		}
	}
	
	private void SpawnThreeRows()
	{
		// Upper side, centre, then lower side, each rolling its own formation independently.
		SpawnMinorRowSides(true);
		SpawnMinorRowCenter();
		SpawnMinorRowSides(false);
	}
	
	private void SpawnTwoRows()
	{
		if (UnityEngine.Random.Range(0, 3) == 0) // 33% to spawn two large mixed packs
		{
			// Each pack has 6 or 7 followers, or 10 or 11 on INSANE. The two calls differ only in
			// their last two arguments.
			masterLevelManager.SpawnRandomPathFollower(new []{ masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
				UnityEngine.Random.Range(120, 150), 4, 4);
			masterLevelManager.SpawnRandomPathFollower(new []{ masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
				UnityEngine.Random.Range(120, 150), 5, 5);
		} else
		{
		
			SpawnGreaterRow(true);
			SpawnGreaterRow(false);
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
			// Mathf.Abs(int) keeps the arithmetic in integers, so with amount 6 the interval is
			// 700 / 8 = 87 and x runs from -263 to 172. Side 0 spawns at y -470 unrotated, side 1
			// at y 470 turned 180 degrees.
			masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab, -350 + interval * (i + 1),
				side == 0 ? -470 : 470, 150, side == 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180));
		}
	}
}
