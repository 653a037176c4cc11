using UnityEngine;

/// <summary>
/// When a damaging bullet touches this shield, every ally is healed by half that bullet's damage.
/// </summary>
public class SixthShipShield : MonoBehaviour
{
    public ShipControls parentShip;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        DamagingBullet dmgBull = collision.GetComponent<DamagingBullet>();
        if (dmgBull != null)
        {
            MasterLevelManager.activeManager.HealAll(dmgBull.getDamage() / 2);
        }
    }
}
