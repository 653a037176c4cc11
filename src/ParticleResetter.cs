/*
 * On each enable, clears and restarts the particle system, then returns the object to the pool
 * once elapsed time reaches the system's main duration.
 */
using UnityEngine;

public class ParticleResetter : MonoBehaviour
{
    public ParticleSystem activeSystem;
    private float maxLifeTime;
    private float currentLifeTime;

    private void OnEnable()
    {
        maxLifeTime = activeSystem.main.duration;
        currentLifeTime = 0;
        activeSystem.Clear();
        activeSystem.Play();
    }

    private void Update()
    {
        currentLifeTime += Time.deltaTime;
        if (currentLifeTime >= maxLifeTime)
        {
            IxnenexPoolManager.Return(this.gameObject);
        }
    }
}
