/*
 * Moves a pooled enemy left along a sine path in FixedUpdate until it passes a halt x, where it
 * stops and starts firing. The enemy returns to the pool when it dies, when it leaves a far
 * bounding box, or, with checking on, when it turns invisible after having been seen. Init must
 * run on each reuse to reset the timers, the flags and the shot routine.
 */
using UnityEngine;

public class SinEnemyMovement : MonoBehaviour
{
    private float amplitudeY, lifeTime;
    private float haltPos;
    private bool halted;

    private bool checkOutOfScreen;

    private float speedX;

    private UbhShotCtrl shotCtrl;

    private Damageable unitHandler;

    public void Init(float _speedX, float _amplitudeY, float _haltPos, bool _checkOffScreen, float initialTime = 0)
    {
        checkOutOfScreen = _checkOffScreen;
        halted = false;

        amplitudeY = _amplitudeY;
        lifeTime = initialTime;

        speedX = _speedX;

        haltPos = _haltPos;

        // The shot controller is looked up on the first Init of a pooled object; the routine is set
        // on every reuse.
        if (shotCtrl == null)
        {
            shotCtrl = GetComponent<UbhShotCtrl>();
        }
        if (shotCtrl != null)
        {
            // A halt point left of -350 starts shooting at once; otherwise shooting waits for the
            // halt in FixedUpdate.
            if (_haltPos < -350)
            {
                shotCtrl.StartShotRoutine();
            }
            else
            {
                shotCtrl.StopShotRoutine();
            }
        }

        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }

        if (unitHandler != null)
        {
            unitHandler.Init();
            unitHandler.deathCallbacks.Add(HandleDeath);
        }

        // Cleared so that an object reused from the pool is not returned before it has appeared on
        // screen again.
        wasVisible = false;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnBecameVisible()
    {
        wasVisible = true;
    }

    private void OnBecameInvisible()
    {
        if (checkOutOfScreen && wasVisible && unitHandler != null && !unitHandler.isDead)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private bool wasVisible;

    private void FixedUpdate()
    {
        if (!halted)
        {
            // The sine sets the vertical speed, not the position, so y swings with a period of
            // about 1.26 s over a range of 2·amplitudeY/5; amplitudeY = 100 gives 40 units.
            // initialTime shifts the phase.
            transform.position += new Vector3(speedX * Time.fixedDeltaTime, (Mathf.Sin(lifeTime * 5f) * amplitudeY) * Time.fixedDeltaTime);

            if (transform.position.x < haltPos)
            {
                // Once halted, the enemy stays still; only Init clears the flag.
                halted = true;
                shotCtrl.StartShotRoutine();
            }
        }

        if (checkOutOfScreen)
        {
            //did it escape?
            if (transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }

        lifeTime += Time.fixedDeltaTime;
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());

        IxnenexPoolManager.Return(gameObject);
    }
}
