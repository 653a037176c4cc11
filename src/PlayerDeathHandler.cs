/*
 * Sets the player's starting HP and plays the death sequence. Awake initializes the Damageable.
 * Start then adjusts HP for difficulty and pickups and registers OnDeath as a death callback.
 * OnDeath moves the ship to the origin and reports the death to LevelEvents. Meanwhile Update
 * spawns small explosions at low HP and shrinks and jitters the ship once it is dead.
 */
using UnityEngine;
using System.Collections;

public class PlayerDeathHandler : MonoBehaviour
{
    Damageable damageable;
    LevelEvents levelEventManager;

    float DEATH_TIME_GOING_DOWN = 4f;

    const float DEATH_MOVEMENT_TIME = 1.2f;

    float MIN_SCALE = .1f;

    float lastExplosion = 0;

    float deathTime = 0;

    // Use this for initialization
    void Awake()
    {
        damageable = GetComponent<Damageable>();
        // Awake runs before any Start, so the Damageable is initialized before Start changes its
        // HP.
        damageable.Init();
    }

    // Use this for initialization
    void Start()
    {
        levelEventManager = GameObject.Find("EventSystem").GetComponent<LevelEvents>();

        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.EASY)
        {
            // Easy mode adds half of maxhp. For example, a maxhp of 10 gives AdjustHp(5).
            damageable.AdjustHp(damageable.maxhp / 2f);
        }

        if (Session.getInstance().players[damageable.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_HP))
        {
            damageable.AdjustHp(2);
        }

        if (Session.getInstance().players[damageable.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP))
        {
            // This pickup passes a negative amount of 40% of maxhp. For example, a maxhp of 10
            // gives AdjustHp(-4).
            damageable.AdjustHp(-damageable.maxhp * 0.4f);
        }

        damageable.deathCallbacks.Add(OnDeath);
    }

    public void OnDeath(GameObject player)
    {
        StartCoroutine(MoveTowardsCenter());

        levelEventManager.PlayerDied(player);
    }

    public IEnumerator MoveTowardsCenter()
    {
        Vector3 startingPos = transform.position;

        float t = 0;

        while(t < DEATH_MOVEMENT_TIME)
        {
            t += Time.deltaTime;

            // SmoothStep eases the move in and out over 1.2 s and clamps at 1, so the ship rests
            // at the origin.
            transform.position = Vector3.Lerp(startingPos, Vector3.zero, Mathf.SmoothStep(0, 1, t / DEATH_MOVEMENT_TIME));

            yield return null;
        }

        transform.position = Vector3.zero;
    }

    public void Update()
    {
        // Below 2 HP an explosion appears on the first frame, because lastExplosion starts at 0,
        // and then about every 0.25 s. Random.Range with integers excludes its maximum, so the
        // offsets run from -12 to 11 units.
        if (damageable.getHp() < 2)
        {
            lastExplosion -= Time.deltaTime;

            if (lastExplosion < 0.01f)
            {
                GameObject explosion = IxnenexPoolManager.Create(
                    EffectDirector.activeDirector.silentExplosionPrefab,
                    new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z),
                    UIUtil.RandomAngle());
                float scale = transform.localScale.x * UnityEngine.Random.Range(.1f, .15f);
                explosion.transform.localScale = new Vector3(scale, scale);

                lastExplosion = .25f;
            }
        }

        if (damageable.isDead)
        {
            deathTime += Time.deltaTime;

            // The scale falls linearly from 1 and stops at MIN_SCALE. For example, after 2 s it is
            // 0.5, and it reaches 0.1 at 3.6 s. The new Vector3 sets z to 0.
            float newScale = Mathf.Max(MIN_SCALE, 1 - deathTime / DEATH_TIME_GOING_DOWN);

            transform.localScale = new Vector3(newScale, newScale);
            // The y jitter is an integer from -5 to 4 times the frame time.
            transform.position = new Vector3(transform.position.x, transform.position.y + UnityEngine.Random.Range(-5, 5) * Time.deltaTime);
        }
    }
}
