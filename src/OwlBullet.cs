/*
 * Credits an owl hit to the shooter's bullet progress each time the attached DamagingBullet
 * reports a hit, ignoring player number -1.
 */
using UnityEngine;

public class OwlBullet : MonoBehaviour
{
	// Start is called before the first frame update
	public void Start()
	{
		session = Session.getInstance();
		dBullet = GetComponent<DamagingBullet>();
		dBullet.hitTargetCallback = OnHit;
	}

	public void OnHit(int playerNum, Damageable damageable)
	{
		if (playerNum != -1)
			session.bulletProgresses[playerNum].AddOwlHit();
	}
	private Session session;
	private DamagingBullet dBullet;
}
