/*
 * Drives one sky stage: waves of enemies on timers, two scripted rescue waves, periodic missile
 * volleys and a final carrier boss. Update gates everything on dialog state, then runs a
 * major-wave timer that counts wavesLeft down and a minor-spawn timer that fills the screen
 * between waves. Major spawning only proceeds while masterLevelManager.bigUnits is zero, so each
 * strong group or transport blocks the next wave until it is gone. Once bossSpawned is set,
 * missiles and minor spawns stop for good and InitBossSpawn warns the player, waits, then creates
 * the boss.
 */
using UnityEngine;
using System.Collections;

public class SkyLevel2Manager : GenericLevelManager
{
    /// <summary>
    /// Seconds between missile volleys.
    /// </summary>
    private const float MISSILE_TIME = 16;
    /// <summary>
    /// Counts down to the next volley; starting at 0 fires the first volley on the first unblocked
    /// frame.
    /// </summary>
    private float lastMissileSpawn = 0;
    public AudioClip rocketsInbound;

    private void Start()
    {
        // Base setup must run before the conversation, which uses eventManager.
        base.Start();
        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", "robo_normal",
                "sky_level_2_objective", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("oxelg_captain", "boss4",
                "sky_level_2_xelg_start", DialogBox.ActiveBgType.None)
        }, false, null, true), false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);        
    }

    private void Awake()
    {
        // Awake runs before Start, so Init is done before the base Start.
        this.Init();
        // Starting the minor timer at its full delay makes the first minor spawn come almost at
        // once.
        this.lastMinorSpawn = this.minorSpawnDelay;
    }

    //Update is called once per frame
    public void Update()
    {
        // Returning here also freezes the missile and minor timers, so nothing spawns while a
        // conversation is up or pending.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
        {
            return;
        }
        // Counts up only while no big unit is alive, so a wave waits until the last strong group
        // or transport is gone.
        if (this.wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            this.lastMajorSpawn += Time.deltaTime;
            if (this.lastMajorSpawn > this.majorSpawnDelay)
            {
                this.lastMajorSpawn = 0;
                this.lastMinorSpawn--;
                // wavesLeft is decremented before the checks below, so they compare against the
                // new value.
                this.wavesLeft--;
                // wavesLeft counts down from levelWaveAmount, so this fires on the second wave. It
                // only happens when OWL_BRUTE is unlocked and in the team.
                if (this.wavesLeft == this.levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC 
                    && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                } 
                else if (this.wavesLeft == this.levelWaveAmount / 2)
                {
                    // First visit spawns a transport carrying the samurai pickup; once unlocked, a
                    // plain transport and a plot conversation appear instead.
                    if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.OXELG_SAMURAI))
                    {
                        masterLevelManager.SpawnTransport(delegate (GameObject transport)
                        {
                            // The pickup appears where the transport was destroyed.
                            GameObject[] bonuses = new GameObject[] { masterLevelManager.bonusHandler.CreateAllyPickup(3, transport.transform.position.x, 
                                transport.transform.position.y, delegate (GameObject obj, ShipControls owner){
                                   // Collecting the pickup unlocks the ally at basic level and
                                   // queues its rescue dialog.
                                   Session.getInstance().allyUnlockStatus[(int) AllyDescriptor.AType.OXELG_SAMURAI] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                   eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                                    new ConversationManager.ConversationLine("samurai_name", "samurai_joy",
                                        "samurai_rescued_1", DialogBox.ActiveBgType.None),
                                    new ConversationManager.ConversationLine("samurai_name", "samurai_normal",
                                        "samurai_rescued_2", DialogBox.ActiveBgType.None)
                                   }, true, null, true));
                                   // Returns true to the pickup handler once the unlock and dialog
                                   // are set.
                                   return true;
                                }) };
                            StartCoroutine(masterLevelManager.MoveBonuses(bonuses));
                        }, false);
                    } else 
                    {
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                        this.eventManager.SchedulePlotConversation(this.masterLevelManager);
                    }
                }
                else
                {
                    if (this.canSpawnStrongEnemies())
                    {
                        // Random.Range with ints excludes the maximum, so this picks 0, 1 or 2
                        // with equal odds.
                        switch (Random.Range(0, 3))
                        {
                            case 0:
                                this.masterLevelManager.SpawnGuardShips();
                                break;
                            case 1:
                                this.masterLevelManager.SpawnTortoises(3);
                                break;
                            default:
                                this.masterLevelManager.SpawnGunPlatforms();
                                break;
                        }
                    }
                    else if (this.wavesLeft == 0 && !this.bossSpawned && this.masterLevelManager.canSpawnStrongEnemies())
                    {
                        this.bossSpawned = true;
                        // Counting the boss as a big unit blocks further major spawns during its
                        // five-second warning.
                        this.masterLevelManager.bigUnits++;
                        StartCoroutine(this.InitBossSpawn());
                    }
                }
            }
        }
        if (!this.bossSpawned)
        {
            this.lastMissileSpawn -= Time.deltaTime;
            if (this.lastMissileSpawn <= 0)
            {
                this.lastMissileSpawn = SkyLevel2Manager.MISSILE_TIME;
                this.SpawnMissiles(6);
            }
            // While a big unit lives, the minor timer runs at a third of real time.
            if (masterLevelManager.bigUnits > 0)
            {
                this.lastMinorSpawn += Time.deltaTime * 0.33f;
            } else
            {
                this.lastMinorSpawn += Time.deltaTime;
            }
            // A minor spawn also fires at once whenever the small-unit count drops to or below the
            // limit, regardless of the timer.
            if (this.lastMinorSpawn > this.getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                this.TriggerMinorSpawn();
                this.lastMinorSpawn = 0;
            }
        }
    }

    public IEnumerator InitBossSpawn()
    {
        this.eventManager.WarnAboutBoss("sky_level_2_boss_approaching");
        // Realtime wait, so the warning lasts five seconds even if the time scale is changed.
        yield return new WaitForSecondsRealtime(5f);
        this.spawnedBossReference = Instantiate<GameObject>(bossPrefab, new Vector3(-600, 0), Quaternion.identity);
        // The boss reports its death through BossDied.
        this.spawnedBossReference.GetComponent<CarrierBoss>().Init(this.eventManager, masterLevelManager.BossDied);
    }

    private void SpawnAds()
    {
        // i is 0 to 2, shifting both lines together; for example i = 2 gives lines at 60 and 240,
        // always 180 apart.
        int i = Random.Range(0, 3);
        this.masterLevelManager.SpawnFigherLine(30 + i * 15, 150, 4);
        this.masterLevelManager.SpawnFigherLine(210 + i * 15, 150, 4);
    }

    private void TriggerMinorSpawn()
    {
        // Big units on screen get light support only; otherwise two in three minor spawns are
        // three rows, the rest two rows with a two-in-three chance of extra fighter lines.
        if (masterLevelManager.bigUnits > 0)
        {
            SpawnMinibossAds();
        } else if (Random.Range(0, 3) > 0)
        {
            SpawnThreeRows();
        } else
        {
            SpawnTwoRows();
            if (Random.Range(0, 3) > 0)
            {
                this.SpawnAds();
            }
        }
    }

    public void SpawnMinibossAds()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                // One to three non-shooting followers, four more on INSANE.
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab}, Random.Range(1, 4) +
                    (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 3, 0);
                break;
            case 1:
                masterLevelManager.SpawnTargetingEnemy(4, 60, false);
                break;
            case 2:
                masterLevelManager.SpawnTurningFighters(false, -1000);
                    break;
        }
    }

    private void SpawnGreaterRow(bool upper)
    {
        // Random.Range(0, 1) returns only 0.
        int spawnType = Random.Range(0, 1);
        switch (spawnType)
        {
            case 0:
                int amount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                // The ternary binds last, so the lower row sits at -110 + amount * 30: 10 for 4
                // enemies, 130 for 8 on INSANE.
                this.masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -110 + amount * 30, true);
                break;
            case 1:
                this.masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                break;
        }
    }

    private void SpawnMinorRowSides(bool upper)
    {
        int spawnType = Random.Range(0, 3);
        switch (spawnType)
        {
            case 0:
                // Taken from the pool rather than instantiated, then placed at x 400 on the upper
                // or lower lane and rotated 90 degrees.
                GameObject rhino = IxnenexPoolManager.Create(masterLevelManager.rhinoPrefab, new Vector3(400, upper ? 113.333336f : -113.333336f), Quaternion.Euler(0, 0, 90));
                rhino.GetComponent<SinEnemyMovement>().Init(-50, 60, -5000, true, 0);
                // Pool-created enemies are registered through InitSpawnedEnemy.
                MasterLevelManager.InitSpawnedEnemy(rhino);
                break;
            case 1:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, 
                    Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0), Random.Range(120, 150), upper ? 2 : 3, upper ? 2 : 3);
                break;
            case 2:
                int amount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
                // Lower row lands at -110 + 60 = -50, or 10 with four enemies on INSANE.
                this.masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -110 + amount * 30, true);
                break;
        }
    }

    private void SpawnMinorRowCenter()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                // Three or four sin fighters, five more on INSANE.
                masterLevelManager.SpawnSinFighters(2, Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), Random.Range(100, 175), 0);
                break;
            case 1:
                this.masterLevelManager.SpawnTurningFighters(true, -1000);
                break;
        }
    }

    private void SpawnThreeRows()
    {
        // Upper side, center, lower side: one full screen-wide wave.
        this.SpawnMinorRowSides(true);
        this.SpawnMinorRowCenter();
        this.SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        // One in three: two large follower groups on paths 4 and 5; otherwise two greater rows.
        if (Random.Range(0, 3) == 0)
        {
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab}, Random.Range(6, 8) + 
                (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 4, 4);
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(6, 8) +
                (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 5, 5);
        }
        else
        {
            this.SpawnGreaterRow(true);
            this.SpawnGreaterRow(false);
        }
    }

    public void SpawnMissiles(int amount)
    {
        // Plays the rocketsInbound warning with each volley.
        MusicHandler.currentHandler.PlayAudio(rocketsInbound, 1, 1, 1, true, false);
        // Mathf.Abs here takes and returns an int, so this is integer division: for 6 missiles 700
        // / 8 gives 87, not 87.5.
        float interval = (Mathf.Abs(-350) + 350) / (amount + 2);
        // All missiles in a volley come from the same side, chosen at random.
        int side = Random.Range(0, 2);
        for (int i = 0; i < amount; i++)
        {
            // Missile i sits at -350 + 87 * (i + 1), so six missiles span -263 to 172; side 0
            // starts at -470 unrotated, side 1 at 470 turned 180 degrees.
            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab, -350 + interval * (i + 1),
                side == 0 ? -470 : 470, 150, side == 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180));
        }
    }

}
