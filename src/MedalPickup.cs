/*
 * Medal collectible with the coin's pooled lifecycle, but with twice the lifetime and half the
 * drift speed. OnEnable resets the timer and scale and applies the same FLOATING_COIN_ERROR check
 * for drift. Update grows it over the first second, drifts it left while canMove is set, shrinks
 * it during the twentieth second and returns it to the pool at twenty. Collecting it adds score,
 * counts down one part for a ship slot picked by medalType, spawns the effect and returns the
 * medal.
 */
using UnityEngine;

public class MedalPickup : MonoBehaviour
{
    public Sprite[] medalSprites;
    public AudioClip[] pickupSounds;

    public int medalType = 0;
    public ulong scoreValue = 10;
    private bool canMove;
    private float lifeTime = 0.0f;

    void Start() { }

    /// <summary>
    /// Until this runs, scoreValue keeps its default of 10 and the sprite is unchanged.
    /// </summary>
    public void Init(int _medalType)
    {
        this.medalType = _medalType;
        // medalType indexes medalSprites, so it must be non-negative and below the array's length.
        this.GetComponent<SpriteRenderer>().sprite = this.medalSprites[this.medalType];
        // Score scales with the type. Type 0 gives 150 and type 2 gives 450.
        this.scoreValue = 150 * (ulong)(this.medalType + 1);
    }

    void Update()
    {
        this.lifeTime += Time.deltaTime;

        if (this.lifeTime > 20f)
        {
            IxnenexPoolManager.Return(this.gameObject);
        }
        else if (this.lifeTime > 19f)
        {
            // At 19.5 s the clamped Lerp gives scale 0.5, and it reaches zero by 20 s.
            this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, this.lifeTime - 19f);
        }
        else if (this.lifeTime > 1f && canMove)
        {
            this.transform.Translate(-15 * Time.deltaTime, 0, 0);
        }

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
        // The index is SHIP_THREE's value plus medalType, so type 0 counts down SHIP_THREE's slot
        // and type 1 the slot after it; a slot already at zero stays at zero.
        if (Session.getInstance().partsToUnlockShip[(int)ShipDescriptor.SHIP_TYPE.SHIP_THREE + this.medalType] > 0)
        {
            Session.getInstance().partsToUnlockShip[(int)ShipDescriptor.SHIP_TYPE.SHIP_THREE + this.medalType]--;
        }
        IxnenexPoolManager.Create(EffectDirector.activeDirector.pickupEffectPrefab, this.transform.position, Quaternion.identity);
        IxnenexPoolManager.Return(this.gameObject);
    }
}
