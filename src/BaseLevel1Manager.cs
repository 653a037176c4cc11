/*
 * Runs the first base level: after its opening conversation it counts down the major waves,
 * spawning each one only when no big unit is alive, and spawns the spider boss when the waves run
 * out. Alongside the waves it drops a mine field every 16 seconds. It also keeps minor spawns
 * coming, either on a timer or whenever few small units are left, and picks row, side and
 * path-follower patterns at random. masterLevelManager does all the spawning. Every timer stops
 * while dialogs are shown or a conversation is queued. Once the boss is spawned, mine fields and
 * minor spawns stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseLevel1Manager : GenericLevelManager
{
    /// <summary>
    /// Seconds between mine fields. lastMissileSpawn counts down from this value and starts at 0,
    /// so the first mine field comes on the first unpaused frame while more than one wave is left.
    /// </summary>
    const float MISSILE_TIME = 16;
    float lastMissileSpawn= 0;
    /// <summary>
    /// The opening conversation is started directly rather than queued. Update still pauses through
    /// masterLevelManager.showingDialogs while it plays.
    /// </summary>
    new void Start()
    {
        base.Start();
        eventManager.StartConversation(new ConversationManager.Converastion(
                   new ConversationManager.ConversationLine[] {
                    new ConversationManager.ConversationLine("robo_name","robo_normal", "base_level_1_objective"), 
                    new ConversationManager.ConversationLine("oxelg_captain","boss5","base_level_1_xelg_start")})
           , false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);
    }
    
    void Awake()
    {
        Init();
        // Starts the minor-spawn timer at minorSpawnDelay instead of zero, so the first minor wave
        // comes sooner than a count up from zero would allow.
        lastMinorSpawn = minorSpawnDelay;
    }

    public void Update()
    {
        // Returning here freezes every timer below, so nothing spawns or counts down while a
        // dialog is open or a conversation waits in the queue.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
        {
            return;
        }
        
        // The boss branch raises bigUnits, which also stops this block once the boss is on its
        // way.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;
            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0;
                // Each major wave also pushes the minor-spawn timer back by one second.
                lastMinorSpawn -= 1;
                // The branches are tested in order, so at most one fires per tick. With
                // levelWaveAmount 10, the owl transport comes at wavesLeft 8 and the plot
                // transport at 5. With 4, both tests match at 2 and the owl branch wins, so the
                // plot conversation is skipped.
                if(wavesLeft == levelWaveAmount-2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                    wavesLeft--;
                }
                else if (wavesLeft == levelWaveAmount/2)
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                    eventManager.SchedulePlotConversation(masterLevelManager);
                    wavesLeft--;
                }
                else if (canSpawnStrongEnemies())
                {
                    wavesLeft--;
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            {
                                masterLevelManager.SpawnTortoises(2);
                                break;
                            }
                        case 1:
                            {
                                masterLevelManager.SpawnCarriers();
                                break;
                            }
                        default:
                            {
                                masterLevelManager.SpawnHunters();
                                break;
                            }
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }
        }

        if (!bossSpawned)
        {
            
            lastMissileSpawn -= Time.deltaTime;
            // While one or fewer waves remain, the countdown keeps falling below zero and no mine
            // field comes.
            if (lastMissileSpawn <= 0 && wavesLeft > 1)
            {
                lastMissileSpawn = MISSILE_TIME;
                masterLevelManager.SpawnMineField();

            }

            //Keep time slower when a miniboss is alive
            if (masterLevelManager.bigUnits > 0)
            {
                lastMinorSpawn += Time.deltaTime * 0.33f;
            }
            else
            {
                lastMinorSpawn += Time.deltaTime;
            }
            // Fires on the timer, or at once when small units drop to the limit, and both paths
            // reset the timer. With the 0.33 scaling, a 10 s delay lasts about 30 s while a big
            // unit lives.
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                lastMinorSpawn = 0;

            }
        }
    }
    
    private void SpawnAds()
    {
        // y shifts both lines by the same step: first arguments 30/45/60 and 210/225/240, always
        // 180 apart.
        int y = Random.Range(0, 3);
        masterLevelManager.SpawnFigherLine(30 + y * 15, 150, 4);
        masterLevelManager.SpawnFigherLine(210 + y * 15, 150, 4);
    }
    
    /// <summary>
    /// While a big unit lives, only the miniboss adds come. Otherwise three rows come two times in
    /// three; two rows come one time in three and add fighter lines two times in three, so 2/9
    /// overall.
    /// </summary>
    private void TriggerMinorSpawn()
    {
        
        if (masterLevelManager.bigUnits > 0)
        {
            SpawnMinibossAds();
            return;
        }
        int odds = UnityEngine.Random.Range(0, 3);
        if (odds > 0)
        {
            SpawnThreeRows();
        }
        else
        {
            SpawnTwoRows();
            odds = UnityEngine.Random.Range(0, 3);
            if (odds > 0)
            {
                SpawnAds();
            }
        }
    }

    public void SpawnMinibossAds()
    {
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                {
                    // Random.Range(1, 4) gives 1 to 3 followers, or 5 to 7 on INSANE. The next
                    // argument is an integer from 120 to 149.
                    masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                    UnityEngine.Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150),3, 0);
                    break;
                }
            case 1:
                {
                    masterLevelManager.SpawnTargetingEnemy(4,60, false);
                    break;
                }
            case 2:
                {
                    masterLevelManager.SpawnTurningFighters(false);
                    break;
                }
        }
    }
    
    private void SpawnGreaterRow(bool upper)
    {
        int rowtype = Random.Range(0, 2);
        switch(rowtype)
        {
            case 0:
                {
                    int amount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                    // The + amount*30 belongs only to the false branch. The upper side always
                    // passes 110, while the lower side gets 10 for 4 enemies or 130 for the INSANE
                    // 8.
                    masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -110 + amount*30,true);
                    break;
                }
            case 1:
                {
                    masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                    break;
                }
        }
    }
    private void SpawnMinorRowSides(bool upper)
    {
        // One time in three this sends two fixed fighter columns. Otherwise it sends 2 targeting
        // enemies (4 on INSANE), placed as in SpawnGreaterRow: the lower side gets -50 or 10.
        int row = Random.Range(0, 3);
        if (row == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                
                // For the upper side the third argument runs 113.33, 93.33, 73.33, 53.33, and the
                // lower side mirrors these below zero. The 430 loop starts 10 nearer the centre
                // (103.33, 83.33, 63.33), so the columns interleave.
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400,
                    upper ? 110f + 3.333333f - i * 20 : -110f - 3.333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));

            }
            for (int i= 0; i < 3; i++)
            {
                
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430,
                    upper ? 100f + 3.333333f - i * 20 : -100f - 3.333333f + i * 20, 80, Quaternion.Euler(0, 0, 90));

            }
        }
        else
        {
            int amount = 2 + (session.difficultyMode== Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
            masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110 : -110 + amount * 30, true);
        }
    }
    private void SpawnMinorRowCenter()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                {
                    // Gives 3 or 4 sine fighters, or 8 or 9 on INSANE. The last argument is an
                    // integer from 100 to 174.
                    masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE? 5 : 0), UnityEngine.Random.Range(100,175));

                    break;
                }
            case 1:
                {
                    masterLevelManager.SpawnTurningFighters(true);
       
                    break;
                }
        }
    }

    private void SpawnThreeRows()
    {
            SpawnMinorRowSides(true);
            SpawnMinorRowCenter();
            SpawnMinorRowSides(false);

    }

    private void SpawnTwoRows()
    {
        int type = Random.Range(0, 3);
        if (type == 0)
        {
            // Two path-follower groups mix both prefabs, 6 or 7 each (10 or 11 on INSANE), and
            // differ only in their last two arguments.
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 4,4);
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 5,5);
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }


    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("base_level_1_boss_approaching");
        // A realtime wait, so the five seconds ignore Time.timeScale. LevelEvents reads
        // spawnedBossReference for the defeat menu.
        yield return new WaitForSecondsRealtime(5f);
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(-200, -200), Quaternion.identity);
        spawnedBossReference.GetComponent<SpiderBoss>().Init(eventManager, masterLevelManager.BossDied);
    }
}
