using UnityEngine;

/// <summary>
/// Enemy that leaves a bullet dispenser where it dies.
/// </summary>
public class ExplosiveEnemy : MonoBehaviour
{
    // GameObject that will hold for the bulletdispenser prefab
    public GameObject bulletDispenserPrefab;

    // Health of the enemy
    public Damageable damageable;


    public void Init()
    {
    }

    void Update()
    {
    }


    /// <summary>
    /// The death callback is added when the enemy becomes visible; it is removed first, so
    /// becoming visible again does not add it twice.
    /// </summary>
    void OnBecameVisible()
    {
        damageable = GetComponent<Damageable>();
        damageable.deathCallbacks.Remove(OnDeath);
        damageable.deathCallbacks.Add(OnDeath);
    }

    private void OnDeath(GameObject dead)
    {
        // A dispenser is only left when death happens inside the 700 x 340 area around the origin.
        if ((transform.position.x > -350) && (transform.position.x < 350) && (transform.position.y > -170) && (transform.position.y < 170))
        {
            IxnenexPoolManager.Create(bulletDispenserPrefab, transform.position, transform.rotation);
        }
    }
}
