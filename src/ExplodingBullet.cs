using UnityEngine;
using UnityEngine.SceneManagement;
/**
 * ExplodingBullet is a script meant to be added into bullets that should call instantiate other bullets -prefab upon hitting a player or agent.
 **/ 
public class ExplodingBullet : MonoBehaviour {

    /**
     * Prefab to instantiate.
     **/ 
    public GameObject bulletDispenserPrefab;

	/// <summary>
	/// Replaces any hitTargetCallback already set, so of several such behaviours only the one whose
	/// Start runs last keeps its callback.
	/// </summary>
	public void Start()
    {
        DamagingBullet bullet = this.GetComponent<DamagingBullet>();
        if (bullet != null)
        {
            bullet.hitTargetCallback = OnHit;
        }
    }
    /**
     * Notifies object that it has hit a player and the new object should be instantiated
     **/ 
    public void OnHit(int player, Damageable target)
    {
        // Spawns at the target's position and rotation, not the bullet's.
        IxnenexPoolManager.Create(bulletDispenserPrefab, target.transform.position, target.transform.rotation);
    }

}
