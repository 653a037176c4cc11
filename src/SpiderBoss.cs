/*
 * Runs a spider boss in two phases. While any eye is alive it spawns fighters every 4 s; once
 * every eye is gone it swaps weapons, exposes the pilot's collider, spawns fighters every 2 s and
 * charges forward on a repeating timer. Update calls GameStates each frame, which reads curState
 * and starts or cancels the InvokeRepeating timers, with spawnedFigher ensuring the fighter timer
 * starts only once per phase. Eye and pilot deaths arrive through Damageable callbacks registered
 * in Init. The pilot's death stops all timers and coroutines and runs a six-second shrinking,
 * exploding sequence, which calls the level's callback and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SpiderBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();

    public enum BossState
    {
        STAGE1,
        STAGE2,
        DEAD
    }

    public float SPIDER_CHARGE_INTERVAL = 8f;
    public float SPIDER_CHARGE_TIME = 2f;
    public float SPIDER_WAIT_TIME = 1f;
    public float SPIDER_RETURN_TIME = 2f;
    public float SPIDER_CHARGE_LENGTH = 300f;

    private LevelEvents lEvents;

    private BossDeathCallback bossDeathCallback;

    private Damageable damageable;
    private SpriteRenderer sr;
    private Collider2D bossColider;

    public GameObject spiderEyes;
    public GameObject Stage1Weapons;
    public GameObject Stage2Weapons;
    public GameObject fighterPrefab;

    public Damageable[] eyes;
    public GameObject pilot;
    public GameObject[] legSparks;

    public Damageable mainDamageableForStats;

    /// <summary>
    /// Set from eyes.Length in Init and lowered by one per eye death; reaching zero moves the boss
    /// to stage two.
    /// </summary>
    public int activeEyes;

    /// <summary>
    /// Guards the InvokeRepeating calls in GameStates, which runs every frame. It is cleared on the
    /// stage change so stage two can start its own faster timer.
    /// </summary>
    bool spawnedFigher = false;

    public BossState curState;

    const float APPEAR_TIME = 2f;
    public AudioClip spiderChargeClip;
    public AudioClip forwardChargeClip;

    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        activeEyes = eyes.Length;

        lEvents = _lEvents;
        curState = BossState.STAGE1;
        sr = GetComponent<SpriteRenderer>();
        StartCoroutine(Appear());

        bossDeathCallback = _bossDeathCallback;
        mainDamageableForStats.Init();
        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i].Init();
            eyes[i].deathCallbacks.Add(SpiderEyeDeath);
        }

        Stage1Weapons.SetActive(true);
        Stage2Weapons.SetActive(false);
        pilot.GetComponent<Damageable>().Init();
        pilot.GetComponent<Damageable>().deathCallbacks.Add(SpiderBossDeath);
        // The pilot cannot be hit until stage two enables this collider.
        pilot.GetComponent<Collider2D>().enabled = false;
    }

    public IEnumerator Appear()
    {
        Vector3 basePosition = new Vector3(450f, 0, 0);
        Vector3 targetPosition = new Vector3(200f, 0, 0);

        // The dialog shows at the start of the 2 s slide from x = 450 to x = 200, not after it.
        lEvents.db.Show("boss7", "oxelg_captain", "base_level_1_boss_appeared");

        float t = 0;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }
    }

    void SpiderEyeDeath(GameObject eye)
    {
        if (mainDamageableForStats != null)
        {
            mainDamageableForStats.TakeDamage(1, true, true);
        }

        for (int i = 0; i < eyes.Length; i++)
        {
            // The dying eye is matched by GameObject; only a match hides the eye, spawns a fighter
            // and lowers activeEyes.
            if (eyes[i].gameObject == eye)
            {
                eye.SetActive(false);
                var blob = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, eye.transform.position, UIUtil.RandomAngle());
                blob.transform.localScale = new Vector3(0.25f, 0.25f);

                SpawnFighers();
                activeEyes--;
            }
        }
    }

    void SpiderBossDeath(GameObject boss)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_7_DEAD);

        // InvokeRepeating by name, so the method name strings must match exactly.
        CancelInvoke("SpawnFighers");
        CancelInvoke("Charge");
        // A charge already under way stops too, so the dying boss stays where it is.
        StopAllCoroutines();

        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                                                                       {
                                                                           new ConversationManager.ConversationLine("oxelg_captain",
                                                                                                                    "boss7",
                                                                                                                    "base_level_1_boss_destroyed",
                                                                                                                    DialogBox.ActiveBgType.Dying),
                                                                           lEvents.GetRandomBossDefeatedLine()
                                                                       }),
                                       false);

        // Started after StopAllCoroutines above, so the death sequence is not cancelled along with
        // the charge.
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // DEAD makes GameStates hide the pilot and the stage-two weapons, cancel fighter spawns
        // and switch off the first eight leg sparks, every frame from now on.
        curState = BossState.DEAD;

        foreach (var c in GetComponentsInChildren<UbhShotCtrl>())
        {
            c.enabled = false;
        }

        float t = 0; float lastExpl = 0;

        EffectDirector.activeDirector.camera.Shake(8f, 2f, true);

        while (t < 6)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Over 6 s the boss shrinks from 1 to 0.8 scale, and the explosions, one every 0.25 s
            // and about 24 in all, shrink from 1 to 0.8.
            var mul = 1 - (t / 6) * 0.2f;
            transform.localScale = new Vector3(mul, mul);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                mul = t / 6;
                explosion.transform.localScale = new Vector3(1 - 0.2f * mul, 1 - 0.2f * mul);
            }

            yield return null;
        }

        if (bossDeathCallback != null)
        {
            // The level callback runs before the final 4x explosion and Destroy.
            bossDeathCallback();
        }

        var end = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
        end.transform.localScale = Vector3.one * 4f;

        Destroy(gameObject);
    }

    private void GameStates()
    {
        switch (curState)
        {
            case BossState.STAGE1:
                if (!spawnedFigher)
                {
                    InvokeRepeating("SpawnFighers", 5f, 4f);
                    spawnedFigher = true;
                }

                if (activeEyes == 0)
                {
                    // The fighter timer is cancelled and the flag cleared so that the STAGE2
                    // branch on the next frame starts a 2 s timer. The first charge comes 3 s
                    // after the switch, then one every SPIDER_CHARGE_INTERVAL.
                    CancelInvoke("SpawnFighers");
                    spawnedFigher = false;
                    curState = BossState.STAGE2;
                    InvokeRepeating("Charge", 3f, SPIDER_CHARGE_INTERVAL);
                }

                break;
            case BossState.STAGE2:
                // Runs every frame in stage two; the calls repeat the same settings, so the swap
                // takes hold on the first frame after the switch.
                Stage1Weapons.SetActive(false);
                Stage2Weapons.SetActive(true);
                pilot.GetComponent<Collider2D>().enabled = true;

                if (!spawnedFigher)
                {
                    InvokeRepeating("SpawnFighers", 5f, 2f);
                    spawnedFigher = true;
                }

                break;
            case BossState.DEAD:
                pilot.SetActive(false);
                CancelInvoke("SpawnFighers");
                Stage2Weapons.SetActive(false);
                // legSparks must hold at least eight entries for this loop.
                for (int i = 0; i < 8; i++)
                {
                    legSparks[i].SetActive(false);
                }


                break;
        }
    }

    private void SpawnFighers()
    {
        // Fighters appear at x = 430 with a random y between -85 and 85, turned 90 degrees; the
        // second argument to Init works out to about 233.3.
        var fighter = IxnenexPoolManager.Create(fighterPrefab, new Vector3(466 - 36, UnityEngine.Random.Range(-85f, 85f), 0), Quaternion.Euler(0, 0, 90));

        fighter.GetComponent<TargetingEnemy>().Init(-1, 7f * 500 / 15f, 140, MasterLevelManager.activeManager.playerShips, true);

        MasterLevelManager.InitSpawnedEnemy(fighter);
    }

    private void Update()
    {
        GameStates();
    }

    /// <summary>
    /// Backs 20 units to the right over 0.5 s, waits 1.5 s, lunges SPIDER_CHARGE_LENGTH to the left
    /// over SPIDER_CHARGE_TIME, waits SPIDER_WAIT_TIME, then glides back over SPIDER_RETURN_TIME.
    /// With the defaults, a start at local x 200 goes to 220, then -80, then back. That takes 7 s
    /// in all, less than the 8 s between charges.
    /// </summary>
    private IEnumerator ForwardCharge()
    {
        var initialPos = transform.localPosition;
        var chargePos = transform.localPosition + new Vector3(20, 0, 0);

        MusicHandler.currentHandler.PlayAudio(spiderChargeClip);

        float t = 0;
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(initialPos, chargePos, Mathf.SmoothStep(0, 1, t / 0.5f));
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        //Lash forward!
        var finalPos = transform.localPosition - new Vector3(SPIDER_CHARGE_LENGTH, 0, 0);

        MusicHandler.currentHandler.PlayAudio(forwardChargeClip);

        t = 0;
        while (t < SPIDER_CHARGE_TIME)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(chargePos, finalPos, Mathf.SmoothStep(0, 1, t / SPIDER_CHARGE_TIME));
            yield return null;
        }

        yield return new WaitForSeconds(SPIDER_WAIT_TIME);

        t = 0;
        while (t < SPIDER_RETURN_TIME)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(finalPos, initialPos, Mathf.SmoothStep(0, 1, t / SPIDER_RETURN_TIME));
            yield return null;
        }
    }

    /// <summary>
    /// Called by name through InvokeRepeating from GameStates.
    /// </summary>
    public void Charge()
    {
        StartCoroutine(ForwardCharge());
    }
}
