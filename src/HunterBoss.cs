/*
 * Runs a boss fight as a stage machine shared by Update and coroutines. Init starts the entrance,
 * which ends in the Movement stage. There Update fires the first laser, whose coroutine hands over
 * to Choosing. Each Choosing frame starts a random pattern coroutine that sets its own stage and
 * returns to Choosing when done. Update also spawns damage explosions and reddens the sprite as
 * health falls. On death, every coroutine is stopped and a shrink-and-explode sequence runs,
 * ending with the owner's callback and Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class HunterBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();

    LevelEvents lEvents;
    BossDeathCallback bossDeathCallback;
    /// <summary>
    /// Only read in the Movement stage. The first laser fires at once because lastLaserFire starts
    /// at 0. Nothing sets Movement again after the 4 s laser hands over to Choosing, so the default
    /// 8 s interval allows one firing.
    /// </summary>
    public float LASER_FIRE_INTERVAL = 8f;
    public float CIRCLING_TIME = 12f;
    public float MISSILE_TIME = 6f;
    /// <summary>
    /// Radians per second added to the circling angle. At 0.25 over the default 12 s CIRCLING_TIME,
    /// the sweep covers 3 rad, about 172 degrees.
    /// </summary>
    public float CIRCLING_SPEED = 0.25f;
    public float CIRCLING_RADIUS = 150f;
    public float LASER_SWEEP_PREPARATION_TIME = 2f;
    public float LASER_SWEEP_TIME = 10f;

    /// <summary>
    /// Index 0 is the opening laser, and the sweep and death code use indices 1 and 2, so both
    /// arrays need at least three entries.
    /// </summary>
    public LaserRay[] possibleLaserRays;
    public LaserRay[] aimingLaserRays;
    public GameObject circlingWeapon;
    public GameObject missileWeapon;
    public GameObject straightForwardWeapon;
    public GameObject[] exhausts;
    Damageable damageable;
    SpriteRenderer sr;
    Collider2D bossColider;

    /// <summary>
    /// Update acts only on Movement and Choosing. Every other stage means a coroutine or the death
    /// sequence owns the boss.
    /// </summary>
    enum Stage { Appearance, Choosing, Movement, LaserSweep, CirclingSweep, MissileSweep, Dead };
    enum MovementDirection { UP, DOWN};
    Stage stage;

    const float APPEAR_TIME = 4;

    float lastLaserFire = 0f;
    /// <summary>
    /// Countdown to the next damage explosion. It defaults to 0, so the first explosion spawns on
    /// the first frame below 75% health.
    /// </summary>
    float lastExplosion;

    /// <summary>
    /// Slides in from (120,-160) to (220,0) over APPEAR_TIME seconds and shows the entrance dialog.
    /// It then switches to Movement, so lasers start while the boss turns at 90 degrees per second
    /// up to 90, where it snaps and stops.
    /// </summary>
    public IEnumerator Appear()
    {
        circlingWeapon.gameObject.SetActive(false);
        Vector3 targetPosition = new Vector3(220, 0, 0);
        Vector3 basePosition = new Vector3(120, -160, 0);

        float t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }

        
        lEvents.db.Show("boss2", "oxelg_captain", "hunter_appeared");

        transform.position = targetPosition;
        stage = Stage.Movement;
        Quaternion initialLocation = Quaternion.Euler(0, 0, 0);
        Quaternion targetLocation = Quaternion.Euler(0, 0, 90);
        t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            if (transform.rotation.eulerAngles.z < 90)
            {
                transform.Rotate(0, 0, 90 * Time.deltaTime);
                if (transform.rotation.eulerAngles.z > 90)
                {
                    transform.rotation = targetLocation;
                    break;
                }
            }
              
            yield return null;
        }
       
    }

    

    

    /// <summary>
    /// The stage is set before Appear starts, so Update sees Appearance until the slide-in ends.
    /// The Damageable is initialised and given the death handler here.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();
        sr = GetComponent<SpriteRenderer>();
        bossDeathCallback = _bossDeathCallback;
        bossColider = GetComponent<Collider2D>();
        damageable.deathCallbacks.Add(BossDeath);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Fires laser 0 for 4 s, then hands control to Choosing.
    /// </summary>
    public IEnumerator FireStage1Lasers()
    {
        possibleLaserRays[0].TurnOn();
        yield return new WaitForSeconds(4f);
        possibleLaserRays[0].TurnOff(false);
        stage = Stage.Choosing;
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so each of the three cases has equal
    /// chance and default is never reached. Each pattern sets its stage before its first yield, so
    /// the next frame's Update does not start a second pattern.
    /// </summary>
    public void StartRandomWeaponPattern()
    {
       
        switch (Random.Range(0, 3))
        {
            case 0:
                {
                    StartCoroutine(LaserSweep());
                    break;
                }
            case 1:
                {
                    StartCoroutine(CircleSweep());
                    break;
                }
            case 2:
                {
                    StartCoroutine(MissileSweep());
                    break;
                }
            default:
                {
                    break;
                }
        }
        
    }
    /// <summary>
    /// Moves over 2 s to a point on the CIRCLING_RADIUS circle around the origin, using x from the
    /// sine and y from the cosine of the angle. It then orbits for CIRCLING_TIME with the circling
    /// and forward weapons on, turned square to the circle. Finally it turns back to its starting
    /// rotation over 1 s before Choosing.
    /// </summary>
    IEnumerator CircleSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.5f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.5f, 0.25f));
        Quaternion initialRotation = transform.rotation;
        circlingWeapon.gameObject.SetActive(true);
        straightForwardWeapon.gameObject.SetActive(true);
        stage = Stage.CirclingSweep;
        float t = 0f;

        float angle = Mathf.Atan2(transform.position.y, transform.position.x);

        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle)) * CIRCLING_RADIUS;
        while (t < 2f)
        {
            transform.position = Vector3.Lerp(startingPos, targetPos, t / 2f);
            t += Time.deltaTime;
            yield return null;
        }
        t = 0f;

        while (t < CIRCLING_TIME)
        {
            t += Time.deltaTime;
            angle += CIRCLING_SPEED * Time.deltaTime;
            Vector2 offset = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * CIRCLING_RADIUS;
            transform.position = Vector2.zero + offset;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(transform.position.y, transform.position.x) * Mathf.Rad2Deg + 90);
            yield return null;

        }
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one, 0.75f));
        Quaternion currentRotation = transform.rotation;

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(currentRotation, initialRotation, Mathf.Min(t, 1f));
            yield return null;
        }
        circlingWeapon.gameObject.SetActive(false);
        straightForwardWeapon.gameObject.SetActive(false);
        stage = Stage.Choosing;
    }

    /// <summary>
    /// Eases to the origin and zero rotation over 1.5 s, then waits MISSILE_TIME with the missile
    /// weapon on. It eases back to its starting pose over 1 s. Mathf.SmoothStep clamps its input,
    /// so the final frame lands on that pose.
    /// </summary>
    IEnumerator MissileSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.2f, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.2f, 0.75f));
        stage = Stage.MissileSweep;
        missileWeapon.gameObject.SetActive(true);
        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(0, 0 , 0);
        Quaternion initialRotation = transform.rotation;
        Quaternion targetRotation = Quaternion.Euler(0, 0, 0);
        float t = 0f;
        while (t < 1.5f)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(initialRotation, targetRotation, Mathf.SmoothStep(0f, 1f, t / 1.5f));
            transform.position = Vector3.Lerp(startingPos, targetPos, Mathf.SmoothStep(0f, 1f, t / 1.5f));
            yield return null;
        }
        t = 0f;
        while (t < MISSILE_TIME)
        {
            t += Time.deltaTime;
            yield return null;
        }

        Quaternion currentRotation = transform.rotation;

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(targetRotation, initialRotation, Mathf.SmoothStep(0, 1, t));
            transform.position = Vector3.Lerp(targetPos, startingPos, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        missileWeapon.gameObject.SetActive(false);
        stage = Stage.Choosing;
    }

    /// <summary>
    /// Turns to 90 degrees and shows aiming rays 1 and 2 for LASER_SWEEP_PREPARATION_TIME. It then
    /// swaps them for firing rays 1 and 2 and sweeps vertically for LASER_SWEEP_TIME. Afterwards
    /// the rays turn off and it waits 2 s before Choosing.
    /// </summary>
    public IEnumerator LaserSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one, 0.75f));
        stage = Stage.LaserSweep;
        float t = 0f; //rotate
        while (t<0.5f)
        {
            t += Time.deltaTime;
            // The allowed step grows with t, reaching 720 degrees per second at t = 0.5. The line
            // after the loop snaps to 90 in case the turn is unfinished.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0,0,90), t * 360f * 4f * Time.deltaTime);

            yield return null;
        }
        transform.rotation = Quaternion.Euler(0, 0, 90);


        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOn();
        }
        t = 0f;
        while (t < LASER_SWEEP_PREPARATION_TIME)
        {
            t += Time.deltaTime;
            yield return null;
        }
        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOff(false);
            possibleLaserRays[i].TurnOn();
        }

        t = 0f;
        // Starts up or down at random and moves 50 units per second. It reverses once y passes 170
        // or -170, so the lasers sweep back and forth across that band.
        MovementDirection direction = Random.Range(0,2) > 0 ? MovementDirection.UP : MovementDirection.DOWN;
        while (t < LASER_SWEEP_TIME)
        {
            t += Time.deltaTime;
            if (direction == MovementDirection.UP)
            {
                transform.position += new Vector3(0, Time.deltaTime * 50f);
                if (transform.position.y > 170)
                {
                    direction = MovementDirection.DOWN;
                }
            } else
            {
                transform.position -= new Vector3(0, Time.deltaTime * 50f);
                if (transform.position.y < -170)
                {
                    direction = MovementDirection.UP;
                }
            }
            yield return null;
        }

        for (int i = 1; i < 3; i++)
        {
            possibleLaserRays[i].TurnOff(false);
        }
        yield return new WaitForSeconds(2f);
        stage = Stage.Choosing;
    }

    // Update is called once per frame
    void Update()
    {
        if (stage == Stage.Movement)
        {
            lastLaserFire -= Time.deltaTime;
            if (lastLaserFire <= 0)
            {
                lastLaserFire = LASER_FIRE_INTERVAL;
                StartCoroutine(FireStage1Lasers());
            }
        } else if (stage == Stage.Choosing)
        {
            StartRandomWeaponPattern();
        }

        // Below 75% health, explosions appear within about 24 units of the centre, sized 10% to
        // 15% of the boss scale. The interval is 1.5 × health fraction, floored at 0.25 s: at 60%
        // health that is every 0.9 s, and below about 17% every 0.25 s.
        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float randSize = transform.localScale.x * Random.Range(0.1f, 0.15f);
                explosion.transform.localScale = new Vector3(randSize, randSize);
                
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }

            
        }

        if (damageable.getHpPercentage() < 0.5f)
        {
            // Maps 50% health to 1 and 0% to 0 on the green and blue channels. At 25% health the
            // colour is (1, 0.5, 0.5), a red tint.
            float criticalDamagePercent = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1, criticalDamagePercent, criticalDamagePercent, 1);
        }
    }

    /// <summary>
    /// StopAllCoroutines ends whatever pattern or entrance is running, so none of them can set the
    /// stage back to Choosing during the death sequence.
    /// </summary>
    public void BossDeath(GameObject deadObject)
    {
        StopAllCoroutines();
      
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_2_DEAD);

        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] { new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_boss_defeated", DialogBox.ActiveBgType.Dying), lEvents.GetRandomBossDefeatedLine() }));
        StartCoroutine(BossDeathProcess());
    }

    /// <summary>
    /// Marks the boss Dead so Update starts no pattern, removes its collider, turns off rays 1 and
    /// 2 and disables every child UbhShotCtrl before the shrink.
    /// </summary>
    public IEnumerator BossDeathProcess()
    {
        
        stage = Stage.Dead;
        bossColider.enabled = false;
        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOff(true);
            possibleLaserRays[i].TurnOff(true);
        }
        var scripts = GetComponentsInChildren<UbhShotCtrl>();
        foreach (UbhShotCtrl script in scripts)
        {
            script.enabled = false;
        }
        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Shrinks from scale 1 to 0.7 over 2 s, setting an absolute scale rather than a
            // multiple of the current one. Explosions come every 0.25 s and go from size 0.4 down
            // to 0.2.
            float scale = 1 - (t/2) * 0.3f;
            transform.localScale = new Vector3(scale, scale);
            if (lastExpl < 0.01f)
            { 
                lastExpl = 0.25f;
                var expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                scale = t / 2f;
                expl.transform.localScale = new Vector3(0.4f - 0.2f * scale, 0.4f - 0.2f * scale);
            }

            yield return null;
        }

        
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f);
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }
        Destroy(gameObject);

    }
}
