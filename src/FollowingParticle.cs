/*
 * Moves toward target at speed units per second, and returns itself to the pool when target is
 * null or when it is within stopDistanceTreshold; squared distances avoid a square root.
 */
using UnityEngine;

public class FollowingParticle : MonoBehaviour
{
    public float speed = 5f;
    public Transform target;
    public float stopDistanceTreshold;

    private void Update()
    {
        if (target == null)
        {
            IxnenexPoolManager.Return(gameObject);
            return;
        }

        if ((target.position - transform.position).sqrMagnitude < stopDistanceTreshold * stopDistanceTreshold)
        {
            // Clearing target makes a reused particle return at once unless its spawner sets a new
            // target.
            target = null;
            IxnenexPoolManager.Return(gameObject);
            return;
        }
        transform.position += (target.position - transform.position).normalized * speed * Time.deltaTime;
    }
}
