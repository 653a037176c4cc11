/*
 * Runs the final boss: it slides in from the right, then bobs vertically around (165, 0) with a
 * guardship above and below, while fighter waves and staggered laser sweeps run on timers. Init
 * must come first; it starts Appear, whose end switches the stage to Movement and spawns both
 * guardships. PlatformDeath, registered on each guardship, clears its slot so it respawns after
 * GUARDSHIP_DEATH_DELAY. BossDeath, on the boss's own Damageable, kills any guardship left and
 * starts BossDeathProcess, which centres the ship vertically, shrinks it and invokes the caller's
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();
    /// <summary>
    /// Update acts on Movement, GuardshipCover, LastStand and TakeBackgroundPosition; Appear sets
    /// Movement, TakeCenterPosition sets LastStand, and BossDeathProcess sets Dead.
    /// </summary>
    private enum Stage
    {
        Appearance = 0,
        Movement = 1,
        TakeBackgroundPosition  = 2,
        GuardshipCover = 3,
        TakeCenterPosition = 4,
        LastStand = 5,   
        Dead = 6,
    }

    public GameObject[] exhausts;
    /// <summary>
    /// One of these prefabs is picked at random for each guardship spawn.
    /// </summary>
    public GameObject[] guardshipPrefabs;
    public SpriteRenderer sr;
    private Stage stage;
    private const float TURN_SPEED = 30f;
    private const float INSANE_HP_BONUS = 50f;

    public GameObject eyeAnimation;
    public AudioClip laserWarn;

    // Damageable component attached to this object.
    [HideInInspector]
    public Damageable damageable;

    private LevelEvents lEvents;

    float stageTime = 0f;

    BossDeathCallback bossDeathCallback;
    public GameObject fighterPrefab;
    /// <summary>
    /// Seconds a guardship slot stays empty during Movement before it respawns.
    /// </summary>
    public float GUARDSHIP_DEATH_DELAY = 6f;
    public float FIGHTER_SPAWN_DELAY = 4f;
    public float LASER_FIRE_DELAY = 8f;

    /// <summary>
    /// PlatformDeath resets these to zero, and they count up only while the matching slot is empty.
    /// </summary>
    float lastTopGuardshipDeath = 0f;
    float lastBottomGuardshipDeath = 0f;

    /// <summary>
    /// Read by Update and BossDeath; topGuardship and bottomGuardship hold the live objects only
    /// while these flags are true.
    /// </summary>
    bool hasTopGuardship = false;
    bool hasBottomGuardship = false;

    GameObject topGuardship;
    GameObject bottomGuardship;

    float lastFighterSpawn = 0f;
    /// <summary>
    /// Counts from Init in every stage, so the first laser volley comes 8 s after Init, about 4 s
    /// into Movement.
    /// </summary>
    float lastLaserFire = 0f;
    float lastExplosion = 0f;
    private const float APPEAR_TIME = 4f;
    /// <summary>
    /// Seconds TakeCenterPosition spends moving the boss to (165, 0).
    /// </summary>
    public float TURN_TIME = 2f;
    /// <summary>
    /// Seconds the laser stays on between extending and retracting its parts.
    /// </summary>
    public float LASER_FIRING_TIME = 3.0f;


    /// <summary>
    /// Must run before the first Update, which reads damageable every frame.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        this.lEvents = _lEvents;
        stage = Stage.Appearance;

        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();

        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            // On INSANE the hp is raised by INSANE_HP_BONUS (50).
            damageable.AdjustHp(INSANE_HP_BONUS);
        }

        if (Session.getInstance().currentPlayerAmount > 1)
        {
            // This runs after the INSANE branch, so half of the already raised hp is passed.
            damageable.AdjustHp(damageable.getHp() / 2);
        }


        sr = GetComponent<SpriteRenderer>();

        bossDeathCallback = _bossDeathCallback;
        // BossDeath is reached only through this death callback.
        damageable.deathCallbacks.Add(BossDeath);
    }

    /// <summary>
    /// Creates a guardship at (0, 127.5) facing down and registers PlatformDeath, which later tells
    /// top from bottom by the y position.
    /// </summary>
    void SpawnTopGuardship()
    {
        GameObject newGuardship = IxnenexPoolManager.Create(guardshipPrefabs[Random.Range(0, guardshipPrefabs.Length)], new Vector3(0f, 127.5f), Quaternion.Euler(0f, 0f, -90f));
        hasTopGuardship = true;
        this.topGuardship = newGuardship;
        newGuardship.GetComponent<Damageable>().deathCallbacks.Add(PlatformDeath);
    }

    /// <summary>
    /// Mirrors SpawnTopGuardship at (0, -127.5), facing up.
    /// </summary>
    void SpawnBottomGuardship()
    {
        GameObject newGuardship = IxnenexPoolManager.Create(guardshipPrefabs[Random.Range(0, guardshipPrefabs.Length)], new Vector3(0f, -127.5f), Quaternion.Euler(0f, 0f, 90f));
        hasBottomGuardship = true;
        this.bottomGuardship = newGuardship;
        newGuardship.GetComponent<Damageable>().deathCallbacks.Add(PlatformDeath);
    }

    /// <summary>
    /// Sorts the dead guardship by the sign of its y: above zero is the top slot, and anything
    /// else, including exactly zero, is the bottom slot. Resetting the death timer starts that
    /// slot's respawn delay.
    /// </summary>
    void PlatformDeath(GameObject platform)
    {
        if (platform.transform.position.y > 0)
        {
            hasTopGuardship = false;
            topGuardship = null;
            lastTopGuardshipDeath = 0f;
            return;
        }

        hasBottomGuardship = false;
        bottomGuardship = null;
        lastBottomGuardshipDeath = 0f;
        return;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (stage == Stage.Movement)
        {
            stageTime += Time.deltaTime;
            // Bobs with an 85-unit swing around (165, 0); Sin completes a cycle every 2π ≈ 6.3 s
            // of stageTime.
            transform.position = new Vector3(165, 0) + (new Vector3(0, 85)) * Mathf.Sin(stageTime);

            // Empty slots refill only during Movement; in any other stage a killed guardship stays
            // gone.
            if (!hasTopGuardship)
            {
                lastTopGuardshipDeath += Time.deltaTime;
                if (lastTopGuardshipDeath > GUARDSHIP_DEATH_DELAY)
                {
                    SpawnTopGuardship();
                }
            }

            if (!hasBottomGuardship)
            {
                lastBottomGuardshipDeath += Time.deltaTime;

                if (lastBottomGuardshipDeath > GUARDSHIP_DEATH_DELAY)
                {
                    SpawnBottomGuardship();
                }
            }

        }  else if (stage == Stage.GuardshipCover || stage == Stage.LastStand)
        {
            stageTime += Time.deltaTime;
            // Cover and last stand double the swing to 170 units, reaching y = ±170.
            transform.position = new Vector3(165, 0) + (new Vector3(0, 170)) * Mathf.Sin(stageTime);
        }

        // lastFighterSpawn starts at zero, so the first wave arrives on the first Movement frame
        // and later waves follow every FIGHTER_SPAWN_DELAY seconds.
        if (stage == Stage.LastStand || stage == Stage.Movement || stage == Stage.TakeBackgroundPosition)
        {
            lastFighterSpawn -= Time.deltaTime;
            if (lastFighterSpawn <= 0f)
            {
                // NORMAL and INSANE send four fighters, EASY two.
                int fighterAmount = 4;
                if ((Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL) ||
                    Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                {
                    fighterAmount = 4;
                }
                else
                {
                    fighterAmount = 2;
                }

                for (int k = 0; k < fighterAmount; k++)
                {
                    // All fighters in a wave share x = 430 and each gets a random height within
                    // ±85.
                    GameObject fighter =
                        IxnenexPoolManager.Create(
                            fighterPrefab,
                            new Vector3(430, UnityEngine.Random.Range(-85f, 85f)),
                            Quaternion.Euler(0f, 0f, 90f));
                    fighter.GetComponent<TargetingEnemy>().Init(-1f, 700f / 3f, 120f * (7f / 6f), MasterLevelManager.activeManager.playerShips, true);
                    MasterLevelManager.InitSpawnedEnemy(fighter);
                }
                lastFighterSpawn = FIGHTER_SPAWN_DELAY;
            }
        }

        // No new volley starts once isDead is set; a volley already running plays out.
        if (!damageable.isDead)
        {
            lastLaserFire += Time.deltaTime;
            if (lastLaserFire > LASER_FIRE_DELAY)
            {
                // Above half health one side is chosen with equal odds, since int Random.Range(0,
                // 2) yields 0 or 1; at or below half health both sides fire together.
                if (damageable.getHpPercentage() > 0.5f)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        StartCoroutine(fireLaser(leftLaserParts, leftLaser, 0.5f, 0.25f));
                    }
                    else
                    {
                        StartCoroutine(fireLaser(rightLaserParts, rightLaser, 0.5f, 0.25f));
                    }
                } else
                {
                    StartCoroutine(fireLaser(leftLaserParts, leftLaser, 0.5f, 0.25f));
                    StartCoroutine(fireLaser(rightLaserParts, rightLaser, 0.5f, 0.25f));
                }


                lastLaserFire = 0f;
            }
        }

        // The smoke interval floor here is 0.5 s: 60% health gives 0.9 s, and anything below about
        // 33% gives 0.5 s.
        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;

            if (lastExplosion < 0.01f)
            {
                GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-24, 24), transform.position.y + UnityEngine.Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float scale = transform.localScale.x * UnityEngine.Random.Range(0.1f, 0.15f);
                explosion.transform.localScale = (new Vector3(scale, scale));
                lastExplosion = Mathf.Max((1.5f * (damageable.getHpPercentage())), 0.5f);
            }
        }

        if (damageable.getHpPercentage() < 0.5f)
        {
            // Below half health green and blue fall with health; for example, 25% gives (1, 0.5,
            // 0.5).
            float progress = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1, progress, progress, 1);
        }
    }

    /// <summary>
    /// Slides in along y = 0 from x = 450 to 150 over APPEAR_TIME, then shows the dialog, enters
    /// Movement and spawns both guardships.
    /// </summary>
    public IEnumerator Appear()
    {
        Vector2 basePosition = new Vector3(450, 0);
        Vector2 targetPosition = new Vector3(150, 0);
        float t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }

        lEvents.db.Show("boss8", "oxelg_king", "base_level_2_boss_appeared", null, false);
        transform.position = targetPosition;
        stage = Stage.Movement;

        SpawnTopGuardship();
        SpawnBottomGuardship();
    }

    /// <summary>
    /// Moves the boss from wherever it is to (165, 0) over TURN_TIME, then enters LastStand and
    /// resets stageTime so its Sin swing begins at the centre.
    /// </summary>
    public IEnumerator TakeCenterPosition()
    {
        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(165, 0);
        float t = 0f;

        while (t < TURN_TIME)
        {
            transform.position = Vector3.Lerp(startingPos, targetPos, t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        stage = Stage.LastStand;
        stageTime = 0f;
    }

    /// <summary>
    /// Each guardship slot flagged as present takes damage equal to that guardship's maxhp; then
    /// bullet patterns are switched off, the achievement and defeat dialog run, and the final
    /// sequence starts.
    /// </summary>
    public void BossDeath(GameObject deadObject)
    {
        // Kill both guardships.
        if (hasTopGuardship)
        {
            Damageable guardship = topGuardship.GetComponent<Damageable>();
            guardship.TakeDamage(guardship.maxhp, true, true);
        }

        if (hasBottomGuardship)
        {
            Damageable guardship = bottomGuardship.GetComponent<Damageable>();
            guardship.TakeDamage(guardship.maxhp, true, true);
        }

        foreach (UbhShotCtrl bt in GetComponentsInChildren<UbhShotCtrl>())
        {
            bt.enabled = false;
        }

        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_8_DEAD);
        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_king", "boss8", "final_boss_defeated", DialogBox.ActiveBgType.Dying)
            }), false);
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // Dead is none of the bobbing stages, so Update stops writing the position and the Lerp
        // below is the only thing moving the ship.
        stage = Stage.Dead;

        Vector3 currentPos = transform.position;
        Vector3 finalPos = new Vector3(transform.position.x, 0f, transform.position.z);

        float t = 0f;

        float lastExpl = 0f;

        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Keeps x and eases y to 0 with SmoothStep over 2 s.
            transform.position = Vector3.Lerp(currentPos, finalPos, Mathf.SmoothStep(0f, 1f, t / 2f));
            // The ship shrinks from 1 to 0.7, while explosions every 0.25 s shrink from 0.4 to
            // 0.2.
            float progress = 1f - ((t / 2f) * 0.3f);
            transform.localScale = new Vector3(progress, progress);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                progress = t / 2;
                explosion.transform.localScale = (new Vector3(0.4f - 0.2f * progress, 0.4f - 0.2f * progress));
            }

            yield return null;
        }

        GameObject finalExplosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f, true);

        // Unlike the explosion effects, this object is not destroyed here; the callback runs after
        // the final explosion and shake.
        if (bossDeathCallback != null)
        {
            bossDeathCallback.Invoke();
        }
    }

    public GameObject[] leftLaserParts;
    public LaserRay leftLaser;
    public GameObject[] rightLaserParts;
    public LaserRay rightLaser;
    /// <summary>
    /// Zero width and full height, so each part starts collapsed along x and grows sideways.
    /// </summary>
    private Vector3 baseLaserScale = new Vector3(0, 1);

    /// <summary>
    /// Shows the eye and plays the warning, extends the parts one after another, keeps the laser on
    /// for LASER_FIRING_TIME, turns it off, retracts the parts with the same timing, then hides the
    /// eye.
    /// </summary>
    IEnumerator fireLaser(GameObject[] laserParts, LaserRay activeLaser, float partExtensionTime, float partExtensionDelay)
    {
        eyeAnimation.gameObject.SetActive(true);
        MusicHandler.currentHandler.PlayAudio(laserWarn);

        for (int i = 0; i < laserParts.Length; i++)
        {
            laserParts[i].transform.localScale = baseLaserScale;
        }

        float t = 0f;

        // Part i starts at i × delay and takes partExtensionTime; the loop runs for extension +
        // delay × count, so 4 parts with 0.5 and 0.25 take 1.5 s, covering the last part, which
        // ends at 1.25 s.
        while (t < partExtensionTime + (partExtensionDelay * (laserParts.Length)))
        {
            t += Time.deltaTime;

            for (int i = 0; i < laserParts.Length; i++)
            {
                float partTime = t - (i * partExtensionDelay);
                // Parts outside their window are left untouched, so finished parts keep their last
                // scale.
                if ((partTime >= 0f) && (partTime <= partExtensionTime))
                {
                    laserParts[i].transform.localScale = Vector3.Lerp(baseLaserScale, Vector3.one, Mathf.SmoothStep(0f, 1f , partTime / partExtensionTime));
                }
            }

            yield return null;
        }

        // Turned on only after every part has had its extension window.
        activeLaser.TurnOn();

        yield return new WaitForSeconds(LASER_FIRING_TIME);
        activeLaser.TurnOff(false);

        // Retraction replays the same staggered timing, from full scale back to baseLaserScale.
        t = 0f;

        while (t < partExtensionTime + (partExtensionDelay * (laserParts.Length)))
        {
            t += Time.deltaTime;

            for (int i = 0; i < laserParts.Length; i++)
            {
                float partTime = t - (i * partExtensionDelay);
                if ((partTime >= 0f) && (partTime <= partExtensionTime))
                {
                    laserParts[i].transform.localScale = Vector3.Lerp(Vector3.one, baseLaserScale, Mathf.SmoothStep(0f, 1f, partTime / partExtensionTime));
                }
            }

            yield return null;
        }
        eyeAnimation.gameObject.SetActive(false);
    }
}
