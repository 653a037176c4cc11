/*
 * Drives a two-phase boss. Init sets up HP, the shield parts and death handling, then starts
 * Appear, which flies the boss in and switches the stage to shield bashing. Each frame, Update
 * reads the shared stage field to time shield bashes, crate spawns, the stage-two vertical sway,
 * damage explosions and a red tint. The ShieldBash coroutine animates the shield and moves the
 * boss to the all-out stage once HP falls below 80%. Death arrives through a Damageable callback,
 * which starts a conversation and a shrinking, exploding BossDeathProcess that calls the level's
 * callback before destroying the object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ShieldedBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();

    /// <summary>
    /// Init fills both lists from the TractorPoints children: the first two go to the right list
    /// and every later child goes to the left list, so a list can grow past its initial capacity of
    /// two.
    /// </summary>
    private List<GameObject> leftTractionPoints = new List<GameObject>(2);
    private List<GameObject> rightTractionPoints = new List<GameObject>(2);

    public GameObject[] exhausts;
    public GameObject stage2weapons;

    public GameObject shield;

    public GameObject cratePrefab;
    public float CRATE_SPAWN_DELAY = 8f;

    public float SHIELD_BASH_DELAY = 15f;
    /// <summary>
    /// Seconds until the next bash. Starting at 5 rather than the full delay makes the first bash
    /// come 5 s after shield bashing begins; Update reloads it with SHIELD_BASH_DELAY after that.
    /// </summary>
    private float lastShieldBash = 5f;
    public float SHIELD_BASH_TIME = 0.75f;
    public float EXTENDED_SHIELD_WAIT_TIME = 3f;
    public float SHIELD_RETURN_TIME = 0.25f;

    public ParticleAttractorSpawner leftShieldPart;
    public ParticleAttractorSpawner rightShieldPart;

    public SpriteRenderer sr;

    private enum Stage
    {
        Appearance,
        ShieldBashing,
        AllOut,
        TakeBackgroundPosition,
        GuardshipCover,
        TakeCenterPosition,
        LastStand,
        Dead
    }

    /// <summary>
    /// Update reads this each frame to pick which timers and movements run; Appear, ShieldBash and
    /// BossDeathProcess are the methods here that change it.
    /// </summary>
    private Stage stage = Stage.Appearance;

    private const float TURN_SPEED = 30f;
    private const float INSANE_HP_BONUS = 50f;

    [HideInInspector]
    public Damageable damageable;

    private LevelEvents lEvents;

    /// <summary>
    /// Grows only during the all-out stage and serves as the sine phase of the vertical sway.
    /// </summary>
    private float stageTime;

    private BossDeathCallback bossDeathCallback;

    /// <summary>
    /// Starts at zero, so the first pair of crates appears on the first frame of a crate-spawning
    /// stage.
    /// </summary>
    private float lastCrateSpawn;

    public AudioClip shieldChargeClip;
    public AudioClip shieldShot;

    /// <summary>
    /// Counts down to the next damage explosion once HP is below 75%; starting at zero makes the
    /// first one immediate.
    /// </summary>
    private float lastExplosion;

    private const float APPEAR_TIME = 4f;

    private short guardShips;

    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;

        int i = 0;

        foreach (Transform child in transform.Find("TractorPoints").gameObject.transform)
        {
            if (i < 2)
            {
                rightTractionPoints.Add(child.gameObject);
            }
            else
            {
                leftTractionPoints.Add(child.gameObject);
            }

            i++;
        }

        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();

        damageable.Init();

        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            // Adds the INSANE_HP_BONUS constant (50) as extra HP in insane mode.
            damageable.AdjustHp(INSANE_HP_BONUS);
        }

        // With more than one player, HP grows by half its current value. Because this runs after
        // the insane bonus, the bonus is scaled too: 200 HP in insane mode becomes 250 and then
        // 375.
        if (Session.getInstance().currentPlayerAmount > 1)
        {
            damageable.AdjustHp(damageable.getHp() / 2);
        }

        sr = GetComponent<SpriteRenderer>();

        // Each shield part receives its side's traction points by reference, so the loop above
        // must fill the lists before these calls.
        leftShieldPart.Init(ref leftTractionPoints);
        rightShieldPart.Init(ref rightTractionPoints);

        bossDeathCallback = _bossDeathCallback;
        // BossDeath is reached through the Damageable's death callbacks; nothing in this class
        // polls HP to detect death.
        damageable.deathCallbacks.Add(BossDeath);

        guardShips = 0;
    }

    private void Start()
    {

    }

    /// <summary>
    /// Pulls the shield back 20 units along local Y over 0.5 s, holds 1.5 s, lunges 250 units past
    /// the pulled-back point over SHIELD_BASH_TIME, holds EXTENDED_SHIELD_WAIT_TIME, then returns
    /// over SHIELD_RETURN_TIME. With the defaults one bash lasts 0.5 + 1.5 + 0.75 + 3 + 0.25 = 6 s,
    /// shorter than the 15 s delay, so bashes do not overlap.
    /// </summary>
    private IEnumerator ShieldBash()
    {
        var initialPos = shield.transform.localPosition;
        var chargePos = shield.transform.localPosition - new Vector3(0, 20, 0);

        MusicHandler.currentHandler.PlayAudio(shieldChargeClip);

        float t = 0;
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            // SmoothStep eases in and out, and Vector3.Lerp clamps its factor, so the last frame
            // lands exactly on chargePos even when t overshoots 0.5.
            shield.transform.localPosition = Vector3.Lerp(initialPos, chargePos, Mathf.SmoothStep(0, 1, t / 0.5f));
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        //Lash forward!
        var finalPos = shield.transform.localPosition + new Vector3(0, 250, 0);

        MusicHandler.currentHandler.PlayAudio(shieldShot);

        t = 0;
        while (t < SHIELD_BASH_TIME)
        {
            t += Time.deltaTime;
            shield.transform.localPosition = Vector3.Lerp(chargePos, finalPos, Mathf.SmoothStep(0, 1, t / SHIELD_BASH_TIME));
            yield return null;
        }

        yield return new WaitForSeconds(EXTENDED_SHIELD_WAIT_TIME);

        //Return the shied to the trajectory
        t = 0;
        while (t < SHIELD_RETURN_TIME)
        {
            t += Time.deltaTime;
            // The shield returns to initialPos, not chargePos, so the 20-unit pull-back is undone
            // as well.
            shield.transform.localPosition = Vector3.Lerp(finalPos, initialPos, Mathf.SmoothStep(0, 1, t / SHIELD_RETURN_TIME));
            yield return null;
        }

        // Only checked at the end of a bash, so stage two can start late by up to one full bash
        // cycle; a boss killed meanwhile stays dead.
        if (damageable.getHpPercentage() < 0.8f && !damageable.isDead)
        {
            leftShieldPart.gameObject.SetActive(false);
            rightShieldPart.gameObject.SetActive(false);
            shield.gameObject.SetActive(false);
            stage = Stage.AllOut;
            this.stage2weapons.gameObject.SetActive(true);
            // Stage-two weapons start at zero scale and UIUtil.Rescale grows them to full size
            // over 0.5 s.
            this.stage2weapons.transform.localScale = Vector3.zero;
            StartCoroutine(UIUtil.Rescale(this.stage2weapons, Vector3.one, 0.5f));
        }
    }

    private void Update()
    {
        if (stage == Stage.ShieldBashing)
        {
            lastShieldBash -= Time.deltaTime;
            if (lastShieldBash < 0)
            {
                // The timer is reloaded when the bash starts, so the delay runs from the start of
                // one bash to the start of the next.
                lastShieldBash = SHIELD_BASH_DELAY;
                StartCoroutine(ShieldBash());
            }
        }
        else if (stage == Stage.AllOut)
        {
            stageTime += Time.deltaTime;
            // The position is rebuilt from a fixed anchor each frame instead of being offset, so
            // the sway cannot drift: y = 170·sin(stageTime) swings between -170 and 170 with a
            // period of about 6.28 s.
            transform.position = new Vector3(87.5f, 0, 0);
            transform.position += new Vector3(0, 170 * Mathf.Sin(stageTime));
        }

        // Crate pairs spawn only in these stages, so they stop once the boss goes all out or dies.
        if (stage == Stage.LastStand || stage == Stage.ShieldBashing || stage == Stage.TakeBackgroundPosition)
        {
            lastCrateSpawn -= Time.deltaTime;
            if (lastCrateSpawn <= 0)
            {
                lastCrateSpawn = CRATE_SPAWN_DELAY;
                IxnenexPoolManager.Create(cratePrefab, new Vector3(390, 136), Quaternion.Euler(0, 0, 0));
                IxnenexPoolManager.Create(cratePrefab, new Vector3(390, -136), Quaternion.Euler(0, 0, 0));
            }
        }

        // Runs in every stage, including Dead, so damage explosions continue during the death
        // sequence.
        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                // These are the int overloads of Random.Range, so the offsets run from -24 to 23
                // around the boss.
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                var scale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                explosion.transform.localScale = new Vector3(scale, scale);

                // The interval shrinks with HP and has a 0.25 s floor: at 60% HP the next
                // explosion comes after 0.9 s, at 10% after 0.25 s.
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }

        if (damageable.getHpPercentage() < 0.5f)
        {
            // Green and blue fall linearly from 1 at half HP to 0 at no HP; at 25% HP delta is
            // 0.5, giving the color (1, 0.5, 0.5). Above half HP the color is left as it was.
            var delta = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1, delta, delta, 1);
        }

    }

    public IEnumerator Appear()
    {
        transform.rotation = Quaternion.Euler(0, 0, 90);

        Vector3 targetPosition = new Vector3(87.5f, 0, 0);
        Vector3 basePosition = new Vector3(470f, 0, 0);

        float t = 0;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            // The boss moves linearly from x = 470 to x = 87.5 over 4 s. Lerp clamps t, so the
            // last frame already lands on the target.
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }

        lEvents.db.Show("boss6", "oxelg_captain", "ground_level_2_boss_appeared");

        transform.position = targetPosition;

        // The exhausts grow to 0.4 scale over 0.25 s; the array needs at least two entries.
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.4f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.4f, 0.25f));

        // Setting the stage last means bash timing and crate spawning start only after the boss
        // has arrived.
        stage = Stage.ShieldBashing;
    }

    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_6_DEAD);

        // The conversation pairs the boss's own defeat line with a random line from LevelEvents,
        // and it starts before the death animation.
        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                                                                       {
                                                                           new ConversationManager.ConversationLine("oxelg_captain",
                                                                                                                    "boss6",
                                                                                                                    "ground_level_boss_2_defeated",
                                                                                                                    DialogBox.ActiveBgType.Dying),
                                                                           lEvents.GetRandomBossDefeatedLine()
                                                                       }),
                                       false);

        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // Dead stops the bash timer, the all-out sway and crate spawning in Update, so the boss
        // stays where it was; a bash coroutine already running still finishes its motion.
        stage = Stage.Dead;

        foreach (var c in GetComponentsInChildren<UbhShotCtrl>())
        {
            c.enabled = false;
        }

        float t = 0; float lastExpl = 0;
        while (t < 2)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Over the 2 s the boss scale shrinks linearly from 1 to 0.7. Explosions are spawned
            // every 0.25 s, about eight in all, and each one is smaller than the last, from 0.4
            // down to 0.2.
            var mul = 1 - (t / 2) * 0.3f;
            transform.localScale = new Vector3(mul, mul);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                mul = t / 2;
                explosion.transform.localScale = new Vector3(0.4f - 0.2f * mul, 0.4f - 0.2f * mul);
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());

        EffectDirector.activeDirector.camera.Shake(8, 1, true);

        // The level callback runs before Destroy, while the object still exists.
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }

        Destroy(gameObject);
    }
}
