/*
 * Moves a pooled crate by its engines: each live engine pushes the crate away from its own side,
 * and the sum of the live ones sets a direction that is recomputed whenever an engine dies.
 * OnEnable rebuilds all four engines on each reuse; the crate returns to the pool when it leaves a
 * wide box around the origin or when no engine is left.
 */
using UnityEngine;

public class FlyingCrate : MonoBehaviour
{
    public Damageable topEngine;
    public Damageable bottomEngine;
    public Damageable leftEngine;
    public Damageable rightEngine;

    private Vector3 directionVector;
    private float speed;

    private void Init(float _speed)
    {
        this.speed = _speed;
        ActivateEngine(topEngine);
        ActivateEngine(bottomEngine);
        ActivateEngine(leftEngine);
        ActivateEngine(rightEngine);
        RecalcMomentum();
    }

    private void ActivateEngine(Damageable activeObj)
    {
        if (activeObj != null)
        {
            activeObj.gameObject.SetActive(true);
            activeObj.Init();
            activeObj.deathCallbacks.Add(OnEngineDeath);
        }
    }

    private void OnEnable()
    {
        Init(150f);
    }

    void Start()
    {
        
    }

    void Update()
    {
        transform.Translate(directionVector * 50f * Time.deltaTime);

        // The bounds are ±510 on y and ±1050 on x.
        if (transform.position.y < -17f * 30f || transform.position.y > 17f * 30f || transform.position.x < -35f * 30f || transform.position.x > 35f * 30f)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private void OnEngineDeath(GameObject engine)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, engine.transform.position, Quaternion.identity);
        engine.SetActive(false);
        RecalcMomentum();
    }

    private bool isEngineAlive(Damageable engine)
    {
        return (engine != null) && (!engine.isDead);
    }

    private void RecalcMomentum()
    {
        // Opposite engines cancel: with all four alive the direction is (0, 0) and the crate sits
        // still, while losing only the right engine gives (1, 0), moving it +x at 50 units per
        // second in local space.
        directionVector = new Vector3(((isEngineAlive(rightEngine)) ? -1 : 0) + ((isEngineAlive(leftEngine)) ? 1 : 0),
            ((isEngineAlive(topEngine)) ? -1 : 0) + ((isEngineAlive(bottomEngine)) ? 1 : 0));

        // A null engine counts as dead, so a crate with no engines assigned explodes and returns
        // to the pool as soon as it is enabled.
        if (!isEngineAlive(rightEngine) && !isEngineAlive(leftEngine) && !isEngineAlive(topEngine) && !isEngineAlive(bottomEngine))
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            IxnenexPoolManager.Return(gameObject);
        }
    }
}
