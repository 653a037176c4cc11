/*
 * Drives the level with two timers that both freeze while dialogs show or a conversation is
 * scheduled. The major timer runs only while no big unit is alive and fires counted waves: an owl
 * transport, the halfway transport, meteor fields or rhinos, and last the boss. The minor timer
 * keeps lesser spawns coming until the boss is spawned. The halfway transport either drops the
 * priest rescue pickup or starts the plot conversation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// First level: timed major waves of meteor fields and rhinos, the priest's rescue at mid-level,
/// then the tortoise boss; minor spawns continue on their own timer until the boss is spawned.
/// </summary>
public class SpaceLevel1Manager : GenericLevelManager
{
    private void Start()
    {
        base.Start();
        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
        {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "space_level_1_objective", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_1_xelg_start", DialogBox.ActiveBgType.None)
        }));

        MusicHolder.instance.PlayRandomSoundtrack(4.0f);
    }

    private void Awake()
    {
        Init();
        // Starting the minor timer at minorSpawnDelay instead of zero brings the first minor spawn
        // forward by that much.
        lastMinorSpawn = minorSpawnDelay;
    }

    public void Update()
    {
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
        {
            return;
        }

        // Major waves advance only while bigUnits is zero, so each big unit must be gone before
        // the timer runs again, and they stop once wavesLeft has gone below zero.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0.0f;
                // Each major wave takes one second off the minor timer, which delays the next
                // minor spawn.
                lastMinorSpawn--;
                wavesLeft--;

                // These tests read wavesLeft after the decrement, and the first match wins. With
                // levelWaveAmount 10, the owl transport comes at 8 and the halfway transport at 5
                // (11 / 2 also gives 5). Where levelWaveAmount - 2 equals levelWaveAmount / 2, as
                // for 4, the owl branch takes that wave when the owl is unlocked and in the team,
                // and no halfway transport comes.
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {
                    // Until the priest is unlocked, the halfway transport drops the rescue pickup;
                    // afterwards it triggers the plot conversation.
                    if (Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.ALLIGATOR_PRIEST) == false)
                    {
                        // The callback gets the transport, so the pickup appears at the
                        // transport's last position.
                        masterLevelManager.SpawnTransport((GameObject transport) =>
                        {
                            var rewardBonuses = new GameObject[]
                            {
                                masterLevelManager.bonusHandler.CreateAllyPickup(0, transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) =>
                                {
                                    // Collecting the pickup raises the priest to UNLOCKED_BASIC,
                                    // so later runs of this halfway wave take the plot branch
                                    // instead.
                                    Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;

                                    eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                                    {
                                        new ConversationManager.ConversationLine("priest_name", "priest_normal", "priest_rescued_1", DialogBox.ActiveBgType.None),
                                        new ConversationManager.ConversationLine("priest_name", "priest_joy", "priest_rescued_2", DialogBox.ActiveBgType.None)
                                    }, true));

                                    return true;
                                })
                            };

                            StartCoroutine(masterLevelManager.MoveBonuses(rewardBonuses));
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
                    // Random.Range with ints excludes its upper bound, so this is an even choice
                    // between a meteor field and one or two rhinos.
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        masterLevelManager.SpawnMeteorField();
                    }
                    else
                    {
                        masterLevelManager.SpawnRhinos(UnityEngine.Random.Range(1, 3));
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    // bossSpawned and bigUnits are set before the five-second warning, so neither
                    // another major wave nor a minor spawn starts while the boss is on its way.
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }
        }

        if (!bossSpawned)
        {
            if (masterLevelManager.bigUnits > 0)
            {
                // With a big unit alive the minor timer runs at a third of its speed, so a 3 s
                // delay takes about 9.1 s.
                lastMinorSpawn += Time.deltaTime * 0.33f;
            }
            else
            {
                lastMinorSpawn += Time.deltaTime;
            }

            // The second test spawns at once, whatever the timer says, whenever the small-unit
            // count is at or below getSmallUnitAmountLimit().
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                lastMinorSpawn = 0.0f;
            }
        }
    }

    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("space_level_1_boss_approaching");

        // The wait is in real seconds, so a change to Time.timeScale does not lengthen the
        // warning.
        yield return new WaitForSecondsRealtime(5.0f);
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(120.0f, -200.0f), Quaternion.identity);
        spawnedBossReference.GetComponent<TortoiseBoss>().Init(eventManager, masterLevelManager.BossDied);
    }

    private void SpawnFighterLines()
    {
        int squadron = UnityEngine.Random.Range(0, 3);
        // The first arguments of the two calls always differ by 180; squadron 0, 1 or 2 shifts
        // both by 15, giving 30 and 210, 45 and 225, or 60 and 240.
        masterLevelManager.SpawnFigherLine(30 + squadron * 15, 150.0f, 4);
        masterLevelManager.SpawnFigherLine(210 + squadron * 15, 150.0f, 4);
    }

    private void SpawnMinorRowSides(bool upper)
    {
        // The second argument is 3 to 6 (6 to 9 on INSANE) and the third is 120 to 149; the last
        // two are 2 for the upper row and 3 for the lower.
        masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
            UnityEngine.Random.Range(3, 7) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 3 : 0), UnityEngine.Random.Range(120, 150), upper ? 2 : 3, upper ? 2 : 3);
    }

    private void SpawnMinorRowCenter()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                // The second argument is 3 or 4 (8 or 9 on INSANE) and the third is 100 to 174.
                masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 5 : 0), UnityEngine.Random.Range(100, 175), 0);
                break;

            case 1:
                // The argument is 8 to 13, doubled on INSANE to 16 to 26.
                masterLevelManager.SpawnFighterWave(UnityEngine.Random.Range(8, 14) * ((session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) ? 2 : 1));
                break;
        }
    }

    private void TriggerMinorSpawn()
    {
        // While a big unit is alive, only fighter lines come.
        if (masterLevelManager.bigUnits > 0)
        {
            SpawnFighterLines();
            return;
        }

        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);

        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            masterLevelManager.SpawnMines(6);
        }
    }
}
