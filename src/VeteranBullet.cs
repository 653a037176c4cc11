/*
 * Counts each hit reported by the attached DamagingBullet as a veteran hit for the shooting
 * player, skipping player number -1.
 */
using UnityEngine;

public class VeteranBullet : MonoBehaviour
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
			session.bulletProgresses[playerNum].AddVeteranHit();
	}

	private Session session;
	private DamagingBullet dBullet;
}
