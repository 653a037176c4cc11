/*
 * Runs a boss fight in phases, driven by the Stage field, coroutines and death callbacks. The boss
 * rises into view and then circles; once every stage-one turret is down, it turns, moves to a
 * fixed spot, grows stage-two cannons and calls guardships that feed a shield. When the last
 * guardship dies, it moves to the center and starts a last stand, bobbing up and down. Update
 * handles per-frame movement, fighter spawns and damage effects for the current stage. The hull
 * collider is on only from the first reposition until the guardships arrive, and again from the
 * center move until death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAchievementIntegration;
public class TortoiseBoss : MonoBehaviour
{


    public delegate void BossDeathCallback();

    public GameObject[] exhausts;

    public GameObject stage1Cannons;
    public GameObject stage2Cannons;
    public GameObject stage3Cannons;

    public ParticleAttractorSpawner stage2Shields;

    public GameObject guardshipPrefab;
    public GameObject fighterPrefab;

    public SpriteRenderer sr;

    [HideInInspector]
    public Collider2D bossColider;

    private enum Stage { Appearance, Movement, TakeBackgroundPosition, GuardshipCover, TakeCenterPosition, LastStand, Dead }
    private Stage stage;

    private const float TURN_TIME = 2f;
    private const float TURN_SPEED = 30f;
    private const float MOVEMENT_SPEED = 50f;


    /// <summary>
    /// Holds the live guardships and is passed by reference to the shield spawner. It has to stay
    /// in step with the guardShips counter.
    /// </summary>
    private List<GameObject> guardianShips = new List<GameObject>(4);

    public Damageable[] stage1turrets;

    [HideInInspector]
    public Damageable damageable;
    private LevelEvents lEvents;
    private float stageTime;
    private BossDeathCallback bossDeathCallback;
    private const float FIGHTER_SPAWN_DELAY = 4f;
    private float lastFighterSpawn;
    private float lastExplosion;
    private const float APPEAR_TIME = 4f;

    /// <summary>
    /// Call once after instantiation. It resets the stage, starts the rise-in coroutine, and hooks
    /// every stage-one turret and the boss's own Damageable to their death handlers.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        StartCoroutine(Appear());
        damageable = GetComponent<Damageable>();
        damageable.Init();
        const float INSANE_HP_BONUS = 50f;
        // This applies INSANE_HP_BONUS through AdjustHp before the multiplayer adjustment, so
        // the two-player change works on the already-adjusted value.
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
            damageable.AdjustHp(INSANE_HP_BONUS);
        if (Session.getInstance().currentPlayerAmount > 1)
            damageable.AdjustHp(damageable.getHp() / 2f);
        sr = GetComponent<SpriteRenderer>();
        for (int i = 0; i < stage1turrets.Length; i++)
        {
            stage1turrets[i].Init();
            stage1turrets[i].deathCallbacks.Add(Stage1TurretDeath);
        }
        stage1Cannons.gameObject.SetActive(true);
        stage2Cannons.gameObject.SetActive(false);
        stage3Cannons.gameObject.SetActive(false);
        stage2Shields.gameObject.SetActive(false);
        bossColider = GetComponent<Collider2D>();
        // The collider stays off through the rise and the circling phase, so the hull itself
        // cannot be hit until TakeBgPos enables it.
        bossColider.enabled = false;
        bossDeathCallback = _bossDeathCallback;
        damageable.deathCallbacks.Add(BossDeath);
        guardShips = 0;
        guardianShips.Clear();
    }

    private void Stage1TurretDeath(GameObject turret)
    {
        // The count starts at the total and drops for each inactive turret. The dead turret is
        // deactivated before its own activity check, so it is counted in the same pass. For
        // example, with three turrets and two already gone, the third is switched off, the count
        // reaches zero, and the boss repositions.
        int activeTurrets = stage1turrets.Length;
        for (int i = 0; i < stage1turrets.Length; i++)
        {
            if (stage1turrets[i].gameObject == turret)
            {
                turret.SetActive(false);
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, turret.transform.position, UIUtil.RandomAngle());
                expl.transform.localScale = new Vector3(0.25f, 0.25f);
            }
            if (stage1turrets[i].gameObject.activeInHierarchy == false)
            {
                activeTurrets--;
            }
        }
        if (activeTurrets == 0)
        {
            stage = Stage.TakeBackgroundPosition;
            StartCoroutine(TakeBgPos());
        }

    }

    void Start()
    {

    }

    void Update()
    {
        if (stage == Stage.Movement)
        {
            // Turning 30 degrees per second while moving 50 units per second along its own up axis
            // traces a circle: one lap every 12 seconds, with a radius of about 95.
            this.transform.Rotate(0f, 0f, TURN_SPEED * Time.deltaTime);
            this.transform.Translate(Vector3.up * MOVEMENT_SPEED * Time.deltaTime);
        }
        else if (stage == Stage.GuardshipCover || stage == Stage.LastStand)
        {
            stageTime += Time.deltaTime;
            // The boss bobs on y = 170·sin(stageTime) at a fixed x of 165. stageTime is reset on
            // entering each phase, so the motion starts at the center and repeats every 2π, about
            // 6.3 seconds.
            this.transform.position = new Vector3(165f, 0f) + new Vector3(0f, 170f * Mathf.Sin(stageTime));
        }

        if (stage == Stage.LastStand || stage == Stage.Movement || stage == Stage.TakeBackgroundPosition)
        {
            // Each spawn round resets this timer to 4 seconds, or to 6 seconds on NORMAL.
            lastFighterSpawn -= Time.deltaTime;
            if (lastFighterSpawn <= 0f)
            {
                int ships = 2;
                // This relies on enum order: NORMAL and any mode declared before it get one
                // fighter per round, and the rest get two.
                if (Session.getInstance().difficultyMode <= Session.DIFFICULTY_MODE.NORMAL)
                {
                    ships = 1;
                }
                for (int i = 0; i < ships; i++)
                {
                    lastFighterSpawn = FIGHTER_SPAWN_DELAY;
                    if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
                    {
                        lastFighterSpawn *= 1.5f;
                    }
                    // Fighters appear 80 apart in x (430 and 510), at a random y within about
                    // ±113.
                    GameObject fighter = IxnenexPoolManager.Create(fighterPrefab, new Vector3(430f + 80 * i, Random.Range(170f * 2f / 3f, -170f * 2f / 3f)), Quaternion.Euler(0f, 0f, 90f));
                    fighter.GetComponent<Damageable>().Init();
                    fighter.GetComponent<StraightEnemyMovement>().Init(0f, 1f, 125f, 0f);
                    MasterLevelManager.InitSpawnedEnemy(fighter);
                }
            }
        }


        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                // The integer overload of Random.Range excludes its maximum, so the offsets run
                // from -24 to 23.
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float localScale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                expl.transform.localScale = new Vector3(localScale, localScale);
                // The interval shrinks with HP. At 50% it is 0.75 seconds, and from about 16.7%
                // down it holds at the 0.25 floor.
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        if (damageable.getHpPercentage() < 0.5f)
        {
            // Below half HP the sprite fades toward red: at 25% HP, tint is 0.5.
            float tint = (damageable.getHpPercentage() / 0.5f);
            sr.color = new Color(1f, tint, tint, 1f);
        }
    }

    public IEnumerator Appear()
    {
        Vector3 targetPosition = new Vector3(120, 0f, 0f);
        Vector3 basePosition = new Vector3(120f, -200f, 0f);
        float t = 0f;
        while (t < 4f)
        {
            t += Time.deltaTime;
            // t is advanced before the lerp, so the final frame reaches the target at x 120,
            // rising from y -200 over 4 seconds.
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / 4f);
            yield return null;
        }
        lEvents.db.Show("boss1", "oxelg_captain", "tortoise_appeared");
        transform.position = targetPosition;
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.3f, 0.25f));
        stage = Stage.Movement;
    }

    public IEnumerator TakeBgPos()
    {
        Quaternion currentRotation = transform.rotation;
        // The hull becomes hittable while it repositions.
        bossColider.enabled = true;
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.25f));
        float t = 0f;
        while (t < TURN_TIME)
        {
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0f, 0f, -90f), t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        // These loops lerp before advancing t, so each loop's last frame stays short of the end
        // value. The rotation is set exactly here, as are the position and scale after the later
        // loops.
        transform.rotation = Quaternion.Euler(0f, 0f, -90f);

        Vector3 currentPos = transform.position;
        Vector3 finalPos = new Vector3(165f, 0f, 0f);
        t = 0f;
        while (t < 4f)
        {
            transform.position = Vector3.Lerp(currentPos, finalPos, t / 4f);
            t += Time.deltaTime;

            yield return null;
        }
        transform.position = finalPos;
        currentRotation = transform.rotation;
        t = 0f;
        while (t < TURN_TIME)
        {
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0f, 0f, 90f), t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.3f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.3f, 0.25f));
        transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        stage2Cannons.gameObject.SetActive(true);
        stage2Cannons.transform.localScale = Vector3.zero;
        t = 0f;
        while (t < 0.5f)
        {
            stage2Cannons.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / 0.5f);
            t += Time.deltaTime;
            yield return null;
        }
        stage2Cannons.transform.localScale = Vector3.one;
        // The boss can die during this long coroutine, so the guardship phase and its dialogue
        // start only if it is still alive.
        if (damageable != null && damageable.isDead == false)
        {
            stage2Shields.gameObject.SetActive(true);
            stage = Stage.GuardshipCover;
            lEvents.db.Show("boss1", "oxelg_captain", "sky_level_boss_calling_ships");
            SpawnGuardships();
            stageTime = 0f;
            bossColider.enabled = false;
        }
    }

    private void SpawnGuardships()
    {
        const float DX = 370f;
        // Guardships enter at x 370 and stop 195 units to the left, at 175. The pair at y ±56.7 is
        // always spawned, and INSANE adds a pair at ±113.3.
        const float ENDY1 = 85f * 2f / 3f;
        const float ENDY2 = 170f * 2f / 3f;
        SpawnGuardship(DX, ENDY1, DX - 195f, ENDY1);
        SpawnGuardship(DX, -ENDY1, DX - 195f, -ENDY1);
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            SpawnGuardship(DX, -ENDY2, DX - 195f, -ENDY2);
            SpawnGuardship(DX, ENDY2, DX - 195f, ENDY2);
        }
        // This runs after every ship has been added, so the shields receive the full list.
        stage2Shields.Init(ref guardianShips);
    }
    /// <summary>
    /// Each ship is tracked twice, in guardianShips and in the guardShips count. Its platform
    /// handler's death is routed to OnGuarshipDeath, which undoes both.
    /// </summary>
    public void SpawnGuardship(float fx, float fy, float endx, float endy)
    {

        GameObject guardShip = IxnenexPoolManager.Create(guardshipPrefab, new Vector3(fx, fy), Quaternion.Euler(0f, 0f, -90f));
        CannonShip ship = guardShip.GetComponent<CannonShip>();

        ship.Init(fx, fy, endx, endy, null, 2f);
        ship.platformHandler.deathCallbacks.Add(OnGuarshipDeath);
        MasterLevelManager.InitSpawnedEnemy(guardShip);
        guardianShips.Add(guardShip);
        guardShips++;
    }

    public void OnGuarshipDeath(GameObject deadGuardship)
    {
        // The shield spawner is re-initialised with the reduced list on every death. The boss
        // moves on only when the counter, not the list, reaches zero.
        guardianShips.Remove(deadGuardship);
        stage2Shields.Init(ref guardianShips);
        guardShips--;
        if (guardShips == 0)
        {
            lEvents.db.Show("boss1", "oxelg_captain", "sky_level_boss_last_attempt", null, Session.getInstance().settings.dialogueSlowdown);
            stage = Stage.TakeCenterPosition;
            StartCoroutine(TakeCenterPosition());
        }
    }

    /// <summary>
    /// Counts the guardships still alive. It is reset in Init and decremented by OnGuarshipDeath.
    /// </summary>
    private short guardShips;

    public IEnumerator TakeCenterPosition()
    {
        // Shields drop and the hull becomes hittable for the final phase. The two-second move
        // reuses TURN_TIME as its duration.
        stage2Shields.gameObject.SetActive(false);
        bossColider.enabled = true;
        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(165f, 0f);
        float t = 0f;
        while (t < TURN_TIME)
        {
            transform.position = Vector3.Lerp(startingPos, targetPos, t /TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        // The boss can be killed during the move, so the last stand starts only if it is still
        // alive.
        if (damageable.isDead)
            yield break;
        stage = Stage.LastStand;
        if (stage3Cannons != null)
        {
            // EASY skips the stage-three cannons, and the null check allows a boss prefab without
            // them.
            if (Session.getInstance().difficultyMode != Session.DIFFICULTY_MODE.EASY)
                stage3Cannons.gameObject.SetActive(true);
        }
        stageTime = 0f;
    }

    /// <summary>
    /// Registered on the boss Damageable. It switches off the later-stage weapons and shields,
    /// queues the defeat conversation, then hands off to the death animation.
    /// </summary>
    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_1_DEAD);
        stage2Cannons.gameObject.SetActive(false);
        stage3Cannons.gameObject.SetActive(false);
        stage2Shields.gameObject.SetActive(false);
        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
            new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_1_boss_defeated", DialogBox.ActiveBgType.Dying),
            lEvents.GetRandomBossDefeatedLine()}, false, null, true), false);
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // Dead matches none of Update's movement or fighter checks, so the boss stops moving and
        // calling fighters while Update's damage explosions and tint continue.
        stage = Stage.Dead;
        bossColider.enabled = false;
        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // The boss shrinks linearly from full size to 0.7 over 2 seconds, for example 0.85 at
            // t = 1. Bursts come every 0.25 seconds and shrink from 0.4 to 0.2 scale as t
            // advances.
            float scale = 1f - (t / 2f * 0.3f);
            transform.localScale = new Vector3(scale, scale);
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                scale = t / 2f;
                expl.transform.localScale = new Vector3(0.4f - 0.2f * scale, 0.4f - 0.2f * scale);
            }
            yield return null;
        }
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f);

        if (bossDeathCallback != null)
            bossDeathCallback();
        // The guardship list is cleared only after the owner's callback has run, just before the
        // object is destroyed.
        guardianShips.Clear();
        Destroy(this.gameObject);
    }
}
