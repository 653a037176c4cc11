/*
 * Runs the boss through the stages in stage. Init starts Appear, which moves the boss in and
 * switches to Rotating. Update spins it and, once hp falls below half, switches to AllOut. The
 * damageable's death callback leads to BossDeathProcess, which sets Dead and destroys the object.
 * The smoke explosions and red tint in Update depend on hp alone and run in every stage.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Ground level 1 boss: slides in from the right and spins with its weapons; below half hp it
/// brings out its stage-two weapons, spins twice as fast and sways vertically.
/// </summary>
public class RotatingBoss : MonoBehaviour
{
    /// <summary>
    /// Called once the death sequence ends, just before the object is destroyed.
    /// </summary>
    public delegate void BossDeathCallback();

    private enum Stage { Appearance, Rotating, AllOut, Dead }
    /// <summary>
    /// Update moves the boss only in Rotating and AllOut. Appear drives the movement during
    /// Appearance.
    /// </summary>
    private Stage stage;

    public GameObject[] exhausts;
    public GameObject stage2weapons;

    public SpriteRenderer sr;

    /// <summary>
    /// Degrees per second about z; AllOut spins at twice this.
    /// </summary>
    public float ROTATION_SPEED = 45f;

    /// <summary>
    /// Passed to AdjustHp on Insane.
    /// </summary>
    private const float INSANE_HP_BONUS = 50f;
    private const float APPEAR_TIME = 4f;

    [HideInInspector]
    public Damageable damageable;
    private Collider2D bossColider;
    private LevelEvents lEvents;
    private BossDeathCallback bossDeathCallback;
    private float stageTime;
    /// <summary>
    /// Counts down to the next smoke explosion. It starts at 0, so the first explosion comes on the
    /// first frame below 75% hp.
    /// </summary>
    private float lastExplosion;

    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        // lEvents is set before Appear starts because Appear uses it when the boss arrives.
        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
            damageable.AdjustHp(INSANE_HP_BONUS);
        // Runs after the Insane adjustment, so with more than one player AdjustHp gets half of the
        // hp as it stands after any bonus.
        if (Session.getInstance().currentPlayerAmount > 1)
            damageable.AdjustHp(damageable.getHp() / 2f);

        sr = GetComponent<SpriteRenderer>();
        bossColider = GetComponent<Collider2D>();
        // Stage-two weapons stay hidden until the switch to AllOut.
        stage2weapons.SetActive(false);

        bossDeathCallback = _bossDeathCallback;
        damageable.deathCallbacks.Add(BossDeath);
    }

    void Update()
    {
        // Update reads damageable and sr from the first frame, so Init must run before this
        // object's first Update.
        if (stage == Stage.Rotating)
        {
            transform.Rotate(0f, 0f, ROTATION_SPEED * Time.deltaTime);
            // The hp check is made only while Rotating, so the switch happens once. If hp falls
            // below half during Appearance, the switch comes on the first Rotating frame.
            if (damageable.getHpPercentage() < 0.5f)
            {
                stage = Stage.AllOut;
                stageTime = 0f;
                stage2weapons.SetActive(true);
                // Starting from zero scale lets the Rescale toward Vector3.one grow the weapons
                // into view.
                stage2weapons.transform.localScale = Vector3.zero;
                StartCoroutine(UIUtil.Rescale(stage2weapons, Vector3.one, 0.5f));
            }
        }
        else if (stage == Stage.AllOut)
        {
            stageTime += Time.deltaTime;
            transform.Rotate(0f, 0f, 2f * ROTATION_SPEED * Time.deltaTime);
            // The position is set outright each frame. x stays at 165, Appear's resting spot, and
            // y is 85 times sin(stageTime), so it swings between -85 and 85 with a period of about
            // 6.28 s.
            transform.position = new Vector3(165f, 0f) + new Vector3(0f, 85f * Mathf.Sin(stageTime));
        }

        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                // The integer Random.Range excludes its top, so the offsets run from -24 to 23 on
                // each axis.
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                // Explosions are 10 to 15 percent of the boss's x scale.
                float localScale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                expl.transform.localScale = new Vector3(localScale, localScale);
                // The delay is 1.5 times the hp fraction, with a floor of 0.25 s: at 60% hp it is
                // 0.9 s, and at 10% it is 0.25 s.
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        if (damageable.getHpPercentage() < 0.5f)
        {
            // Green and blue fall with hp/0.5, so at 25% hp the color is (1, 0.5, 0.5) and at 0 it
            // is pure red.
            float tint = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1f, tint, tint, 1f);
        }
    }

    public IEnumerator Appear()
    {
        Vector3 basePosition = new Vector3(470f, 0f, 0f);
        Vector3 targetPosition = new Vector3(165f, 0f, 0f);
        float t = 0f;
        // Lerp from x 470 to 165 over 4 s. The last frame can overshoot t, but Lerp clamps it and
        // the target is also set after the loop.
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }
        lEvents.db.Show("boss5", "oxelg_captain", "ground_level_1_boss_appeared");
        transform.position = targetPosition;
        for (int i = 0; i < exhausts.Length; i++)
            StartCoroutine(UIUtil.Rescale(exhausts[i], Vector3.one * 0.4f, 0.25f));
        // Only from here does Update spin the boss and check for stage two.
        stage = Stage.Rotating;
    }

    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_5_DEAD);
        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
            new ConversationManager.ConversationLine("oxelg_captain", "boss5", "ground_level_1_boss_defeated", DialogBox.ActiveBgType.Dying),
            lEvents.GetRandomBossDefeatedLine()}), false);
        StartCoroutine(BossDeathProcess());
    }

    /// <summary>
    /// Shrinks to 70% over 2 s with an explosion every 0.25 s, then calls the callback and
    /// destroys itself.
    /// </summary>
    public IEnumerator BossDeathProcess()
    {
        stage = Stage.Dead;
        // Disabling the collider and each child UbhShotCtrl stops contacts and those components'
        // updates during the death sequence.
        bossColider.enabled = false;
        foreach (UbhShotCtrl shot in GetComponentsInChildren<UbhShotCtrl>())
            shot.enabled = false;
        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // The boss scale falls linearly: 0.85 at t = 1 s and 0.7 at t = 2 s.
            float scale = 1f - (t / 2f * 0.3f);
            transform.localScale = new Vector3(scale, scale);
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                // scale is reused for the explosion size: at t = 1 s, each blast is 0.4 - 0.2 ×
                // 0.5 = 0.3.
                scale = t / 2f;
                expl.transform.localScale = new Vector3(0.4f - 0.2f * scale, 0.4f - 0.2f * scale);
            }
            yield return null;
        }
        // A final explosion at the center, with no scale set here, followed by a camera shake.
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f, true);

        // A null callback is skipped; Destroy follows either way.
        if (bossDeathCallback != null)
            bossDeathCallback();
        Destroy(gameObject);
    }
}
