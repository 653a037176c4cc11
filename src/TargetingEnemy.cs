/*
 * Drives a pooled enemy through three phases: it flies along its own up axis until it crosses a
 * target x, spends one second turning toward one of the supplied targets, then accelerates
 * straight ahead. Init must run before FixedUpdate, because it sets the target, speed and phase
 * and hooks HandleDeath to the Damageable. The object goes back to the pool when it is killed,
 * when it leaves a fixed world rectangle, or when it leaves the camera view after being visible
 * for half a second.
 */
using UnityEngine;

public class TargetingEnemy : MonoBehaviour
{

    public float turnPerSecond;
    private float speed;

    [HideInInspector]
    public Damageable unitHandler;

    public GameObject exhaust;

    private Vector3 direction;

    private float lifeTime;
    private float targetx;

    private bool checkOutOfScreen;

    /// <summary>
    /// -1 works as a frozen marker: FixedUpdate only advances values above -0.9, so the timer waits
    /// here until OnBecameVisible sets it to -0.5.
    /// </summary>
    private float visibleTime = -1f;

    private enum State { TAKING_POSITION, TURNING, FIRING_AWAY}
    State currentState;

    private GameObject activeTarget;
    private float dx;

    void Start()
    {
    }

    public void Init(float _dx, float targetPositionX, float _speed, GameObject[] _targets, bool _checkOutOfScreen = true)
    {
        dx = _dx;
        // With more than one target, an inactive pick is swapped for index 1 or 0. With a single
        // target, the pick stands whatever its state.
        int chosenIndex = Random.Range(0, _targets.Length);
        if (!_targets[chosenIndex].activeInHierarchy && _targets.Length > 1)
        {
            if (chosenIndex == 0)
                chosenIndex = 1;
            else
                chosenIndex = 0;
        }
        activeTarget = _targets[chosenIndex];
        exhaust.transform.localScale = Vector3.one;
        lifeTime = 0f;
        checkOutOfScreen = _checkOutOfScreen;
        direction = new Vector3(0f, 1f);
        speed = _speed;
        targetx = targetPositionX;
        currentState = State.TAKING_POSITION;
        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }
        unitHandler.Init();
        unitHandler.deathCallbacks.Add(HandleDeath);
        visibleTime = -1f;
    }

    /// <summary>
    /// visibleTime is positive only after the object has been on screen for more than half a second,
    /// so leaving the screen right after spawning does not return it to the pool.
    /// </summary>
    void OnBecameInvisible()
    {
        if (visibleTime > 0f && !unitHandler.isDead)
            IxnenexPoolManager.Return(this.gameObject);
    }

    void OnBecameVisible()
    {
        visibleTime = -0.5f;
    }

    void FixedUpdate()
    {
        if (visibleTime > -0.9f)
            visibleTime += Time.fixedDeltaTime;
        if (currentState == State.TAKING_POSITION)
        {
            transform.Translate(direction * speed * Time.fixedDeltaTime);
            // The sign of dx says from which side the target x is approached. With a dx of zero,
            // neither branch fires and the enemy never leaves this phase.
            if (dx > 0f && transform.position.x >= targetx)
            {
                StartCoroutine(UIUtil.Rescale(exhaust, Vector3.zero, 0.2f));
                currentState = State.TURNING;
            }
            else if (dx < 0f && transform.position.x <= targetx)
            {
                StartCoroutine(UIUtil.Rescale(exhaust, Vector3.zero, 0.2f));
                currentState = State.TURNING;
            }
        }
        else if (currentState == State.TURNING)
        {
            lifeTime += Time.fixedDeltaTime;
            Vector3 targetDir = activeTarget.transform.position - transform.position;
            // Atan2 gives the target's angle from +x, and subtracting 90 turns the local up axis
            // onto it. For example, a target straight to the right gives -90 degrees.
            Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(targetDir.y, targetDir.x) * 180 / Mathf.PI - 90, Vector3.forward);
            // turnPerSecond is converted from degrees to radians and used as the per-second Slerp
            // fraction, so a value of 90 gives about 1.57 per second.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * (turnPerSecond * Mathf.PI / 180));
            if (lifeTime > 1f)
            {
                StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one, 0.2f));
                lifeTime = 0f;
                currentState = State.FIRING_AWAY;
                speed = 0f;
            }
        }
        else if (currentState == State.FIRING_AWAY)
        {
            // Speed was zeroed on entering this phase, so it grows from rest by 750 per second and
            // reaches 750 after one second.
            speed += 750f * Time.fixedDeltaTime;
            transform.Translate(0f, speed * Time.fixedDeltaTime, 0f);
        }
   
        if (checkOutOfScreen)
        {
            if (transform.position.y < -510f || transform.position.y > 510f || transform.position.x < -1050f || transform.position.x > 1050f)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }

    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
