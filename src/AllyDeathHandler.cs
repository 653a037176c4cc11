/*
 * Plays an ally's low-health and death effects and reports its death. Awake initialises the
 * Damageable before Start adds OnDeath to its death callbacks, and OnDeath forwards to the
 * LevelEvents on the EventSystem object.
 */
using UnityEngine;
public class AllyDeathHandler : MonoBehaviour
{

    Damageable damageable;
    float DEATH_TIME_GOING_DOWN = 4;
    float MIN_SCALE = 0.1f;
    public AllyDescriptor.AType allyType;
    private LevelEvents levelEventManager;
    /// <summary>
    /// Starts at 0, so the first explosion fires on the first frame under 2 HP, then one follows
    /// every 0.25 s.
    /// </summary>
    float lastExplosion;

    void Awake()
    {
        damageable = GetComponent<Damageable>();
        damageable.Init();
    }
    void Start()
    {
        levelEventManager = GameObject.Find("EventSystem").GetComponent<LevelEvents>();
        damageable.deathCallbacks.Add(new Damageable.OnDeath(OnDeath));
    }
    public void OnDeath(GameObject player)
    {
        levelEventManager.AllyDied(player, allyType);
    }

    float deathTime;
    public void Update()
    {
        if (damageable.getHp() < 2)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                // Integer Random.Range excludes its max, so the offsets run from -12 to 11.
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(this.transform.position.x + UnityEngine.Random.Range(-12, 12), this.transform.position.y + UnityEngine.Random.Range(-12, 12), this.transform.position.z), UIUtil.RandomAngle());
                float scale = this.transform.localScale.x * UnityEngine.Random.Range(0.1f, 0.15f);
                expl.transform.localScale = new Vector3(scale, scale);
                lastExplosion = 0.25f;
            }
        }

        if (damageable.isDead)
        {
            deathTime += Time.deltaTime;
            // At deathTime 2 the scale is 1 - 2/4 = 0.5, and the 0.1 floor is reached at 3.6 s.
            float scale = Mathf.Max(MIN_SCALE, (1.0f - deathTime / DEATH_TIME_GOING_DOWN));

            this.transform.localScale = new Vector3(scale, scale);
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + UnityEngine.Random.Range(-5, 5) * Time.deltaTime);
        }
    }

}
