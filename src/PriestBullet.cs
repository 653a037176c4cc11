using UnityEngine;

public class PriestBullet : MonoBehaviour
{
	// Start is called before the first frame update
	public void Start()
	{
		session = Session.getInstance();
		dBullet = GetComponent<DamagingBullet>();
		// Replaces any earlier callback on the bullet; only one hit handler is kept.
		dBullet.hitTargetCallback = OnHit;
	}

	public void OnHit(int playerNum, Damageable damageable)
	{
		// Credits the hit to the owning player's bullet progress.
		session.bulletProgresses[playerNum].AddPriestHit();
	}

	private Session session;
	private DamagingBullet dBullet;
}
