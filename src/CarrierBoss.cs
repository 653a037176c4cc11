/*
 * Runs a boss that rises into view, then sweeps back and forth along a diagonal while it launches
 * fighter waves, releases ad craft through a gate, opens rocket doors and, below half health,
 * fires broadsider volleys. Init must come first: it starts Appear, which builds the turn
 * rotations and switches the stage to Movement, and only then do Update's movement and spawn
 * branches run. SpawnAd pauses the sweep through the shared moving flag. BossDeath, registered as
 * a death callback, stops every coroutine and starts BossDeathProcess, which shrinks the ship,
 * invokes the caller's callback and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarrierBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();
    /// <summary>
    /// Update sweeps and spawns only in Movement; Appear leaves Appearance for Movement, and
    /// BossDeathProcess sets Dead, which stops those branches.
    /// </summary>
    private enum Stage
    {
        Appearance   = 0,
        Movement     = 1,
        Dead     = 2,
    }

    public GameObject exhaust;
    /// <summary>
    /// Update switches these on every ROCKET_DOOR_TIME seconds during Movement; only BossDeath
    /// switches them off.
    /// </summary>
    public GameObject[] rocketDoorsLeft;
    public GameObject[] rocketDoorsRight;
    public GameObject fighterPrefab;
    public SpriteRenderer sr;
    private Stage stage;
    private const float TURN_SPEED = 30f;
    private const float MOVEMENT_SPEED = 50f;


     // Damageable component attached to this object.
    [HideInInspector]
    public Damageable damageable;

    private LevelEvents lEvents;

    float stageTime = 0f;

    BossDeathCallback bossDeathCallback;

    const float ROCKET_DOOR_TIME = 4f;
    const float FIGHTER_SPAWN_DELAY = 4f;
    const float LAST_BROADISDER_DELAY = 8f;
    const float AD_SPAWN_DELAY = 10f;

    /// <summary>
    /// Counts down from zero, so the first fighter wave spawns on the first Movement frame.
    /// </summary>
    float lastFighterSpawn = 0f;
    float lastAdSpawn = 0f;
    float lastBroadsider = LAST_BROADISDER_DELAY;
    /// <summary>
    /// SpawnAd clears this while an ad is launched; while it is false, moveTime stops and the
    /// direction cannot flip, so the boss holds its place.
    /// </summary>
    bool moving = true;
    float lastExplosion = 0f;
    float lastRocketDoorOpen = 0f;
    public GameObject[] broadSiders;
    public GameObject shuriken;

    public GameObject carrierAd;
    public GameObject carrierGate;
    private float moveTime = 0f;

    /// <summary>
    /// True means heading from rightMostPosition toward leftMostPosition; Appear sets it, so the
    /// first sweep goes left.
    /// </summary>
    private bool movingForward =false;
    private const float APPEAR_TIME = 4f;

    /// <summary>
    /// Seconds per one-way sweep; Update flips direction once moveTime reaches this value minus
    /// 0.05.
    /// </summary>
    public float FULL_MOVEMENT_CYCLE = 8f;
    public float rightmostRotationEuler = 0f;
    public float leftMostRotationEuler = 90f;

    /// <summary>
    /// Appear also ends at rightMostPosition, so the first Movement frame starts where the entry
    /// left off.
    /// </summary>
    private Vector3 rightMostPosition = new Vector3(240, -100);
    private Vector3 leftMostPosition = new Vector3(-180, 150);
    /// <summary>
    /// Built from the two Euler fields in Appear, before Movement reads them.
    /// </summary>
    private Quaternion leftmostRotation;
    private Quaternion rightmostRotation;

    float lifeTime = 0f;

    /// <summary>
    /// Update reads damageable every frame in every stage, so this must run before the first
    /// Update.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        // The first ad waits a full AD_SPAWN_DELAY (10 s) of Movement, because this countdown only
        // runs in that stage.
        lastAdSpawn = AD_SPAWN_DELAY;
        lifeTime = 0;   
        this.lEvents = _lEvents;
        stage = Stage.Appearance;

        // Appear runs at once up to its first yield, so its rocket-door offset and rotations are
        // set before Init returns.
        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();

        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            damageable.AdjustHp(MOVEMENT_SPEED);
        }

        if (Session.getInstance().currentPlayerAmount > 1)
        {
            // This runs after the INSANE branch, so half of the already adjusted hp is passed.
            damageable.AdjustHp( damageable.getHp() / 2);
        }

        sr = GetComponent<SpriteRenderer>();

        bossDeathCallback = _bossDeathCallback;
        // BossDeath is reached only through this death callback.
        damageable.deathCallbacks.Add(BossDeath);
    }



    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Shows each broadsider in array order for 0.5 s, one at a time, so a volley of n entries
    /// lasts n × 0.5 s.
    /// </summary>
    IEnumerator FireBroadsiders()
    {
        for (int i = 0; i < broadSiders.Length; i++)
        {
            broadSiders[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            broadSiders[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Launches one ad in three half-second phases: the gate slides down MOVEMENT_SPEED × 0.5 = 25
    /// units while the exhaust shrinks, the ad is pushed out from the carrier, and then the exhaust
    /// is restored and the gate slides back up.
    /// </summary>
    IEnumerator SpawnAd()
    {

        var initialPos = carrierGate.transform.position;
        // Stops moveTime in Update, so the boss holds its place for the roughly 1.5 s this routine
        // takes.
        moving = false;
        // Saved so the exhaust goes back to whatever scale the sweep had given it.
        Vector3 prevScale = exhaust.transform.localScale;
        StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one * 0.2f, 0.4f));

        float t = 0f;

        while (t < 0.5f)
        {
            t += Time.deltaTime;
            carrierGate.transform.Translate(0, MOVEMENT_SPEED * -1 * Time.deltaTime, 0);
            yield return null;
        }

        // Rotated 90 degrees from the carrier's heading, so the push along the ad's up axis sends
        // it out at right angles to the carrier's up axis.
        GameObject newAd = IxnenexPoolManager.Create(carrierAd, transform.position, Quaternion.Euler(0f, 0f, transform.rotation.eulerAngles.z + 90f));
        t = 0f;

        while (t < 0.5f)
        {
            t += Time.deltaTime;
            // deltaTime is capped at 0.5 s, so a single long frame moves the ad at most 60 units.
            newAd.transform.Translate(Vector3.up * Mathf.Min(Time.deltaTime, 0.5f)*120f);
            yield return null;
        }

        StartCoroutine(UIUtil.Rescale(exhaust, prevScale, 0.49f));

        t = 0f;

        while (t < 0.5f)
        {
            t += Time.deltaTime;
            carrierGate.transform.Translate(0, MOVEMENT_SPEED * Time.deltaTime, 0);
            yield return null;
        }

        // Uneven frame times make the down and up slides differ, so the gate is snapped back to
        // its saved position.
        carrierGate.transform.position = initialPos;

        moving = true;
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;
        // Counts in every stage, including the entry, so the negative start set by Appear absorbs
        // the entry time.
        lastRocketDoorOpen += Time.deltaTime;

        if (stage == Stage.Movement)
        {
            if (moving)
            {
                moveTime += Time.deltaTime;
            }

            // Raw fraction of the sweep, which SmoothStep clamps to 0..1 and eases at both ends;
            // for example, moveTime 2 of 8 gives 0.25, eased to 0.156 going forward or 0.844 going
            // back.
            float progress = (moveTime) / FULL_MOVEMENT_CYCLE;

            if (movingForward)
            {
                progress = Mathf.SmoothStep(0f, 1f, progress);
            } else
            {
                progress = Mathf.SmoothStep(1f, 0f, progress);
            }

            // The 0.05 s margin flips direction just before the cycle ends; this frame's progress
            // was already computed with the old direction, and the next frame starts the new sweep
            // from that same end, so the position stays continuous.
            if (moving && (moveTime >= FULL_MOVEMENT_CYCLE - 0.05f))
            {
                movingForward = !movingForward;

                // Full exhaust while heading toward the left end, 0.3 while drifting back.
                if (movingForward)
                {
                    StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one, 0.4f));
                } else
                {
                    StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one * 0.3f, 0.4f));
                }

                moveTime = 0f;
            }

            transform.position = Vector3.Lerp(rightMostPosition, leftMostPosition, progress);
            transform.rotation = Quaternion.Lerp(rightmostRotation, leftmostRotation, progress);

            if (lastRocketDoorOpen > ROCKET_DOOR_TIME)
            {
                for (int i = 0; i < rocketDoorsLeft.Length; i++)
                {
                    rocketDoorsLeft[i].gameObject.SetActive(true);
                }
                lastRocketDoorOpen = 0f;
            }

        }

        // Gated on isDead, so no volley starts after death; the first volley fires on the first
        // frame below half health, because lastBroadsider starts at the delay.
        if ((damageable.getHpPercentage() < 0.5f) && !damageable.isDead)
        {
            lastBroadsider += Time.deltaTime;
            if (lastBroadsider > LAST_BROADISDER_DELAY)
            {
                StartCoroutine(FireBroadsiders());
                lastBroadsider = 0f;
            }
        }

        // Fighter and ad timers count down only in Movement, so nothing spawns during the entry or
        // after death.
        if (stage == Stage.Movement)
        {
            lastFighterSpawn -= Time.deltaTime;
            if (lastFighterSpawn <= 0f)
            {
                // NORMAL and INSANE get two fighters per wave, EASY one.
                int fighterAmount = 2;
                if ((Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL) ||
                    Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                {
                    fighterAmount = 2;
                } else
                {
                    fighterAmount = 1;
                }

                for (int k = 0; k < fighterAmount; k++)
                {
                    // NORMAL waits 1.5 × 4 = 6 s between waves; every other mode waits 4 s.
                    lastFighterSpawn = FIGHTER_SPAWN_DELAY;
                if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
                {
                    lastFighterSpawn *= 1.5f;
                }
                    // Fighter k spawns at x = 430 + 80k (430, then 510 for a second fighter), at a
                    // random height within about ±113.
                    GameObject fighter =
                        IxnenexPoolManager.Create(
                            fighterPrefab,
                            new Vector3(430 + 80 * k, UnityEngine.Random.Range(113.333336f, -113.333336f)),
                            Quaternion.Euler(0f, 0f, 90f));
                    fighter.GetComponent<Damageable>().Init();
                    fighter.GetComponent<StraightEnemyMovement>().Init(0f, 1f, 125f, 0f, true);
                    MasterLevelManager.InitSpawnedEnemy(fighter);
                }
            }

            lastAdSpawn -= Time.deltaTime;

            if (lastAdSpawn <= 0f)
            {
                StartCoroutine(SpawnAd());
                lastAdSpawn = AD_SPAWN_DELAY;
            }
        }

        // Damage smoke starts below 75% health; lastExplosion starts at zero, so the first puff
        // appears at once.
        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;

            if (lastExplosion < 0.01f)
            {
                // The int overload of Random.Range excludes its upper bound, so each offset runs
                // from -24 to 23 units.
                GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-24, 24), transform.position.y + UnityEngine.Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float scale = transform.localScale.x * UnityEngine.Random.Range(0.1f, 0.15f);
                explosion.transform.localScale = (new Vector3(scale, scale));
                // Puffs come faster as health falls: 60% gives 0.9 s, and anything below about 17%
                // is held at the 0.25 s floor.
                lastExplosion = Mathf.Max((1.5f * (damageable.getHpPercentage())), 0.25f);
            }
        }

        if (damageable.getHpPercentage() < 0.5f)
        {
            // Tints the ship toward red below half health: 25% gives 0.5 for green and blue, and
            // 0% gives pure red.
            float progress = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1, progress, progress, 1);
        }

    }

    /// <summary>
    /// Moves the boss straight up from (240, -300) to rightMostPosition over APPEAR_TIME, then
    /// shows the appearance dialog and enters Movement.
    /// </summary>
    public IEnumerator Appear()
    {
        // Pushes the rocket-door timer back by ROCKET_DOOR_TIME; because the timer also counts
        // through the 4 s entry, the first doors open about 4 s after Movement starts.
        lastRocketDoorOpen -= ROCKET_DOOR_TIME;
        movingForward = true;
        leftmostRotation = Quaternion.Euler(0f, 0f, leftMostRotationEuler);
        rightmostRotation = Quaternion.Euler(0f, 0f, rightmostRotationEuler);

        Vector2 basePosition = new Vector3(240, -300);

        float t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, rightMostPosition, t / APPEAR_TIME);
            yield return null;
        }

        lEvents.db.Show("boss4", "oxelg_captain", "carrier_appeared", null, false);
        transform.position = rightMostPosition;
        stage = Stage.Movement;
    }

    /// <summary>
    /// Credits the achievement, starts the defeat dialog with a random extra line, and stops every
    /// coroutine on this component, including a half-finished SpawnAd, volley or exhaust rescale.
    /// It then hides the broadsiders, rocket doors and shuriken.
    /// </summary>
    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_4_DEAD);
        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_captain", "boss4", "sky_level_2_boss_defeated", DialogBox.ActiveBgType.Dying),
                    lEvents.GetRandomBossDefeatedLine()
            }), false);

        StopAllCoroutines();

        for (int i = 0; i < broadSiders.Length; i++)
        {
            broadSiders[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < rocketDoorsLeft.Length; i++)
        {
            rocketDoorsLeft[i].gameObject.SetActive(false);
        }

        shuriken.gameObject.SetActive(false);

        StopAllCoroutines();

        // Started after StopAllCoroutines, so it is the only coroutine left running.
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // Leaving Movement halts sweeping and spawning in Update; the smoke and red tint there
        // keep running, since they depend only on health.
        stage = Stage.Dead;

        // Switches off the bullet patterns on the ship and its children.
        foreach (UbhShotCtrl bt in GetComponentsInChildren<UbhShotCtrl>())
        {
            bt.enabled = false;
        }

        float t = 0f;

        float lastExpl = 0f;

        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Scale shrinks from 1 to 0.7 over 2 s; at t = 1 it is 0.85.
            float progress = 1f - ((t / 2f) * 0.3f);
            transform.localScale = new Vector3(progress, progress);

            // One explosion every 0.25 s, starting at once, sized from 0.4 down to 0.2; at t = 1
            // the size is 0.3.
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                progress = t / 2;
                explosion.transform.localScale = (new Vector3(0.4f - 0.2f * progress, 0.4f- 0.2f*progress));
            }

            yield return null;
        }

        GameObject finalExplosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f, true);

        if (bossDeathCallback != null)
        {
            bossDeathCallback.Invoke();
        }

        // Destroyed only after the callback has run, so the caller sees the boss still in place.
        Destroy(gameObject);
    }
}
