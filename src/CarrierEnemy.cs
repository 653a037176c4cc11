using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Smaller carrier that fires its broadsiders in sequence every LAST_BROADISDER_DELAY seconds while
/// alive.
/// </summary>
public class CarrierEnemy : MonoBehaviour
{
    private Damageable damageable;
    private float lifeTime;
    public GameObject[] broadSiders;
    const float LAST_BROADISDER_DELAY = 6f;


    /// <summary>
    /// OnEnable resets the timer and the broadsiders so a pooled instance starts a fresh cycle on
    /// reuse; a volley cut short by the pool leaves its broadsider on.
    /// </summary>
    void OnEnable()
    {
        if (damageable == null)
        {
            damageable = GetComponent<Damageable>();
        }
        lifeTime = 0;
        for (int i = 0; i < broadSiders.Length; i++)
        {
            broadSiders[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    IEnumerator FireBroadsiders()
    {
        // Stops part way through a volley if the carrier dies.
        for (int i = 0; i < broadSiders.Length && !damageable.isDead; i++)
        {
            broadSiders[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            broadSiders[i].gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;

        if (lifeTime > LAST_BROADISDER_DELAY && !damageable.isDead)
        {
            StartCoroutine(FireBroadsiders());
            lifeTime = 0f;
        }
    }
}
