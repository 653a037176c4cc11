/*
 * Moves a pooled enemy along a straight path, or a circular one when it has a turn rate, in
 * FixedUpdate. The enemy returns to the pool when it dies, when it leaves a far bounding box, or
 * when it turns invisible after being seen long enough. Init must run on each reuse: it re-enables
 * the collider and restores the scale that the big-unit death sequence shrinks.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class StraightEnemyMovement : MonoBehaviour
{

    private float speed = 200;
    private float turnPerSecond;

    [HideInInspector]
    public Damageable unitHandler;

    private Collider2D c2d;

    // Start is called before the first frame update
    private void Start()
    {

    }

    /// <summary>
    /// A direction in the object's local space; Translate moves along it after each rotation, so
    /// the heading turns with the object.
    /// </summary>
    Vector3 direction;

    private float lifeTime;

    private float dx, dy;

    private bool checkOutOfScreen;

    public void Init(float _dx, float _dy, float _speed, float _turnPerSecond, bool _checkOutOfScreen = true)
    {
        lifeTime = 0;

        checkOutOfScreen = _checkOutOfScreen;
        direction = new Vector3(_dx, _dy);

        if (c2d == null)
        {
            c2d = GetComponent<Collider2D>();
        }

        // Re-enabled because BigUnitDeathProcess turns the collider off before the object goes
        // back to the pool.
        c2d.enabled = true;

        dx = _dx;
        dy = _dy;
        speed = _speed;
        turnPerSecond = _turnPerSecond;

        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }

        unitHandler.Init();

        unitHandler.deathCallbacks.Add(HandleDeath);
        // -1 marks not yet seen. OnBecameVisible sets -0.5 and FixedUpdate counts up from there,
        // so the object must stay on screen about 0.5 s before going invisible sends it back to
        // the pool.
        visibleTime = -1;

        if (unitHandler != null && unitHandler.bigUnit)
        {
            // Restores full scale after an earlier big-unit death left the object shrunk.
            transform.localScale = Vector3.one;
        }
    }

    private float visibleTime = -1f;

    private void OnBecameInvisible()
    {
        // Applies whether or not checkOutOfScreen is set.
        if (visibleTime > 0 && unitHandler != null && !unitHandler.isDead)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private void OnBecameVisible()
    {
        visibleTime = -0.5f;
    }

    private void FixedUpdate()
    {
        if (visibleTime > -0.9f)
        {
            visibleTime += Time.fixedDeltaTime;
        }
        lifeTime += Time.fixedDeltaTime;

        // Rotating before translating bends the path into a circle whose radius is
        // speed·|direction| divided by the turn rate in radians per second. Speed 200, a unit
        // direction and 90 degrees per second give a radius of about 127.
        transform.Rotate(new Vector3(0, 0, turnPerSecond * Time.fixedDeltaTime));

        transform.Translate(direction * speed * Time.fixedDeltaTime);

        if (checkOutOfScreen)
        {
            //did it escape?
            if (transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
    }

    public void HandleDeath(GameObject deadObject)
    {
        if (unitHandler.bigUnit)
        {
            StartCoroutine(BigUnitDeathProcess());
        }
        else
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());

            IxnenexPoolManager.Return(gameObject);
        }
    }

    /// <summary>
    /// The collider goes off first so the dying unit takes no more hits. Over 1 s it shrinks to 0.7
    /// while FixedUpdate keeps moving it, and explosions every 0.25 s shrink from 0.4 to 0.2. A
    /// final explosion and a camera shake come before the unit returns to the pool.
    /// </summary>
    public IEnumerator BigUnitDeathProcess()
    {
        c2d.enabled = false;

        float t = 0; float lastExpl = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            var mul = 1 - (t / 1) * 0.3f;
            transform.localScale = new Vector3(mul, mul);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                mul = t / 1;
                explosion.transform.localScale = new Vector3(0.4f - 0.2f * mul, 0.4f - 0.2f * mul);
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());

        EffectDirector.activeDirector.camera.Shake(8, 1, true);

        IxnenexPoolManager.Return(gameObject);
    }
}
