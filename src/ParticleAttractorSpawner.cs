/*
 * Every spawnInterval, spawns a pooled FollowingParticle at each target object's position and aims
 * it at this transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleAttractorSpawner : MonoBehaviour
{
    public int direction = 1;
    private List<GameObject> targetObjects;
    private Transform tr;
    public FollowingParticle particlePrefab;
    public float spawnInterval;
    private float lastParticleSpawn;

    private void Awake()
    {
        tr = gameObject.GetComponent<Transform>();
    }

    public void Init(ref List<GameObject> targetObjects)
    {
        // The list is kept by reference, so objects the caller later adds or removes change what
        // is spawned; Init must run before Update while spawnInterval is positive.
        this.targetObjects = targetObjects;
    }

    private void Update()
    {
        // A spawnInterval of zero or less turns spawning off.
        if (spawnInterval > 0)
        {
            // The check comes before the time is added, and it is strict, so a spawn needs a full
            // interval plus one frame.
            if (lastParticleSpawn > spawnInterval)
            {
                for (int i = 0; i < targetObjects.Count; i++)
                {
                    IxnenexPoolManager.Create<FollowingParticle>(particlePrefab, targetObjects[i].transform.position, Quaternion.identity).target = this.tr;
                }
                lastParticleSpawn = 0;
            }
            lastParticleSpawn += Time.deltaTime;
        }
    }

    private void OnDestroy()
    {
        targetObjects = null;
    }
}
