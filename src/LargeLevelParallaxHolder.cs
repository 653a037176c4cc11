/*
 * Spawns background objects from IxnenexPoolManager on four independent timers: medium, small,
 * large and clouds. Each timer counts up by frame time and restarts at zero when it spawns. A
 * category is skipped when its prefab array is empty, or its flag is off for large objects and
 * clouds. SpawnCloud resets the cloud timer and, unless called manually, sets the next interval
 * from the cloud's width and speed.
 */
using System;
using UnityEngine;
public class LargeLevelParallaxHolder : MonoBehaviour {
    public GameObject[] bgPrefabsMedium;
    public GameObject[] bgPrefabsLarge;
    public GameObject[] bgPrefabsSmall;
    public GameObject cloudPrefab;
    public bool largePrefabsEnabled = true;
    public float spawnInterval = 10f;
    public float smallSpawnInterval = 5f;
    public float largeSpawnInterval = 12f;
    public bool cloudsEnabled;
    public float cloudSpawnInterval = 24f;
    private float middleSpawn;
    private float smallSpawn;
    private float largeSpawn;
    private float cloudSpawn;

    void Start() {
        // Starting at a quarter of the interval makes the first medium and large spawns come
        // sooner; for example, an interval of 10 gives the first spawn after 7.5 seconds.
        this.largeSpawn = this.largeSpawnInterval / 4f;
        this.middleSpawn = this.spawnInterval / 4f;
    }

    void Update() {
        this.middleSpawn += Time.deltaTime;
        if (this.middleSpawn >= this.spawnInterval && this.bgPrefabsMedium.Length > 0) {
            this.middleSpawn = 0f;
            // Medium objects appear at this holder's x and at a random y between -170 and 170.
            IxnenexPoolManager.Create(this.bgPrefabsMedium[UnityEngine.Random.Range(0, this.bgPrefabsMedium.Length)], new Vector3(base.transform.position.x, UnityEngine.Random.Range(170f, -170f)),
                Quaternion.identity);
        }
        this.smallSpawn += Time.deltaTime;
        if (this.smallSpawn >= this.smallSpawnInterval && this.bgPrefabsSmall.Length > 0) {
            // Small objects can appear anywhere between x 0 and 350, not only at the holder's
            // edge.
            IxnenexPoolManager.Create(this.bgPrefabsSmall[UnityEngine.Random.Range(0, this.bgPrefabsSmall.Length)], new Vector3(UnityEngine.Random.Range(0f, 350f), UnityEngine.Random.Range(170f, -170f)), Quaternion.identity);
            this.smallSpawn = 0f;
        }
        this.largeSpawn += Time.deltaTime;
        if (this.largePrefabsEnabled && this.largeSpawn >= this.largeSpawnInterval && this.bgPrefabsLarge.Length > 0) {
            this.largeSpawn = 0f;
            IxnenexPoolManager.Create(this.bgPrefabsLarge[UnityEngine.Random.Range(0, this.bgPrefabsLarge.Length)], new Vector3(base.transform.position.x, UnityEngine.Random.Range(170f, -170f), 0f), Quaternion.identity);
        }
        if (this.cloudsEnabled) {
            this.cloudSpawn += Time.deltaTime;
            if (this.cloudSpawn > this.cloudSpawnInterval) {
                this.SpawnCloud(false);
            }
        }
    }

    public GameObject SpawnCloud(bool manual = false) {
        this.cloudSpawn = 0f;
        float cloudWidth = this.cloudPrefab.GetComponent<SpriteRenderer>().bounds.size.x;
        // The cloud is centred half its width past the holder's x, so its left edge starts at the
        // holder's x.
        GameObject result = IxnenexPoolManager.Create(this.cloudPrefab, new Vector3(base.transform.position.x + cloudWidth / 2f, 0), Quaternion.identity);
        if (!manual) {
            // Interval = width / speed, so the next cloud spawns once this one has moved one full
            // width; for example, a width of 480 at speed 20 gives 24 seconds. Speed comes from
            // the first variation, not from the variation the cloud picked.
            this.cloudSpawnInterval = cloudWidth / result.GetComponent<MovableBgObject>().possibleVariations[0].xSpeed;
        }
        return result;
    }
}
