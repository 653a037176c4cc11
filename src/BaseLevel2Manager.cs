/*
 * Runs the final level: Update drives a timed wave counter that spawns barricades, transports and
 * finally the boss, while separate timers add mine fields, missile volleys and rows of smaller
 * enemies until the boss appears. When the boss dies, FinalBossDied places one or two ending
 * pickups; the first one taken locks in the result through resultPicked, makes allies invulnerable
 * and takes control away from the players. A music fade and a conversation follow. The
 * conversation's callback starts either RamRoutine, which flies the ships into the boss and
 * destroys it, or MoveRoutine, which flies them past. Both slow Time.timeScale, then freeze it at
 * 0 and show gameCompleteMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseLevel2Manager : GenericLevelManager {
	/// <summary>
	/// Seconds of the final charge in RamRoutine and MoveRoutine; the pull-back before it and the
	/// pause between them each last half of this.
	/// </summary>
	public float RAM_TIME = 2f;
	/// <summary>
	/// Seconds between mine fields; lastMineSpawn counts down from it in Update, as
	/// lastMissileSpawn does from MISSILE_TIME.
	/// </summary>
	private const float MINEFIELD_TIME = 16f;
	private const float MISSILE_TIME = 12f;
	/// <summary>
	/// Both timers start at 0, so the first mine field and missile volley come on the first
	/// unpaused frame, provided enough waves remain.
	/// </summary>
	private float lastMineSpawn;
	private float lastMissileSpawn;
	public AudioClip rocketsInbound;

	public AudioClip badEndingTune;
	public AudioClip rammingCharge;

	public GameCompleteMenu gameCompleteMenu;
	
	/// <summary>
	/// Set by whichever ending pickup is taken first; later pickups then return false.
	/// </summary>
	private bool resultPicked;
	
	// Use this for initialization
	void Start () {
		// Sets the camera background and parallax before the opening conversation and final battle
		// music start.
		base.Start();
		eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "base_level_2_objective", DialogBox.ActiveBgType.None),
			new ConversationManager.ConversationLine("oxelg_king", "boss8", "base_level_2_boss_approaching", DialogBox.ActiveBgType.None)
		}, false, null, true), false);
		MusicHolder.instance.PlayMusic(MusicHolder.instance.finalBattleTheme, 4f);
	}

	private void Awake() {
		// Init fills session and wavesLeft; Awake runs before Start and Update, so both are ready
		// for the first frame.
		Init();
		// Preloads the minor timer so the first row does not wait a full delay; with the slowdown
		// multipliers getMinorSpawnDelay can still be larger than this.
		lastMinorSpawn = minorSpawnDelay;
	}

	public void Update() {
		// Nothing spawns and no timer advances while a dialog is open or a conversation is queued.
		if (masterLevelManager.showingDialogs || eventManager.conversationScheduled()) {
			return;
		}

		// The wave clock only runs while no big units are alive, and the boss's own increment of
		// bigUnits halts it.
		if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0) {
			lastMajorSpawn += Time.deltaTime;
			if (lastMajorSpawn > majorSpawnDelay) {
				lastMajorSpawn = 0;
				lastMinorSpawn--;
				// Branches are tried in order each tick. With levelWaveAmount 10 on normal
				// difficulty and no owl brute, wavesLeft starts at 11: ticks 11 to 6 spawn
				// barricades, 5 (10 / 2) spawns a transport and schedules a plot conversation, 4
				// to 1 spawn barricades, and 0 starts the boss. With the owl brute, wavesLeft
				// starts at 12 and 8 adds an extra transport.
				if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC &&
					session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE)) {
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
					wavesLeft--;
				} else if (wavesLeft == levelWaveAmount / 2) {
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
					eventManager.SchedulePlotConversation(masterLevelManager);
					wavesLeft--;
				} else if (canSpawnStrongEnemies()) {
					wavesLeft--;
					masterLevelManager.SpawnShootingBarricades(3);
				} else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies()) {
					bossSpawned = true;
					// Counting the boss as a big unit halts the wave clock and switches
					// TriggerMinorSpawn to miniboss adds.
					masterLevelManager.bigUnits++;
					StartCoroutine(InitBossSpawn());
				}
			}
		}

		// Mines, missiles and the minor row timer all stop once the boss is spawned; mine fields
		// need more than one wave left, missiles at least one.
		if (!bossSpawned) {
			lastMineSpawn -= Time.deltaTime;
			if (lastMineSpawn <= 0 && wavesLeft > 1) {
				lastMineSpawn = MINEFIELD_TIME;
				masterLevelManager.SpawnMineField(true);
			}

			lastMissileSpawn -= Time.deltaTime;
			if (lastMissileSpawn <= 0 && wavesLeft > 0) {
				lastMissileSpawn = MISSILE_TIME;
				SpawnMissiles(6);
			}

			if (masterLevelManager.bigUnits > 0) {
				// While a big unit is alive the minor timer runs at a third of real speed, so a 6
				// second delay takes 18 seconds.
				lastMinorSpawn += Time.deltaTime * 0.33f;
			} else {
				lastMinorSpawn += Time.deltaTime;
			}
			// A row also spawns at once whenever the small unit count is at or below the
			// difficulty limit, regardless of the timer.
			if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit()) {
				TriggerMinorSpawn();
				lastMinorSpawn = 0f;
			}
		}
	}

	private void SpawnAds() {
		// y is 0, 1 or 2, shifting both lines by 0, 15 or 30 while keeping them 180 apart.
		int y = Random.Range(0, 3);
		masterLevelManager.SpawnFigherLine(30 + y * 15, 150, 4);
		masterLevelManager.SpawnFigherLine(210 + y * 15, 150, 4);
	}

	/// <summary>
	/// With a big unit alive only miniboss adds spawn. Otherwise three rows come two times in
	/// three; in the other third two rows come, plus fighter lines two times in three, so 2 in 9
	/// overall.
	/// </summary>
	private void TriggerMinorSpawn() {
		if (masterLevelManager.bigUnits > 0) {
			SpawnMinibossAds();
			return;
		}

		if (Random.Range(0, 3) > 0) {
			SpawnThreeRows();
		} else {
			SpawnTwoRows();
			if (Random.Range(0, 3) > 0) {
				SpawnAds();
			}
		}
	}

	public void SpawnMinibossAds() {
		// Each of the three groups is equally likely; insane mode adds four path followers to the
		// 1 to 3 of case 0.
		switch (Random.Range(0, 3)) {
			case 0:
				masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab },
					Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 3, 0);
				break;
			case 1:
				masterLevelManager.SpawnTargetingEnemy(4, 60, false);
				break;
			case 2:
				masterLevelManager.SpawnTurningFighters(false, -1000);
				break;
		}
	}

	private void SpawnGreaterRow(bool upper) {
		int spawnType = Random.Range(0, 2);
		switch (spawnType) {
			case 0:
				int spawnAmount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
				// The ternary binds looser than the sum, so only the lower row adds spawnAmount *
				// 30: -110 + 4 * 30 = 10, or 130 with the eight of insane mode, while the upper
				// row always uses 110.
				masterLevelManager.SpawnTargetingEnemy(spawnAmount, upper ? 110 : -110 + spawnAmount * 30, true);
				break;
			case 1:
				masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
				break;
		}
	}
	private void SpawnMinorRowSides(bool upper) {
		// One time in three, seven stopping fighters come: four start at 340 / 3 ≈ 113.3 and step
		// 20 toward zero, three more start at 310 / 3 ≈ 103.3, and the lower row mirrors the
		// signs. Otherwise targeting enemies come, with the lower offset -110 + 2 * 30 = -50, or
		// 10 on insane.
		int minorSpawnType = Random.Range(0, 3);
		if (minorSpawnType == 0) {
			for (int i = 0; i < 4; ++i) {
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400, upper ? 340f / 3 * 1 - 20 * i : -340f / 3 * 1 + 20 * i, 80, Quaternion.Euler(0f, 0f, 90f));
			}
			for (int i = 0; i < 3; ++i) {
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430, upper ? 310f / 3 * 1 - 20 * i : -310f / 3 * 1 + 20 * i, 80, Quaternion.Euler(0f, 0f, 90f));
			}
		} else {
			int spawnAmount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
			masterLevelManager.SpawnTargetingEnemy(spawnAmount, upper ? 110 : -110 + spawnAmount * 30, true);
		}
	}
	private void SpawnMinorRowCenter() {
		int minorSpawnType = Random.Range(0, 2);
		switch (minorSpawnType) {
			case 0:
				masterLevelManager.SpawnSinFighters(2, Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), Random.Range(100, 175), 0);
				break;
			case 1:
				masterLevelManager.SpawnTurningFighters(true, -1000);
				break;
		}
	}
	/// <summary>
	/// Upper side row, center row, then the mirrored lower side row.
	/// </summary>
	private void SpawnThreeRows() {
		SpawnMinorRowSides(true);
		SpawnMinorRowCenter();
		SpawnMinorRowSides(false);
	}
	private void SpawnTwoRows() {
		// One time in three, two path-follower groups mixing shooting and non-shooting fighters, 6
		// or 7 each plus 4 on insane; otherwise an upper and a lower greater row.
		if (Random.Range(0, 3) == 0) {
			masterLevelManager.SpawnRandomPathFollower(new GameObject[]{ masterLevelManager.waypointFollowerShootingFighterPrefab,
					masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150),
				4, 4);
			masterLevelManager.SpawnRandomPathFollower(new GameObject[]{ masterLevelManager.waypointFollowerShootingFighterPrefab,
					masterLevelManager.waypointFollowerNonShootingFighterPrefab },
				Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150),
				5, 5);
		} else {
			SpawnGreaterRow(true);
			SpawnGreaterRow(false);
		}
	}

	/// <summary>
	/// Warns, waits five seconds of real time so a slowed or paused timeScale does not stretch the
	/// delay, then creates the boss at (-200, -200) and hands it FinalBossDied as its death
	/// callback.
	/// </summary>
	public IEnumerator InitBossSpawn() {
		eventManager.WarnAboutBoss("base_level_2_boss_warn");
		yield return new WaitForSecondsRealtime(5);
		spawnedBossReference = Instantiate(bossPrefab, new Vector3(-200, -200), Quaternion.identity);
		spawnedBossReference.GetComponent<FinalBoss>().Init(eventManager, FinalBossDied);
	}

	public void FinalBossDied() {
		// Counts allies whose unlock status is KNOW_ALL.
		int allyUnlockTotal = 0;
		for (int i = 0; i < session.allyUnlockStatus.Length; ++i) {
			if (session.allyUnlockStatus[i] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
				allyUnlockTotal++;
			}
		}

		masterLevelManager.resetPickupStatus();
		// With at least four such allies both endings are offered, survival above at y 85 and
		// charge below at -85; otherwise only the charge pickup appears, centered.
		if (allyUnlockTotal > 3) { // Special ending
			masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_survival", 0f, 85f, PickedSurvival);
			masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_destruction", 0f, -85f, PickedCharge);
		} else {
			masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_destruction", 0f, 0f, PickedCharge);
		}
	}

	/// <summary>
	/// Swaps the music for badEndingTune with a one second fade each way, then plays two lines
	/// whose end callback is RamEnemy.
	/// </summary>
	IEnumerator PlayerDeathCoroutine() {
		yield return StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f, false));
		MusicHandler.currentHandler.PlayMusic(badEndingTune, 1f, false);
		yield return StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 1f, false));
		masterLevelManager.eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "ending_destruction_1", DialogBox.ActiveBgType.None),
			new ConversationManager.ConversationLine("robo_name", "robo_sad", "ending_destruction_2", DialogBox.ActiveBgType.None)
		}, false, RamEnemy, false), false);
	}

	IEnumerator RamRoutine() {
		// Entries for missing or dead ships stay at the zero default and are never read, since
		// every loop repeats the same null and isDead check.
		Vector3[] initialPos = new Vector3[masterLevelManager.session.currentPlayerAmount];
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null && 
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				initialPos[i] = masterLevelManager.playerShips[i].transform.position;
			}
		}
		float t = 0;
		// Pull-back: ships ease toward x = -175 at their own height along (2t / RAM_TIME)², e.g.
		// 0.25 at t = 0.5 with the default 2; Lerp clamps, so an overshooting last frame lands
		// exactly.
		while (t < RAM_TIME / 2) {
			t += Time.deltaTime;
			float slowness = t * 2 / RAM_TIME * (t * 2/ RAM_TIME);
			for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
				if (masterLevelManager.playerShips[i] != null &&
					!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
					masterLevelManager.playerShips[i].transform.position =
						Vector3.Lerp(initialPos[i], new Vector3(-175, initialPos[i].y), slowness);
				}
			}
			yield return null;
		}
		// Positions are captured again so the charge starts from where the pull-back ended.
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null &&
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				initialPos[i] = masterLevelManager.playerShips[i].transform.position;
			}
		}
		MusicHandler.currentHandler.PlayAudio(rammingCharge, 1f, 1f, 1f, true, false);
		yield return new WaitForSeconds(RAM_TIME / 2);
		t = 0;
		// This loop uses scaled deltaTime while lowering timeScale, so it lasts longer in real
		// time than RAM_TIME.
		while (t < RAM_TIME) {
			t += Time.deltaTime;
			// (t / RAM_TIME)² makes the ships start slow and accelerate; the boss position is read
			// every frame, so the target follows it.
			float speedup = t / RAM_TIME * t / RAM_TIME;
			for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
				if (masterLevelManager.playerShips[i] != null &&
					!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
					masterLevelManager.playerShips[i].transform.position =
						Vector3.Lerp(initialPos[i], masterLevelManager.activeLevel.spawnedBossReference.transform.position, speedup);
				}
			}
			// SmoothStep clamps its input, taking the game from normal speed down to a tenth.
			Time.timeScale = Mathf.SmoothStep(1, 0.1f, t / RAM_TIME);
			yield return null;
		}

		// Ten explosions at random integer offsets from -75 to 74 around the boss, each scaled 1.5
		// to 3.
		for (int i = 0; i < 10; ++i) {
			IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, 
				new Vector3(masterLevelManager.activeLevel.spawnedBossReference.transform.position.x + Random.Range(-75, 75),
				masterLevelManager.activeLevel.spawnedBossReference.transform.position.y + Random.Range(-75, 75)), Quaternion.identity).transform.localScale = Vector3.one * Random.Range(1.5f, 3f);
		}
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null &&
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				// Zero scale hides the surviving ships rather than destroying them.
				masterLevelManager.playerShips[i].transform.localScale = Vector3.zero;
			}
		}

		Destroy(masterLevelManager.activeLevel.spawnedBossReference);

		// A quarter second of scaled time near the minimum speed passes before the game is frozen
		// and the result screen shown.
		yield return new WaitForSeconds(0.25f);
		Time.timeScale = 0f;

		gameCompleteMenu.Show(TranslationHandler.Translate("mission_complete_destruction"));
	}

	private void RamEnemy() {
		StartCoroutine(RamRoutine());
	}
	private void MovePastEnemy() {
		StartCoroutine(MoveRoutine());
	}

	/// <summary>
	/// Makes every ally of each active player invulnerable and, when disableFollowers is set, turns
	/// off FollowerShip on all but the first ally of each list; then disables controls on living
	/// player ships.
	/// </summary>
	private void StartIntro(bool disableFollowers) {
		// Invulnerables
		for (int pl = 0; pl < masterLevelManager.session.currentPlayerAmount; ++pl) {
			for (int i = 0; i < masterLevelManager.allies[pl].Count; ++i) {
				masterLevelManager.allies[pl][i].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1, null));
				if (disableFollowers && i > 0)
					masterLevelManager.allies[pl][i].GetComponent<FollowerShip>().enabled = false;
			}
		}

		// Controls
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null &&
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				masterLevelManager.playerShips[i].GetComponent<ShipControls>().DisableControls();
			}
		}
	}

	/// <summary>
	/// Same pull-back as RamRoutine, but the charge ends at the fixed point (700, 0), nothing is
	/// destroyed and the survival message is shown.
	/// </summary>
	IEnumerator MoveRoutine() {
		Vector3[] initialPos = new Vector3[masterLevelManager.session.currentPlayerAmount];
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null && 
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				initialPos[i] = masterLevelManager.playerShips[i].transform.position;
			}
		}
		float t = 0;
		while (t < RAM_TIME / 2) {
			t += Time.deltaTime;
			float slowness = t * 2 / RAM_TIME * (t * 2/ RAM_TIME);
			for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
				if (masterLevelManager.playerShips[i] != null &&
					!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
					masterLevelManager.playerShips[i].transform.position =
						Vector3.Lerp(initialPos[i], new Vector3(-175, initialPos[i].y), slowness);
				}
			}
			yield return null;
		}
		for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
			if (masterLevelManager.playerShips[i] != null &&
				!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
				initialPos[i] = masterLevelManager.playerShips[i].transform.position;
			}
		}
		MusicHandler.currentHandler.PlayAudio(rammingCharge, 1f, 1f, 1f, true, false);
		yield return new WaitForSeconds(RAM_TIME / 2);
		t = 0;
		while (t < RAM_TIME) {
			t += Time.deltaTime;
			float speedup = t / RAM_TIME * t / RAM_TIME;
			for (int i = 0; i < masterLevelManager.session.currentPlayerAmount; ++i) {
				if (masterLevelManager.playerShips[i] != null &&
					!masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
					masterLevelManager.playerShips[i].transform.position =
						Vector3.Lerp(initialPos[i], new Vector3(700, 0), speedup);
				}
			}
			Time.timeScale = Mathf.SmoothStep(1, 0.1f, t / RAM_TIME);
			yield return null;
		}
		yield return new WaitForSeconds(0.25f);
		Time.timeScale = 0f;
		gameCompleteMenu.Show(TranslationHandler.Translate("mission_complete_survival"));
	}

	/// <summary>
	/// Pickup callback for the charge ending; only the first call while resultPicked is false acts
	/// and returns true, later ones return false. Followers are disabled here but not for survival.
	/// </summary>
	public bool PickedCharge(GameObject pickupPrefab, ShipControls pickingPlayerControls) {
		if (!resultPicked) {
			AchievementWrapper.Complete(AchievementWrapper.AType.DEATH_ENDING);
			resultPicked = true;
			StartIntro(true);
			StartCoroutine(PlayerDeathCoroutine());	
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Survival counterpart of PickedCharge; allies keep following.
	/// </summary>
	public bool PickedSurvival(GameObject pickupPrefab, ShipControls pickingPlayerControls) {
		if (!resultPicked) {
			AchievementWrapper.Complete(AchievementWrapper.AType.HAPPY_ENDING);
			resultPicked = true;
			StartIntro(false);
			StartCoroutine(PlayerLifeCoroutine());

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same fade as PlayerDeathCoroutine but to the main menu theme, with three lines ending in
	/// MovePastEnemy.
	/// </summary>
	IEnumerator PlayerLifeCoroutine() {
		yield return StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f, false));
		MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainMenuTheme, 1f, false);
		yield return StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 1f, false));
		masterLevelManager.eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "ending_destruction_1", DialogBox.ActiveBgType.None),
			new ConversationManager.ConversationLine("robo_name", "robo_sad", "ending_survival_1", DialogBox.ActiveBgType.None),
			new ConversationManager.ConversationLine("robo_name", "robo_joy", "ending_survival_2", DialogBox.ActiveBgType.None)
		}, false, MovePastEnemy, false), false);
	}

	/// <summary>
	/// Mathf.Abs(-350) + 350 is integer math, so the spacing is rounded down: for 6 missiles 700 /
	/// 8 = 87, giving positions -263, -176, -89, -2, 85 and 172. dir picks the side, ±470 with
	/// rotation 0 or 180.
	/// </summary>
	public void SpawnMissiles(int amount) {
		MusicHandler.currentHandler.PlayAudio(rocketsInbound, 1f, 1f, 1f, true, false);
		float distance = (Mathf.Abs(-350) + 350) / (amount + 2);
		int dir = Random.Range(0, 2);
		for (int i = 0; i < amount; ++i) {
			masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab, -350 + distance * (i + 1), 
				dir == 0 ? -470 : 470, 150, dir == 0 ? Quaternion.Euler(0f, 0f, 0f) : Quaternion.Euler(0f, 0f, 180f));
		}
	}
}
