/*
 * Sets the sibling DamagingBullet's hit callback, replacing any earlier one, so each hit with a
 * player number other than -1 adds a girl hit to that player's progress.
 */
using UnityEngine;

public class GirlBullet : MonoBehaviour {
    private Session session;
    private DamagingBullet dBullet;
	// Use this for initialization
	public void Start () {
        this.session = Session.getInstance();
        this.dBullet = this.GetComponent<DamagingBullet>();
        this.dBullet.hitTargetCallback = OnHit;
    }
	
	public void OnHit(int playerNum, Damageable damageable)
    {
        if (playerNum != -1)
        {
            this.session.bulletProgresses[playerNum].AddGirlHit();
        }
    }
}
