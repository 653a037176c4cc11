/*
 * Moves a pooled enemy through a Path's waypoints in order, slowing near each one and speeding up
 * after it, then drifts left once the path ends. Init must run first: it sets the path and speed
 * and can hook HandleDeath to the Damageable. The object returns to the pool on death, on leaving
 * a fixed world rectangle after the path ends, or on leaving the camera view after it has been
 * seen.
 */
using UnityEngine;

public class WaypointFollower : MonoBehaviour
{
    public Path activePath;
    private int wayIndex;
    private float maxspeed;
    private float speed;
    [HideInInspector]
    public Damageable unitHandler;

    private bool wasVisible = false;
    private float distToNext = 0f;
    public void Init(Path _path, float _speed, bool initUnitHandler = true)
    {
        activePath = _path;
        wayIndex = 0;
        // With an empty path, Update goes straight to the leftward drift.
        if (wayIndex < activePath.pathWaypoints.Length)
        {
            distToNext = Vector3.Distance(transform.position, activePath.pathWaypoints[0].transform.position);
        }
        maxspeed = _speed;
        speed = maxspeed;
        if (initUnitHandler)
        {
            if (unitHandler == null)
            {
                unitHandler = GetComponent<Damageable>();
            }
            unitHandler.Init();
            unitHandler.deathCallbacks.Add(HandleDeath);
        }
        wasVisible = false;
    }

    void OnBecameVisible()
    {
        wasVisible = true;
    }

    void OnBecameInvisible()
    {
        if (wasVisible && unitHandler != null && unitHandler.isDead == false)
            IxnenexPoolManager.Return(this.gameObject);
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }

    void Update()
    {
        if (speed < maxspeed)
        {
            // Speed regains half of maxspeed per second, so from the half-speed floor it reaches
            // full speed again after one second.
            speed += maxspeed / 2f * Time.deltaTime;
            if (speed > maxspeed)
                speed = maxspeed;
        }
        if (wayIndex >= activePath.pathWaypoints.Length)
        {
            transform.position -= new Vector3(speed * Time.deltaTime, 0f);
            if (transform.position.y < -510f || transform.position.y > 510f || transform.position.x < -1050f || transform.position.x > 1050f)
            {
                IxnenexPoolManager.Return(this.gameObject);                
            }
        }
        else
        {
            // Braking starts within a tenth of the leg's starting length, for example 20 units of
            // a 200-unit leg. It removes maxspeed per second, floored at half maxspeed, while the
            // recovery above still adds half, so speed falls by half maxspeed per second overall.
            if (Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position) < distToNext/10f)
            {
                if (speed > 1f)
                {
                    speed -= maxspeed * Time.deltaTime;
                    if (speed < maxspeed / 2f)
                        speed = maxspeed / 2f;
                }
            }
            transform.position = Vector3.MoveTowards(transform.position, activePath.pathWaypoints[wayIndex].transform.position, speed * Time.deltaTime);
            // Within 2 units the index advances, and distToNext is measured from this point to set
            // the next leg's braking zone.
            if (Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position) < 2f)
            {
                wayIndex++;
                if (wayIndex < activePath.pathWaypoints.Length)
                {
                    distToNext = Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position);
                }
            }
        }
    }
}
