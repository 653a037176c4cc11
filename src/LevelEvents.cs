/*
 * Runs a level's player and ally deaths, its story conversations, boss warnings and the defeat
 * menu. A death removes the ship from MasterLevelManager and Session, shows a death dialog or
 * waits silently, then explodes and hides the ship; the musicFaded flag keeps music fades from
 * stacking. Conversations are either started directly or queued. Update starts the queue head when
 * the manager allows, and advanceDialogs steps through its lines via DialogBox callbacks. When
 * livingPlayers hits zero and the last death dialog has closed, Update shows the defeat menu and
 * saves the session.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEvents : MonoBehaviour
{
    public delegate void FocusDoneCallback();
    public AutoFadeOut autoFade;
    public DialogBox db;

    public MasterLevelManager manager;
    /// <summary>
    /// Set from the session's player count in Awake and lowered by PlayerDied. At zero it blocks
    /// conversations and ally deaths and opens the defeat path in Update.
    /// </summary>
    public int livingPlayers=1;
    public WarningPanel wPanel;

    public AudioClip friendlyDeathSound;
    public AudioClip finalizedDeathSound;
    public AudioClip engineSound;
    public AudioClip alarm;
    /// <summary>
    /// Indexed by player number. SchedulePlotConversation skips the allies of players marked here.
    /// </summary>
    public bool[] playerDied;
    
    
    public Camera gameCamera;

    /// <summary>
    /// Starts true when settings skip death animations, so the defeat menu does not wait for a
    /// death dialog. Otherwise it is set by the last player's dialog callback.
    /// </summary>
    public bool deathAnimDone;
    
    private ConversationManager.Converastion activeConversation= null;
    /// <summary>
    /// Index of the next line of activeConversation; advanceDialogs raises it after each line.
    /// </summary>
    private int conversationIndex;
    /// <summary>
    /// A first-in, first-out queue. The head stays listed while it plays and is removed after its
    /// last line, so conversationScheduled() stays true until then.
    /// </summary>
    private List<ConversationManager.Converastion> scheduledConversations = new List<ConversationManager.Converastion>();

    
    public DefeatMenu dMenu;

    private int deadEnemies = 0;

    public void OnEnemyDeath(GameObject deadObject)
    {
        // Counts enemy deaths and goes back to zero on the 25th.
        deadEnemies++;
        if (deadEnemies == 25)
        {
            deadEnemies = 0;
        }
    }

    private void Awake()
    {
        livingPlayers = Session.getInstance().currentPlayerAmount;
        deathAnimDone = Session.getInstance().settings.skipDeathAnim;
        playerDied = new bool[livingPlayers];
        for (int i = 0; i < livingPlayers; i++)
        {
            playerDied[i] = false;
        }
    }

    const float CAMERA_FOCUS_TIME = 1.3f;
    public IEnumerator FocusCamera(GameObject target, FocusDoneCallback fdCb)
    {
        float timer = 0;

        // The start position is fixed once. The end is re-read each frame from the target, keeping
        // the camera's z, so a moving target is followed.
        Vector3 initialCameraPos = gameCamera.transform.position;

        while (timer < CAMERA_FOCUS_TIME)
        {
            Vector3 finalCameraPos= new Vector3(target.transform.position.x, target.transform.position.y, initialCameraPos.z);
            // Progress uses Time.deltaTime, so the focus halts while Time.timeScale is 0.
            timer += Time.deltaTime;
            gameCamera.transform.position = Vector3.Lerp(initialCameraPos, finalCameraPos, Mathf.SmoothStep(0, 1, timer / CAMERA_FOCUS_TIME));
            // Mathf.SmoothStep clamps its t, so the last frame lands exactly on the target and on
            // size 45 even when timer passes 1.3.
            gameCamera.orthographicSize = Mathf.SmoothStep(150, 45, timer/CAMERA_FOCUS_TIME);
            yield return null;
        }
            

        if (fdCb != null)
            fdCb();
    }

    private void HandleDeath(GameObject deadObject)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
        MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1, 1, 2, true);
        // The coroutine runs on this component, not on the dead object, so deactivating the object
        // next does not stop the wave.
        StartCoroutine(ExplosiveWave(deadObject, false));
        deadObject.gameObject.SetActive(false);
    }
    private IEnumerator SilentDeath(GameObject deadObject)
    {
        // A scaled-time wait stands in for the death dialog before the same explosion and hide.
        yield return new WaitForSeconds(3);
        HandleDeath(deadObject);
    }



    /// <summary>
    ///  Show the death sequence of an ally, done by hiding the destroyed object
    /// </summary>
    public void AllyDied(GameObject deadObject, AllyDescriptor.AType aType)
    {
        // Random.Range(1, 3) with ints gives 1 or 2 for the audio suffix. Types without a case
        // leave all three keys empty.
        if(livingPlayers > 0)
        {
            string deathScript = "";
            string deathAudio = "";
            string deathName = "";

            switch (aType)
            {
                case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                    {
                        deathAudio = "priest_death_" + Random.Range(1, 3);
                        deathScript = "priest_dead";
                        deathName = "priest_name";
                        break;
                    }
                case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                    {
                        deathAudio = "snake_death_" + Random.Range(1, 3);
                        deathScript = "snake_dead";
                        deathName = "snake_name";
                        break;
                    }
                case AllyDescriptor.AType.HUMAN_VETERAN:
                    {
                        deathAudio = "veteran_death_" + Random.Range(1, 3);
                        deathScript = "veteran_dead";
                        deathName = "veteran_name";
                        break;
                    }
                case AllyDescriptor.AType.OXELG_SAMURAI:
                    {
                        deathAudio = "samurai_death_" + Random.Range(1, 3);
                        deathScript = "samurai_dead";
                        deathName = "samurai_name";
                        break;
                    }
                case AllyDescriptor.AType.OWL_BRUTE:
                    {
                        deathAudio = "owl_death_" + Random.Range(1, 3);
                        deathScript = "owl_dead";
                        deathName = "owl_name";
                        break;
                    }
                case AllyDescriptor.AType.UNKILLABLE_GIRL:
                    {
                        deathAudio = "girl_death_" + Random.Range(1, 3);
                        deathScript = "girl_joy";
                        deathName = "girl_name";
                        break;
                    }
            }
            // The ally is removed from the level manager and the session before any animation,
            // using the player number from its ShipVisuals.
            manager.RemoveFriendly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, deadObject.GetComponent<Damageable>());
            Session.getInstance().RemoveAlly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, aType);
            if (Session.getInstance().settings.skipDeathAnim)
            {
                StartCoroutine(SilentDeath(deadObject));
            }
            else
            {
                // The keys go in the order advanceDialogs uses for portrait, header and language
                // key. HandleDeath runs when the dialog closes.
                db.Show(deathScript, deathName, deathAudio, () => HandleDeath(deadObject), Session.getInstance().settings.dialogueSlowdown, 1, DialogBox.ActiveBgType.Dying);
            }
            StartCoroutine(DeathSoundPlay());
            // Only the first death in a fade cycle fades the music. ReturnMusicToNormal clears the
            // flag after a 4 s wait and a 4 s fade-in, so deaths in that 8 s window leave the
            // music alone.
            if (!musicFaded)
            {
                musicFaded = true;
                StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource));
                StartCoroutine(ReturnMusicToNormal(4, 4));
            }
        }
    }
    private IEnumerator DeathSoundPlay()
    {
        yield return new WaitForSeconds(0.2f);
        MusicHandler.currentHandler.PlayAudio(friendlyDeathSound, 1, 1, 2, true);

    }
    private IEnumerator ReturnMusicToNormal(float waittime, float fadeInTime)
    {
        yield return new WaitForSeconds(waittime);
        StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fadeInTime));
        yield return new WaitForSeconds(fadeInTime);
        musicFaded = false;
    }

    public void PlayerDied(GameObject deadObject)
    {
        int pNum= deadObject.GetComponent<ShipVisuals>().sc.playerNum;
        // FinalDeathStep runs before livingPlayers drops, but its callback reads livingPlayers
        // only when the dialog closes, by which time it has been lowered.
        FinalDeathStep(deadObject, pNum);
        manager.RemoveAllAllies(pNum);
        playerDied[pNum] = true;
        livingPlayers--;

        if (livingPlayers <= 0)
        {
            StartCoroutine(FocusCamera(deadObject, () =>
            {
                return;
            })); 
        }
    }
    
    /// <summary>
    /// This schedules a single conversation between 2 allies in level events to trigger a conversation between 2 allies
    /// </summary>
    public void SchedulePlotConversation(MasterLevelManager mlm)
    {
        List<AllyDescriptor.AType> options= new List<AllyDescriptor.AType>();
        // PLAYER is always present, so a conversation needs at least one distinct ally type held
        // by a living player and carrying AllyDeathHandler.
        options.Add(AllyDescriptor.AType.PLAYER);


        for (int i = 0; i < Session.getInstance().currentPlayerAmount; i++) {
            if (playerDied[i] == false) {
                for (int j = 0; j < mlm.allies[i].Count; j++) {
                    AllyDeathHandler allyDescriptor = mlm.allies[i][j].GetComponent<AllyDeathHandler>();
                    if (allyDescriptor != null) {
                        if (!options.Contains(allyDescriptor.allyType))
                        {
                            options.Add(allyDescriptor.allyType);
                        }
                    }
                }

            }
        }

        if (options.Count > 1)
        {
            Debug.Log("Shuffled ally list" + options.Count);
            UIUtil.ShuffleList(ref options);

            ConversationManager.Converastion selectedConversation = null;
            AllyDescriptor.AType allyOne = AllyDescriptor.AType.NONE;
            AllyDescriptor.AType allyTwo = AllyDescriptor.AType.NONE;
            // Tries each pair i < j of the shuffled list and stops at the first pair with a
            // progression conversation for its current allyProgress value.
            for (int i = 0; i < options.Count-1 && selectedConversation == null; i++)
            {
                for (int j = i + 1; j < options.Count && selectedConversation == null; j++)
                {
                    allyOne = options[i];
                    allyTwo= options[j];
                    selectedConversation = ConversationManager.getInstance().getCharProgressionConversation(allyOne, allyTwo, Session.getInstance().allyProgress[(int)allyOne][(int)allyTwo]);
                    
                }
            }

            if (selectedConversation == null)
            {
                Debug.Log("No conversation found");
                // allyOne comes from the first half of the list and allyTwo from the second, which
                // never overlap: with 3 options allyOne is index 0 and allyTwo is 1 or 2. Banter
                // does not advance the relationship.
                allyOne = options[UnityEngine.Random.Range(0, options.Count/2)];
                allyTwo = options[UnityEngine.Random.Range(options.Count / 2, options.Count)];
                selectedConversation = ConversationManager.getInstance().getCharacterBanter(allyOne, allyTwo);
            }
            else if (!Session.getInstance().settings.skipPlotConversations)
            {
                // The lambda captures allyOne and allyTwo, which are not changed after the match,
                // so the matched pair advances when the conversation ends.
                selectedConversation.postCallback = new ConversationManager.PostConvoCallback(() =>
                {
                    Session.getInstance().advanceAllyRelationships(allyOne, allyTwo);
                });


            }
            else
            {
                // With plot conversations skipped, the relationship still advances at once and
                // nothing is scheduled below.
                Session.getInstance().advanceAllyRelationships(allyOne, allyTwo);
            }
            if (selectedConversation!= null)
            {
                if (!Session.getInstance().settings.skipPlotConversations)
                {
                    ScheduleConversation(selectedConversation);
                }
                
            }
        }
        
    }

    public void FinalDeathStep(GameObject deadObject, int pnum)
    {
        StartCoroutine(DeathSoundPlay());
        // Player 0 gets the robo keys and any other player the p2 keys.
        db.Show(pnum==0 ? "robo_dead" : "p2_dead", pnum == 0 ? "robo_name" : "p2_name", pnum == 0 ? "robo_death_1" : "p2_death", () =>
        {
            IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle())
            ;
            MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1, 1, 2, true);
            StartCoroutine(ExplosiveWave(deadObject,true));
            deadObject.gameObject.SetActive(false);
            // Setting Time.timeScale to 0 freezes play, but ExplosiveWave waits in realtime, so
            // its three explosions still finish.
            if(this.livingPlayers <= 0)
            {
                deathAnimDone = true;
                Time.timeScale = 0;
                autoFade.gameObject.SetActive(true);
            }
            
        }, Session.getInstance().settings.dialogueSlowdown, 1, DialogBox.ActiveBgType.Dying);
        if (!musicFaded)
        {
            musicFaded = true;
            StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 3));
            StartCoroutine(ReturnMusicToNormal(4, 4));
        }


    }

    public IEnumerator ExplosiveWave(GameObject center, bool playerDeath)
    {
        // Makes three explosions 0.15 s apart, each 15 units above the centre's current position,
        // scaled to its x scale but never below 0.5.
        int explosionAmount = 3;
        while(explosionAmount > 0)
        {
            Vector3 explosionSpawnPos = center.transform.position + Vector3.up * 15;
            IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, explosionSpawnPos, UIUtil.RandomAngle()).transform.localScale =
                Vector3.one* Mathf.Max(0.5f,center.transform.localScale.x);
            explosionAmount--;
            yield return new WaitForSecondsRealtime(0.15f);
        }
    }
    bool musicFaded;
    
    void Start()
    {
        // Replaces any inspector value with the MasterLevelManager on this GameObject.
        manager = this.GetComponent<MasterLevelManager>();
    }

    /// <summary>
    /// Unityn automaattiset metodit
    /// </summary>
    void Update()
    {
        // The dMenu.isActiveAndEnabled check keeps this from repeating once the menu shows.
        if (livingPlayers <= 0 && deathAnimDone && !dMenu.isActiveAndEnabled)
        {
            UbhSingletonMonoBehavior<UbhObjectPool>.instance.turnedOn = false;
            if (manager.activeLevel.bossSpawned)
            {
                // Progress is the boss damage dealt when the boss exists, and 1 with the boss1
                // portrait if its reference is gone.
                if (manager.activeLevel.spawnedBossReference != null)
                    dMenu.Show(manager.activeLevel.bossSpawned, manager.activeLevel.spawnedBossReference.GetComponent<SpriteRenderer>().sprite, 1 - manager.activeLevel.spawnedBossReference.GetComponent<Damageable>().getHpPercentage());
                else
                {

                    dMenu.Show(false, db.getPortrait("boss1"), 1);
                }
            }
            else
                dMenu.Show(false, db.getPortrait("boss1"), 1-((float)manager.activeLevel.wavesLeft / manager.activeLevel.levelWaveAmount));
            Session.getInstance().Save(true);

        }
        if (manager.canStartConversation() && scheduledConversations.Count> 0 && !manager.showingDialogs)
        {
            // The head starts with fromScheduled true so advanceDialogs removes it at the end.
            // showingDialogs stays set throughout, so the head is not restarted each frame.
            StartConversation(scheduledConversations[0], true);

        }
    }

    public void ScheduleConversation(ConversationManager.Converastion conversation)
    {
        scheduledConversations.Add(conversation);
    }

    public bool conversationScheduled()
    {
        return scheduledConversations.Count > 0;
    }

    public void StartConversation(ConversationManager.Converastion newConversation, bool fromScheduled=false)
    {

        if (livingPlayers > 0)
        {
            manager.showingDialogs = true;
            activeConversation = newConversation;
            // An empty language falls back to "en" before the first line is shown.
            if(TranslationHandler.getInstance().language == string.Empty)
            {
                TranslationHandler.getInstance().SetLanguage("en");
            }
            conversationIndex = 0;
            advanceDialogs(fromScheduled);
        }
    }

    internal void WarnAboutBoss(string bossline)
    {
        wPanel.Show(4);
        PlayAlarm();
        // No callback is passed, so nothing follows when this line closes.
        db.Show("robo_normal", "robo_name", bossline, null);
    }
    
    public void advanceDialogs(bool fromScheduled)
    {
        if (conversationIndex < activeConversation.lines.Count)
        {
            // Each line's close callback re-enters this method. Slowdown needs both the
            // conversation's flag and the setting.
            db.Show(activeConversation.lines[conversationIndex].portrait_name, activeConversation.lines[conversationIndex].header, activeConversation.lines[conversationIndex].language_key, () => { advanceDialogs(fromScheduled); }, activeConversation.slowDown && Session.getInstance().settings.dialogueSlowdown, 1, activeConversation.lines[conversationIndex].bgType, activeConversation.semiTransparent);
        }
        else
        {

            manager.showingDialogs = false;
            if (fromScheduled)
            {

                // Only a queued conversation removes the queue head, so a directly started one
                // leaves the queue alone.
                scheduledConversations.RemoveAt(0);
            }
            if (activeConversation.postCallback != null)
            {
                activeConversation.postCallback();
            }
        }
        // The increment comes after db.Show, so a callback fired once the box closes re-enters
        // with the next line's index.
        conversationIndex++;

    }

    public ConversationManager.ConversationLine GetRandomBossDefeatedLine()
    {
        List<ConversationManager.ConversationLine> lines = new List<ConversationManager.ConversationLine>();
        lines.Add(new ConversationManager.ConversationLine("robo_name", "robo_joy", "robo_boss_finisher_1"));
        // The robo line is always a candidate, and each ally of each player adds one more, so a
        // type held by two players is twice as likely.
        for(int i = 0; i < manager.session.currentPlayerAmount; i++)
        {
            for(int j = 0; j < manager.session.players[i].currentAllies.Count;j++)
            {
                switch (manager.session.players[i].currentAllies[j])
                {
                    case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                        {
                            lines.Add(new ConversationManager.ConversationLine("priest_name", "priest_angry", "priest_boss_finisher_1"));
                            break;
                        }
                    case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                        {
                            lines.Add(new ConversationManager.ConversationLine("snake_name", "snake_joy", "snake_boss_finisher_1"));
                            break;
                        }
                    case AllyDescriptor.AType.HUMAN_VETERAN:
                        {
                            lines.Add(new ConversationManager.ConversationLine("veteran_name", "veteran_joy", "veteran_boss_finisher_1"));
                            break;
                        }
                    case AllyDescriptor.AType.OXELG_SAMURAI:
                        {
                            lines.Add(new ConversationManager.ConversationLine("samurai_name", "samurai_angry", "samurai_boss_finisher_1"));
                            break;
                        }
                    case AllyDescriptor.AType.OWL_BRUTE:
                        {
                            lines.Add(new ConversationManager.ConversationLine("owl_name", "owl_angry", "owl_boss_finisher_1"));
                            break;
                        }
                    case AllyDescriptor.AType.UNKILLABLE_GIRL:
                        {
                            lines.Add(new ConversationManager.ConversationLine("girl_name", "girl_joy", "girl_boss_finisher_1"));
                            break;
                        }

                }
            }
        }
        return lines[Random.Range(0, lines.Count)];
    }
    public void hideDialogs()
    {
        db.CloseWindowInstantly();
    }

    internal void PlayAlarm()
    {
        StartCoroutine(Alarm());
    }

    public IEnumerator Alarm()
    {
        // Eight plays 0.5 s apart in scaled time, about 4 s in all.
        for (int i = 0; i < 8; i++)
        {
            MusicHandler.currentHandler.PlayAudio(alarm, 0.9f, 1f, 2f, true);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
