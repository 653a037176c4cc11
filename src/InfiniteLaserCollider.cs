/*
 * Applies laser damage every frame to each Damageable that is inside the trigger. Enter adds a
 * Damageable to activeCollisions and exit removes its first entry. Entries are only tracked while
 * laserDamage is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteLaserCollider : MonoBehaviour {

    public LaserRay ray;
    public List<Damageable> activeCollisions;
    void Start()
    {

    }
    void Update()
    {
        // Turning the ray off drops every tracked target, so no damage is dealt until targets
        // enter again.
        if(!this.ray.turnedOn && this.activeCollisions.Count > 0)
        {
            this.activeCollisions.Clear();
        }
        // The loop runs backwards so that removals from the list during a TakeDamage call do not
        // skip entries.
        for (int i = this.activeCollisions.Count - 1; i > -1; i--)
        {
            this.activeCollisions[i].TakeDamage(this.ray.laserDamage, true, true);
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (this.ray.laserDamage > 0)
        {
            Damageable damageable = collision.GetComponent<Damageable>();
            if (damageable != null)
            {
                this.activeCollisions.Add(damageable);
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if(this.ray.laserDamage > 0)
        {
            Damageable damageable = collision.GetComponent<Damageable>();
            if (damageable != null)
            {
                for(int i =0; i < this.activeCollisions.Count; i++)
                {
                    if(this.activeCollisions[i].gameObject == collision.gameObject)
                    {
                        this.activeCollisions.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
