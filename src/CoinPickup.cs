/*
 * Coin collectible that is returned to IxnenexPoolManager rather than destroyed. OnEnable resets
 * the timer and scale, and it allows leftward drift when the session shows FLOATING_COIN_ERROR for
 * player 0, or for player 1 when more than one player is present. A finite coin drifts after its
 * first second, shrinks during its tenth and returns to the pool after ten. Touching it scores,
 * spawns the pickup effect and returns the coin.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour
{
    public AudioClip[] pickupSounds;
    public ulong scoreValue = 10;
    public bool finite = true;
    public bool canMove;

    private float lifeTime = 0.0f;

    void Start() { }

    void Update()
    {
        this.lifeTime += Time.deltaTime;

        if (this.finite)
        {
            // Returning here resets nothing until OnEnable runs on the next reuse.
            if (this.lifeTime > 10f)
            {
                IxnenexPoolManager.Return(this.gameObject);
            }
            else if (this.lifeTime > 9f)
            {
                // Lerp clamps t, so at 9.5 s the scale is 0.5 and it reaches zero by 10 s.
                this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, this.lifeTime - 9f);
            }
            else if (this.lifeTime > 1f && canMove)
            {
                this.transform.Translate(-30 * Time.deltaTime, 0, 0);
            }
        }

        // Checked even when finite is false, so every coin grows in over its first second.
        if (this.lifeTime < 1f)
        {
            this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, this.lifeTime);
        }
    }

    void OnEnable()
    {
        canMove = false;
        if (Session.getInstance().HasPickup(0, PickupDescriptor.PICKUP_TYPE.FLOATING_COIN_ERROR))
        {
            canMove = true;
        }
        if (Session.getInstance().currentPlayerAmount > 1 && Session.getInstance().HasPickup(1, PickupDescriptor.PICKUP_TYPE.FLOATING_COIN_ERROR))
        {
            canMove = true;
        }
        this.transform.localScale = Vector3.zero;
        this.lifeTime = 0.0f;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        MusicHandler.currentHandler.PlayRandomizedAudio(this.pickupSounds, 0.9f, 1.0f);
        MasterLevelManager.activeManager.IncreaseScore(this.scoreValue);
        IxnenexPoolManager.Create(EffectDirector.activeDirector.pickupEffectPrefab, this.transform.position, Quaternion.identity);
        IxnenexPoolManager.Return(this.gameObject);

        Damageable d = collider.GetComponent<Damageable>();

        // A playerNum below zero skips the lookup, so only a player collider can trigger the
        // COINSMITH heal of 0.1 for everyone.
        if (d != null && d.playerNum > -1)
        {
            Session session = MasterLevelManager.activeManager.session;
            if (session.players[d.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.COINSMITH))
            {
                MasterLevelManager.activeManager.HealAll(0.1f);
            }
        }

    }
}
