/*
 * Runs a world pickup from spawn to collection. Init sets up the tooltip, the grow-in, the
 * callback and the closed animation. Ships entering the trigger open it, receive it through
 * SetPickup and see the tooltip, and the last one to leave closes it and clears every active
 * holder. OnPickupApproved lets the callback decide and, on success, plays effects and destroys
 * the pickup. Finite pickups drift, fade and are removed after 17.5 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Rewired;

public class WeaponPickup : MonoBehaviour
{
    public delegate bool OnObjectPickup(GameObject pickupPrefab, ShipControls pickingPlayerControls);

    [HideInInspector]
    public GameObject pickupPrefab;

    public AudioClip[] pickupSounds;

    public BasicAnimation openAnimation;
    public BasicAnimation closeAnimation;
    public BonusShine activeShine;
    SpriteRenderer sr;

    /// <summary>
    /// Holders are added and removed by reference; adding the same ship twice lists it twice.
    /// </summary>
    public void MarkPickupAsActive(ShipControls sc, bool isActive)
    {
        isActivePickup = isActive;
        if (isActive)
            activePickupHolders.Add(sc);
        else
            activePickupHolders.Remove(sc);
    }

    OnObjectPickup pickupCallback;
    public PickupTooltipUI pickupUI;
    bool isActivePickup;
    List<ShipControls> activePickupHolders = new List<ShipControls>();

    public bool finite;
    float lifeTime;
    const float TOTAL_LIFETIME_FOR_FINITE_PICKUPS = 17.5f;
    bool alwaysShow;

    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {
        if (finite)
        {
            lifeTime += Time.deltaTime;
            // The last 2 s fade alpha with SmoothStep; at lifeTime 16.5 its input is (17.5 - 16.5)
            // / 2 = 0.5.
            if (lifeTime > TOTAL_LIFETIME_FOR_FINITE_PICKUPS - 2 && sr != null)
            {
                sr.color = new Color(1, 1, 1, Mathf.SmoothStep(0, 1, (TOTAL_LIFETIME_FOR_FINITE_PICKUPS - lifeTime) / 2) );
            }

            // The drift left at 30 units/s starts once lifeTime passes 3 s.
            if (lifeTime > TOTAL_LIFETIME_FOR_FINITE_PICKUPS - 14.5f)
            {
                transform.Translate(-30 * Time.deltaTime, 0, 0);
            }

            if (lifeTime > TOTAL_LIFETIME_FOR_FINITE_PICKUPS)
            {
                // The tooltip goes with the pickup. Return reports whether the pool owned the
                // object; otherwise it is destroyed.
                if (pickupUI != null)
                    Destroy(pickupUI.gameObject);
                if (!IxnenexPoolManager.Return(this.gameObject))
                    Destroy(this.gameObject);
            }
        }
    }

    IEnumerator Grow()
    {
        float t = 0;
        while (t < .5f)
        {
            // Scale grows linearly to one over 0.5 s; the final assignment covers the last frame's
            // shortfall and sets z back to 1.
            float f = t / .5f;
            this.transform.localScale = new Vector3(f, f);
            t += Time.deltaTime;
            yield return null;
        }
        this.transform.localScale = Vector3.one;
    }

    public void Init(OnObjectPickup _pickupCallback, GameObject _pickupPrefab, PickupTooltipUI _pickupUI, string _name, bool _finite, bool _alwaysShow = false)
    {
        alwaysShow = _alwaysShow;
        sr = GetComponent<SpriteRenderer>();
        finite = _finite;
        lifeTime = 0;
        pickupUI = _pickupUI;
        // Init calls pickupUI directly, so a tooltip must be passed.
        pickupUI.Init(this.transform, _name);

        this.transform.localScale = Vector3.zero;
        StartCoroutine(Grow());

        pickupCallback = _pickupCallback;
        pickupPrefab = _pickupPrefab;

        // Starts in the closed state; a trigger entry swaps to the open animation.
        if (openAnimation != null && closeAnimation != null)
        {
            openAnimation.enabled = false;
            closeAnimation.enabled = true;
        }

        // Resets the count to zero for this Init.
        triggersEntered = 0;
        if (alwaysShow && pickupUI != null)
            pickupUI.ShowTooltip();
    }

    public bool OnPickupApproved(ShipControls c)
    {
        if (pickupCallback != null)
        {

            // The callback returns whether the ship took the pickup; false leaves the pickup in
            // place and returns false.
            if (pickupCallback(pickupPrefab, c))
            {
                IxnenexPoolManager.Create(EffectDirector.activeDirector.pickupEffectPrefab, this.transform.position, Quaternion.identity);
                MusicHandler.currentHandler.PlayRandomizedAudio(pickupSounds);

                if (pickupUI != null)
                    Destroy(pickupUI.gameObject);
                // Destroyed here, not returned to the pool as in the timed removal.
                Destroy(this.gameObject);
                return true;
            }
        }

        return false;
    }

    int triggersEntered;

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Counts overlapping colliders, so only the last exit closes the pickup.
        triggersEntered++;
        if (openAnimation != null && closeAnimation != null)
        {
            closeAnimation.enabled = false;
            openAnimation.enabled = true;
            if (activeShine != null)
                activeShine.Open();
        }

        // Each entering collider is expected to carry ShipVisuals, and its ship is handed this
        // pickup.
        collider.GetComponent<ShipVisuals>().sc.SetPickup(this);

        if (!alwaysShow && pickupUI != null)
            pickupUI.ShowTooltip();
    }


    void OnTriggerExit2D(Collider2D collider)
    {
        triggersEntered--;
        if (triggersEntered <= 0)
        {
            if (openAnimation != null && closeAnimation != null)
            {
                openAnimation.enabled = false;
                closeAnimation.enabled = true;
                if (activeShine != null)
                    activeShine.Close();
            }

            // Walks from the end, which stays valid if SetPickup(null) removes the holder from
            // this list.
            for (int i = activePickupHolders.Count - 1; i >= 0; i--)
            {
                activePickupHolders[i].SetPickup(null);
            }
            if (!alwaysShow && pickupUI != null)
                pickupUI.HideToolltip();
        }
    }
}
