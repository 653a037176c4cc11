/*
 * Pooled projectile that carries damage, a lifetime and hit callbacks. OnEnable resets per-use
 * state, because pooled objects are re-enabled rather than created again. A negative lifeTime
 * removes the bullet on its first trigger contact with anything not tagged "Bullet". A positive
 * lifeTime counts down in Update instead. With lifeTime exactly 0, neither path removes it, so it
 * stays until its Damageable dies or deleteThis is called.
 */
using UnityEngine;

public class DamagingBullet : MonoBehaviour
{
    public float damage = 2f;
    public float lifeTime = -1f;
    public OnDamage collisionCallback;
    public UbhBullet currentBullet;
    private float remainingLifetime;
    public HitTargetCallback hitTargetCallback;
    /// <summary>
    /// Set by deleteThis so later trigger contacts in the same frame are ignored.
    /// </summary>
    private bool deleted;
    public GameObject impactPrefab;
    public Damageable damageable;
    [HideInInspector]
    public bool used;
    
    void Start()
    {
    }

    void OnEnable()
    {
       
        if (this.damageable != null)
        {
            this.damageable.Init();
            // When the attached Damageable dies, an explosion is spawned and the bullet is
            // removed.
            this.damageable.deathCallbacks.Add(OnBulletDestroyed);
        }
        remainingLifetime = lifeTime;
        deleted = false;
        used = false;

        // Falls back to a UbhBullet on the parent, which is where deleteThis sends the bullet back
        // to its pool.
        if (currentBullet == null && this.transform.parent != null)
        {
            currentBullet = this.transform.parent.GetComponent<UbhBullet>();
        }
    }

    public void OnBulletDestroyed(GameObject deadObject)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, this.transform.position, Quaternion.identity);
        deleteThis();
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (deleted)
        {
            return;
        }
        if (collisionCallback != null)
        {
            collisionCallback(collider);
        }
        // Contact with another bullet never removes this one, and timed bullets (lifeTime >= 0)
        // ignore contacts here.
        if (collider.gameObject.tag != "Bullet" && lifeTime < 0f)
        {
            if (impactPrefab != null)
            {
                IxnenexPoolManager.Create(impactPrefab, this.transform.position, this.transform.rotation);
            }
            deleteThis();
        }
    }
    public float getDamage()
    {
        // Damage modifiers apply only for player numbers 0 and 1; any other number returns the
        // base damage.
        if (this.currentBullet != null && this.currentBullet.p_playerNum > -1 && this.currentBullet.p_playerNum < 2)
        {
            return this.damage * Session.getInstance().getDamageModifiers(this.currentBullet.p_playerNum, this.currentBullet.p_allyType);
        }
        return this.damage;
    }

    public void HitTarget(Damageable target)
    {
        // Only a call that finds both a callback and a UbhBullet marks the bullet used.
        if (!this.used && target != null)
        {
            if (this.hitTargetCallback != null && this.currentBullet != null)
            {
                this.hitTargetCallback(this.currentBullet.p_playerNum,target);
                this.used = true;
            }
        }
        // This gauge bonus is not limited by used, so every HitTarget call adds 0.2; five hits add
        // 1.0.
        if (this.currentBullet != null && this.currentBullet.p_playerNum > -1 && this.currentBullet.p_playerNum < 2
            && (this.currentBullet.p_allyType == AllyDescriptor.AType.PLAYER)
            && Session.getInstance().players[this.currentBullet.p_playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS))
        {
            MasterLevelManager.activeManager.specialCharges[this.currentBullet.p_playerNum] += 0.2f;
        }
    }

    public void Update()
    {
        if (lifeTime > 0f)
        {
            remainingLifetime -= Time.deltaTime;
            if (remainingLifetime < 0f)
            {
                deleteThis();
            }
        }
        
    }

    public void deleteThis()
    {
        // An active UbhBullet goes back through its own pool; otherwise this object returns to
        // IxnenexPoolManager. Either way it ends up inactive and marked as deleted.
        if (this.currentBullet != null && this.currentBullet.isActive)
        {
            UbhSingletonMonoBehavior<UbhObjectPool>.instance.ReleaseBullet(currentBullet, false);
        }
        else
        {
            IxnenexPoolManager.Return(this.gameObject);
            this.gameObject.SetActive(false);
            Debug.Log("Current Bullet == null" + this.gameObject.name);
        }
        this.gameObject.SetActive(false);

        deleted = true;
    }

    public delegate void OnDamage(Collider2D collision);
    public delegate void HitTargetCallback(int playerNum, Damageable target);
}
