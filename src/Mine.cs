/*
 * Moves a pooled mine toward a target while it spins. It returns to the pool with an explosion
 * when its own Damageable dies or when it touches any collider carrying a Damageable.
 */
using Rewired.Utils;
using UnityEngine;

public class Mine : MonoBehaviour
{
    public Transform target;
    public float speed;
    Damageable damageable;

    public void Init(Transform _target, float _speed)
    {
        target = _target;
        speed = _speed;
        if (damageable == null)
        {
            damageable = GetComponent<Damageable>();
        }
        damageable.Init();
        damageable.deathCallbacks.Add(HandleDeath);
       
    }

    public void FixedUpdate()
    {
        if (target != null)
        {
            // speed is in units per second, and MoveTowards stops at the target instead of passing
            // it. A null target leaves the mine only spinning, at 120 degrees per second.
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.fixedDeltaTime);
        }
        transform.Rotate(0, 0, 120 * Time.fixedDeltaTime);
    }

    public void HandleDeath(GameObject deadObject)
    { 
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Damageable>() != null)
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            IxnenexPoolManager.Return(gameObject);
        }
    }
}
