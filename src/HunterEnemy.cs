/*
 * Repeats a laser cycle while the object is enabled. Update starts FireLasers whenever no run is
 * active, and each run waits 3 s, aims for 2 s, fires for 4 s and clears its handle, giving a 9 s
 * period.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HunterEnemy : MonoBehaviour
{
    Coroutine activeCoroutine;
    public LaserRay aimingRay;
    public LaserRay firingRay;

    /// <summary>
    /// Clearing the handle lets Update begin a fresh cycle when the object is enabled again.
    /// </summary>
    void OnDisable()
    {
        aimingRay.TurnOff(true);
        firingRay.TurnOff(true);
        StopAllCoroutines();
        activeCoroutine = null;
    }

    IEnumerator FireLasers()
    {
        yield return new WaitForSeconds(3f);
        aimingRay.gameObject.SetActive(true);
        aimingRay.TurnOn();

        yield return new WaitForSeconds(2f);
        aimingRay.TurnOff(false);
        firingRay.gameObject.SetActive(true);
        firingRay.TurnOn();


        yield return new WaitForSeconds(4f);
        firingRay.TurnOff(false);
        activeCoroutine = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (activeCoroutine == null)
        {
            activeCoroutine = StartCoroutine(FireLasers());
        }
    }
}
