/*
 * Moves the object in a straight line from a start point to a fixed target at constant speed while
 * it keeps spinning, and hands it back to the pool once it is outside ±1050 by ±510 or, after an
 * explosion, when its Damageable reports its death. Init must run first, since it places the
 * object, sets the target and registers the death handler.
 */
using UnityEngine;

/// <summary>
/// Razor ship that flies from its spawn point to a target position and keeps spinning there.
/// </summary>
public class RotatingRazor : MonoBehaviour
{

    public float speed = 150f;
    public float turnPerSecond = 360f;

    [HideInInspector]
    public Damageable unitHandler;

    private Vector3 targetPos;

    public void Init(float fromx, float fromy, float x, float y)
    {
        transform.position = new Vector3(fromx, fromy);
        targetPos = new Vector3(x, y);
        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }
        unitHandler.Init();
        unitHandler.deathCallbacks.Add(HandleDeath);
    }

    void FixedUpdate()
    {
        transform.Rotate(new Vector3(0, 0, turnPerSecond * Time.fixedDeltaTime));
        // MoveTowards never overshoots, so the object comes to rest on targetPos; with a 0.02 s
        // fixed step it covers 3 units per step.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.fixedDeltaTime);

        if (transform.position.y < -510f || transform.position.y > 510f || transform.position.x < -1050f || transform.position.x > 1050f)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
