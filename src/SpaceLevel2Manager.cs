/*
 * Runs a space level: each frame it scrolls a background toward a target set by wave progress,
 * fires timed laser sweeps, counts down major waves and keeps minor spawns coming until a boss
 * appears. Update drives this, reading and changing counters shared with the base level manager
 * and masterLevelManager (wavesLeft, lastMajorSpawn, lastMinorSpawn, bigUnits, bossSpawned), and
 * starts coroutines for lasers, cover boxes and the boss entrance. A major wave brings a special
 * event, a strong enemy group or, once the count reaches zero, the boss. Minor spawns choose among
 * row patterns and extra adds. Start queues the opening dialog and primes the major timer before
 * the first Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AClockworkBerry;

using AClockworkBerry.ExtensionMethods;

public class SpaceLevel2Manager : GenericLevelManager
{
    /// <summary>
    /// Firing rays, paired by index with aimingLaserRays; FireLasers places ray i at the height
    /// that aiming ray i ended on.
    /// </summary>
    public LaserRay[] possibleLaserRays;
    /// <summary>
    /// Preview rays shown during the aiming phase; both arrays need at least as many entries as the
    /// number of rays fired.
    /// </summary>
    public LaserRay[] aimingLaserRays;
    /// <summary>
    /// Activated and scaled in when the boss wave starts, and disabled again in OnBossDeath.
    /// </summary>
    public GameObject[] coverBoxes;

    /// <summary>
    /// Scrolled left in Update as waves are used up.
    /// </summary>
    public GameObject bg;

    public float rayDelayFirstHalf = 10.0f; // How often are rays appearing in the first half
    public float rayDelaySecondHalf = 6.0f; // How often are rays appearing in the second half
    public float rayFiringTimeFirstHalf = 4.0f; // How long do rays stay on the first half
    public float rayFiringTimeSecondHalf = 2.0f; // How long do rays stay on the second half

    public float rayAimFirstHalf = 1.5f;    // How much time before firing should laser appear first half
    public float rayAimSecondHalf = 2.5f;    // How much time before firing should laser appear in second half

    /// <summary>
    /// Starts at 6 rather than 0, so with rayDelayFirstHalf at 10 the first sweep comes about 4
    /// seconds after dialogs end.
    /// </summary>
    private float lastLaserRayFired = 6.0f;

    /// <summary>
    /// Background x after the intro; together with finalBgPos it bounds the scroll target computed
    /// in Update.
    /// </summary>
    const float BG_POS_AFTER_INTRO = -340.0f;
    float finalBgPos = -640.0f;

    const float AD_SPAWN_INTERVAL = 12.0f;
    /// <summary>
    /// Caps meteor fields for the level; each one spawned lowers it, and once it reaches zero that
    /// roll gives an explosive-ship formation instead.
    /// </summary>
    public int maxMeteorFields = 2;

    /// <summary>
    /// Units per second an aiming ray moves vertically toward its target.
    /// </summary>
    const float LASER_AIM_SPEED = 100.0f;
    /// <summary>
    /// Last part of the aiming time, during which aimed rays stop tracking before they fire.
    /// </summary>
    const float RAY_IDLE_TIME = 0.35f;

    /// <summary>
    /// Seconds over which cover boxes scale from zero to full size.
    /// </summary>
    const float COVERBOX_APPEAR_TIME = 3.0f;

    private void Awake()
    {
        // Unity runs Awake before any Start, so Init is complete before Start and before
        // base.Start.
        Init();
    }

    // Use this for initialization
    protected new void Start()
    {
        // The `new` modifier hides the base Start, so the base setup runs only through this
        // explicit call.
        base.Start();

        // With plot conversations skipped, no opening dialog is queued and spawning can begin on
        // the first Update.
        if (Session.getInstance().settings.skipPlotConversations == false)
        {
            eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
            {

                new ConversationManager.ConversationLine("robo_name", "robo_normal", "space_level_2_objective", DialogBox.ActiveBgType.None),
                new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_response", DialogBox.ActiveBgType.None),
                new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_hunter", DialogBox.ActiveBgType.None)
            }));
        }

        activeParallax.gameObject.SetActive(true);

        // Update advances this timer only after dialogs finish, so priming it half a second short
        // of the delay brings the first major wave about 0.5 s after dialogs end.
        lastMajorSpawn = getMajorSpawnDelay() - 0.5f;
        MusicHolder.instance.PlayRandomSoundtrack(4.0f);
    }

    public void Update()
    {
        // The target x moves from BG_POS_AFTER_INTRO toward finalBgPos as waves drop. With
        // levelWaveAmount 9 and wavesLeft 9 it is -340 + (-300)(1 - 9/10) = -370, and at wavesLeft
        // 0 it is -640. The background moves 2 units per second until x is at or left of the
        // target. This step comes before the dialog check, so scrolling continues during
        // conversations.
        if (bg.transform.position.x > BG_POS_AFTER_INTRO + (finalBgPos - BG_POS_AFTER_INTRO) * (1.0f - wavesLeft / (float)(levelWaveAmount + 1)))
        {
            bg.transform.Translate(-Time.deltaTime*2.0f, 0,0);
        }

        // Wait for all dialogs to play, before starting to spawn enemies.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
        {            
            return;
        }

        // Sweeps stop while a big unit is alive; the boss branch raises bigUnits, so none fire
        // once the boss wave starts.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits < 1)
        {
            lastLaserRayFired += Time.deltaTime;

            // This uses integer division. With levelWaveAmount 9, the first half is wavesLeft 5 to
            // 9 and uses fixed-height rays. From 4 down, rays use the shorter delay and track
            // players.
            if (wavesLeft > levelWaveAmount / 2)
            {
                if (lastLaserRayFired > rayDelayFirstHalf)
                {
                    StartCoroutine(FireLasers(rayAimFirstHalf, rayFiringTimeFirstHalf, false));

                    lastLaserRayFired = 0.0f;
                }
            }
            else
            {
                if (lastLaserRayFired > rayDelaySecondHalf)
                {
                    StartCoroutine(FireLasers(rayAimSecondHalf, rayFiringTimeSecondHalf, true));

                    lastLaserRayFired = 0.0f;
                }
            }
        }

        // Requires bigUnits at 0, so no major wave is counted while a miniboss or the boss is
        // present.
        if (wavesLeft > 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > getMajorSpawnDelay())
            {
                lastMajorSpawn = 0.0f;
                lastMinorSpawn--; // Prevent minor spawns in quick succession
                // Decremented before the checks below, so they compare against the count after
                // this wave: with levelWaveAmount 9 the first wave leaves 8 and the second leaves
                // 7.
                wavesLeft--;

                // The captive transport only appears on the second wave, and only if OWL_BRUTE is
                // at KNOW_MORE or above and in the team. The else-if chain makes this take the place of
                // the normal wave spawn.
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                    {
                        new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_openfire_intense", DialogBox.ActiveBgType.None)
                    }));

                    if (Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.GENTLEMAN_SNAKE) == false)
                    {
                        // The callback receives the destroyed transport and drops an ally pickup
                        // at its position.
                        masterLevelManager.SpawnTransport((GameObject transport) =>
                        {
                            var rewardBonuses = new GameObject[]
                            {
                                masterLevelManager.bonusHandler.CreateAllyPickup(1, transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) =>
                                {
                                    // Picking it up unlocks the ally at its basic level and queues
                                    // the rescue dialog; the lambda returns true as the pickup
                                    // callback's result.
                                    Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;

                                    eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                                    {
                                        new ConversationManager.ConversationLine("snake_name", "snake_normal", "snake_rescued_1", DialogBox.ActiveBgType.None),
                                        new ConversationManager.ConversationLine("snake_name", "snake_joy", "snake_rescued_2", DialogBox.ActiveBgType.None)
                                    }, true));

                                    return true;
                                })
                            };

                            StartCoroutine(masterLevelManager.MoveBonuses(rewardBonuses));
                        });
                    }
                    else
                    {
                        // When the ally is already unlocked, the transport uses the default death
                        // handling and a plot conversation is scheduled instead.
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                        eventManager.SchedulePlotConversation(masterLevelManager);
                    }
                }
                else if (canSpawnStrongEnemies())
                {
                    // Range with int bounds excludes the upper bound, so spawnOption is 0, 1 or 2;
                    // both 1 and 2 lead to the rhino branch.
                    int spawnOption = UnityEngine.Random.Range(0, 3);
                    // A 1-in-3 roll gives a meteor field, or an explosive-ship formation once
                    // maxMeteorFields is used up.
                    if (spawnOption == 0 && maxMeteorFields > 0)
                    {
                        masterLevelManager.SpawnMeteorField();
                        maxMeteorFields--;
                    }
                    else if (spawnOption == 0)
                    {
                        // Three explosive ships enter from x 410 at y 127.5, 0 and -127.5, rotated
                        // 90 degrees.
                        masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410.0f, 127.5f, 120.0f, Quaternion.Euler(0.0f, 0.0f, 90.0f));
                        masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410.0f, 0.0f, 120.0f, Quaternion.Euler(0.0f, 0.0f, 90.0f));
                        masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410.0f, -127.5f, 120.0f, Quaternion.Euler(0.0f, 0.0f, 90.0f));

                        var shipPref = masterLevelManager.blockingShipPrefab;
                        if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                            shipPref = masterLevelManager.explosiveShipPrefab;

                        // On modes other than Easy, two more ships come from x -410 between those
                        // lanes at y ±63.75; Insane makes them explosive instead of blocking.
                        if (session.difficultyMode != Session.DIFFICULTY_MODE.EASY)
                        {
                            masterLevelManager.SpawnStraightMovingShip(shipPref, -410.0f, 63.75f, 120.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                            masterLevelManager.SpawnStraightMovingShip(shipPref, -410.0f, -63.75f, 120.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                        }
                    }
                    else
                    {
                        // Range(1, 3) yields 1 or 2 rhinos.
                        masterLevelManager.SpawnRhinos(UnityEngine.Random.Range(1, 3));
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    StartCoroutine(CoverboxesAppear());

                    // Big Enemy if waves left is zero
                    bossSpawned = true;
                    // bigUnits rises immediately, before the boss exists, so lasers and major
                    // waves stop during the 5-second warning.
                    masterLevelManager.bigUnits++;

                    StartCoroutine(InitBossSpawn());
                }
            }
        }

        // Once bossSpawned is set, minor spawns stop for the rest of the level.
        if (!bossSpawned)
        {

            // Since first starting the miniboss, things spawn slower
            if (masterLevelManager.bigUnits > 0)
            {
                // With a miniboss present the timer runs at a third of the normal rate, so a
                // 4-second delay takes about 12 seconds.
                lastMinorSpawn += Time.deltaTime*0.33f;
            }
            else
            {
                lastMinorSpawn += Time.deltaTime;
            }

            // The unit-count check can trigger a spawn on any frame, regardless of the timer,
            // whenever smallUnits is at or below getSmallUnitAmountLimit().
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                // Reset after either trigger, so both paths restart the full delay.
                lastMinorSpawn = 0.0f;
            }
        }
    }

    /// <summary>
    /// Picks one of five add groups with equal odds, for use while a miniboss is present.
    /// </summary>
    public void SpawnMinibossAds()
    {
        int spawnOption = UnityEngine.Random.Range(0, 5);

        switch (spawnOption)
        {
            case 0:
                // 2 or 3 razor ships.
                masterLevelManager.SpawnRazorShips(UnityEngine.Random.Range(2, 4));
                break;

            case 1:
                // Row of metal

                float height = UnityEngine.Random.Range(0, 2) == 0 ? 230.0f : -230.0f;
                // Three blocking ships at x -175, 0 and 175 step away from the middle. For height
                // 230 they sit at y 230, 270 and 310, rotated 180. For -230 they sit at -230, -270
                // and -310 with no rotation.
                float diff = height < 0 ? -40 : 40;
                for (int i = 0; i < 3; i++)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.blockingShipPrefab, -175.0f + 175.0f * i, height + diff * i, 80.0f, height < 0 ? Quaternion.Euler(0.0f, 0.0f, 0.0f) : Quaternion.Euler(0.0f, 0.0f, 180.0f));
                }
                break;

            case 2:
                // Easy gets one explosive ship in a random lane at y 85 or -85; other modes get
                // both lanes.
                bool twoRows = session.difficultyMode != Session.DIFFICULTY_MODE.EASY;

                if (!twoRows)
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410.0f, 85.0f, 150.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                    else
                        masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410.0f, -85.0f, 150.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                }
                else
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410.0f, 85.0f, 150.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410.0f, -85.0f, 150.0f, Quaternion.Euler(0.0f, 0.0f, 270.0f));
                }
                break;

            case 3:
                // squadron 0 to 2 shifts both lines by 15, giving first arguments 30/210, 45/225
                // or 60/240, always 180 apart. Each line has 4 ships on Easy and 6 otherwise.
                int squadron = UnityEngine.Random.Range(0, 3);
                masterLevelManager.SpawnFigherLine(30 + squadron * 15, 150.0f, session.difficultyMode == Session.DIFFICULTY_MODE.EASY ? 4 : 6);
                masterLevelManager.SpawnFigherLine(210 + squadron * 15, 150.0f, session.difficultyMode == Session.DIFFICULTY_MODE.EASY ? 4 : 6);
                break;

            case 4:
                // Same pattern based on 120 and 280, shifted by 0, 15 or 30, with 4 ships per line
                // in every mode.
                int squadron2 = UnityEngine.Random.Range(0, 3);
                masterLevelManager.SpawnFigherLine(120 + squadron2 * 15, 150.0f, 4);
                masterLevelManager.SpawnFigherLine(280 + squadron2 * 15, 150.0f, 4);
                break;
        }
    }

    /// <summary>
    /// Spawns one heavier group on the side chosen by upper; SpawnTwoRows calls it once for each
    /// side.
    /// </summary>
    private void SpawnGreaterRow(bool upper)
    {
        // Case 0 spawns 4 or 5 sin fighters, 8 or 9 on Insane, with a random value from 100 to 174
        // as the third argument. Case 1 spawns one rhino path follower, or two on Insane.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                // Sin fighters
                masterLevelManager.SpawnSinFighters(1, UnityEngine.Random.Range(4, 6) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 4 : 0), UnityEngine.Random.Range(100, 175), upper ? 0 : 1);
                break;
            case 1:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerRhino }, 1 + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 1 : 0), 60.0f, upper ? 0 : 1, upper ? 0 : 1);
                break;
        }
    }

    /// <summary>
    /// Side-row picker for SpawnThreeRows; upper selects path index 0 or 2 and lower selects 1 or
    /// 3, depending on the case.
    /// </summary>
    private void SpawnMinorRowSides(bool upper)
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerRhino }, 1 + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 1 : 0), 60.0f , upper ? 0 : 1, upper ? 0 : 1);
                break;

            case 1:
                // A mix of shooting and non-shooting fighters: 3 to 6, or 6 to 9 on Insane.
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                    UnityEngine.Random.Range(3, 7) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 3 : 0), UnityEngine.Random.Range(120, 150), upper ? 2 : 3, upper ? 2 : 3);
                break;
        }
    }

    /// <summary>
    /// Middle row of SpawnThreeRows.
    /// </summary>
    private void SpawnMinorRowCenter()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            // Sin fighters: 3 or 4, plus 5 on Insane.
            case 0:
                // Sin fighters
                masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 5 : 0), UnityEngine.Random.Range(100, 175), 0);
                break;

            case 1:
                // 8 to 13 fighters, doubled on Insane to 16 to 26.
                masterLevelManager.SpawnFighterWave(UnityEngine.Random.Range(8, 14) * ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 2 : 1));
                break;
        }
    }

    /// <summary>
    /// Spawns the upper side, the centre, then the lower side.
    /// </summary>
    private void SpawnThreeRows()
    {
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        // One time in three, this spawns one sin-fighter group of 6 or 7 (10 or 11 on Insane);
        // otherwise it spawns one greater row on each side.
        if (UnityEngine.Random.Range(0, 3) == 0)
        {
            // Sin fighters
            masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(6, 8) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 4 : 0), UnityEngine.Random.Range(100, 175), 0);
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }

    /// <summary>
    /// Extra adds spawned alongside rows, with three equally likely options.
    /// </summary>
    private void SpawnAds()
    {
        int spawnOption = UnityEngine.Random.Range(0, 3);

        switch (spawnOption)
        {
            case 0:
                // Spawn mines
                masterLevelManager.SpawnMines(6);
                break;

            case 1:
                // On Insane, 1 or 2 razor ships replace the two fighter lines.
                if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                {
                    masterLevelManager.SpawnRazorShips(UnityEngine.Random.Range(1, 3));
                }
                else
                {
                    int squadron = UnityEngine.Random.Range(0, 3);
                    masterLevelManager.SpawnFigherLine(30 + squadron * 15, 150.0f, 4);
                    masterLevelManager.SpawnFigherLine(210 + squadron * 15, 150.0f, 4);
                }
                break;

            case 2:
                // Row of metal

                float height = UnityEngine.Random.Range(0, 2) == 0 ? 230.0f : -230.0f;
                // Same row-of-metal layout as in SpawnMinibossAds.
                float diff = height < 0 ? -40 : 40;
                for (int i = 0; i < 3; i++)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.blockingShipPrefab, -175.0f + 175.0f * i, height + diff * i, 80.0f, height < 0 ? Quaternion.Euler(0.0f, 0.0f, 0.0f) : Quaternion.Euler(0.0f, 0.0f, 180.0f));
                }
                break;
        }
    }

    /// <summary>
    /// Called from Update when either the minor timer or the unit-count check fires.
    /// </summary>
    private void TriggerMinorSpawn()
    {
        // No extra adds as miniboss is present
        if (masterLevelManager.bigUnits > 0)
        {
            // Returning here means miniboss adds replace both the row spawns and SpawnAds.
            SpawnMinibossAds();
            return;
        }

        // Range(0, 3) > 0 holds for 1 and 2, so three rows come two times in three.
        if (UnityEngine.Random.Range(0, 3) > 0)
        {
            SpawnThreeRows();
        }
        else
        {
            SpawnTwoRows();
        }

        // Spawn small adds around threesome rows
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            // Range(0, 2) > 0 holds only for 1, so adds follow the rows half the time.
            SpawnAds();
        }
    }

    /// <summary>
    /// Started once by Update when the boss wave begins; bigUnits has already been raised by then.
    /// </summary>
    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("space_level_2_boss_approaching");

        // A realtime wait, so Time.timeScale does not stretch or pause the 5-second warning.
        yield return new WaitForSecondsRealtime(5.0f);
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(0.0f, 0.0f), Quaternion.identity);
        // The boss is initialised with masterLevelManager.BossDied; the death callback added below
        // also hides the cover boxes when the boss's Damageable dies.
        spawnedBossReference.GetComponent<HunterBoss>().Init(eventManager, masterLevelManager.BossDied);
        spawnedBossReference.GetComponent<Damageable>().deathCallbacks.Add(OnBossDeath);
    }

    /// <summary>
    /// Registered as a Damageable death callback on the boss in InitBossSpawn.
    /// </summary>
    public void OnBossDeath(GameObject boss)
    {
        // Turn off all coverboxes
        for (int i = 0; i < coverBoxes.Length; i++)
        {
            coverBoxes[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Receives the aiming time, the firing time and whether rays track players; Update passes
    /// either the first-half or the second-half set.
    /// </summary>
    public IEnumerator FireLasers(float RAY_AIMING_TIME, float RAY_FIRING_TIME, bool autoAim)
    {
        int laserAmount = UnityEngine.Random.Range(1, aimingLaserRays.Length+1);

        laserAmount = 2;
        // With two rays, each band is 510 / 4 = 127.5 high. Ray 0 gets a random y from -127.5 to 0
        // and ray 1 from 0 to 127.5, so the two start in different halves.
        float height = (510.0f / (2.0f * laserAmount));

        for (int i = 0; i < laserAmount; i++)
        {
            aimingLaserRays[i].TurnOn();
            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, UnityEngine.Random.Range(-255.0f/2.0f + height * i,  -255.0f / 2.0f + height * (i+1)) );
        }

        if (!autoAim)
        {
            // First-half sweeps stay at their random heights for the whole aiming time.
            yield return new WaitForSeconds(RAY_AIMING_TIME);
        }
        else
        {
            Transform target = null;

            if (laserAmount < 2)
                target = masterLevelManager.allies[UnityEngine.Random.Range(0, Session.getInstance().currentPlayerAmount)][0].transform;

            float aimingTimer = 0.0f;
            // Tracks for the aiming time minus RAY_IDLE_TIME, then holds still for RAY_IDLE_TIME.
            // For the second-half value of 2.5 s, that is 2.15 s of tracking and 0.35 s frozen.
            while (aimingTimer < RAY_AIMING_TIME-RAY_IDLE_TIME)
            {
                aimingTimer += Time.deltaTime;

                for (int i = 0; i < laserAmount; i++)
                {
                    aimingLaserRays[i].TurnOn();

                    if (laserAmount < 2)
                    {
                        // Targeting
                        if (target.transform.position.y < aimingLaserRays[i].transform.position.y)
                        {
                            float newHeight = aimingLaserRays[i].transform.position.y - LASER_AIM_SPEED * Time.deltaTime;
                            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, Mathf.Max(newHeight, target.transform.position.y));
                        }
                        else if (target.transform.position.y > aimingLaserRays[i].transform.position.y)
                        {
                            float newHeight = aimingLaserRays[i].transform.position.y + LASER_AIM_SPEED * Time.deltaTime;
                            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, Mathf.Min(newHeight, target.transform.position.y));
                        }
                    }
                    else
                    {
                        // With more than one player, ray i follows player i's first unit;
                        // otherwise both rays follow player 0. allies[p][0] must exist for each
                        // player used.
                        Transform curTarget = masterLevelManager.allies[Session.getInstance().currentPlayerAmount > 1 ? i : 0][0].transform;

                        if (curTarget.position.y < aimingLaserRays[i].transform.position.y)
                        {
                            // Moves a fixed 100 units per second toward the target height, so a
                            // ray can pass the target by up to one frame's step and then turn
                            // back.
                            aimingLaserRays[i].transform.position -= new Vector3(0, LASER_AIM_SPEED * Time.deltaTime);
                        }
                        else if (curTarget.position.y > aimingLaserRays[i].transform.position.y)
                        {
                            aimingLaserRays[i].transform.position += new Vector3(0, LASER_AIM_SPEED * Time.deltaTime);
                        }
                    }

                }

                // Yields each frame, so tracking advances one step per frame.
                yield return null;
            }

            yield return new WaitForSeconds(RAY_IDLE_TIME);
        }

        for (int i = 0; i < laserAmount; i++)
        {
            // Each firing ray copies its paired aiming ray's final y, so the shot lands where the
            // preview ended.
            possibleLaserRays[i].TurnOn();
            possibleLaserRays[i].transform.position = new Vector3(possibleLaserRays[i].transform.position.x, aimingLaserRays[i].transform.position.y);
        }

        yield return new WaitForSeconds(RAY_FIRING_TIME);

        for (int i = 0; i < laserAmount; i++)
        {
            // Both sets are turned off together after the firing time.
            aimingLaserRays[i].TurnOff(false);
            possibleLaserRays[i].TurnOff();
        }
    }

    /// <summary>
    /// Started by Update when the boss wave begins.
    /// </summary>
    public IEnumerator CoverboxesAppear()
    {
        for (int i=0; i < coverBoxes.Length; i++)
        {
            coverBoxes[i].gameObject.SetActive(true);
            // Set to zero scale right after activation so the boxes grow from nothing instead of
            // appearing at full size for a frame.
            coverBoxes[i].transform.localScale = Vector3.zero;
        }

        float timer = 0.0f;
        while (timer < COVERBOX_APPEAR_TIME)
        {
            timer += Time.deltaTime;

            for (int i = 0; i < coverBoxes.Length; i++)
            {
                // Vector3.Lerp clamps t to 0..1, so on the frame where timer passes 3 s the scale
                // is exactly one; at 1.5 s it is 0.5.
                coverBoxes[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer / COVERBOX_APPEAR_TIME);
            }

            yield return null;
        }

    }
}
