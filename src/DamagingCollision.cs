/*
 * When a trigger touches an object that has a Damageable and is not tagged "missile", deals damage
 * to it, spawns an explosion here and, if returnOnCollision is set, returns this object to the
 * pool.
 */
using UnityEngine;

public class DamagingCollision : MonoBehaviour
{
    public float damage = 1;
    public bool returnOnCollision = true;


    public void OnTriggerEnter2D(Collider2D collision)
    {
        Damageable damageable = collision.GetComponent<Damageable>();

        if ((damageable != null) && (collision.tag != "missile"))
        {
            damageable.TakeDamage(damage);
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            if (returnOnCollision)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
    }
}
