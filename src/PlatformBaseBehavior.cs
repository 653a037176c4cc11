/*
 * Drives a pooled platform whose turret must die before the platform can be damaged. Either
 * InitPlatform overload ends in BaseInit, which re-arms the turret and both Damageables and turns
 * the platform collider off. When the turret dies, the collider comes on and Update burns the
 * platform. When the platform dies, a coroutine shrinks it with explosions and returns it to the
 * pool, and OnDisable returns its flame.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class PlatformBaseBehavior : MonoBehaviour
{
    /// <summary>
    /// Seconds for the eased move from startPos to targetPos. A negative value turns that move off.
    /// </summary>
    float takePositionTime = 2f;
    Collider2D platformCollider;
    WaypointFollower activeWaypointMover;
    Damageable turret;
    float lifeTime = 0f;
    float lastBurnTime = 0f;

    Vector3 startPos;
    Vector3 targetPos;

    GameObject burningFlame;
    [HideInInspector]
    public Damageable platformHandler;
    // Start is called before the first frame update

    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Eases in and out with SmoothStep. On the frame lifeTime passes takePositionTime, the
        // position is snapped to targetPos.
        if (lifeTime < takePositionTime)
        {
            transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0, 1, lifeTime / takePositionTime));
            lifeTime += Time.deltaTime;
            if (lifeTime > takePositionTime)
            {
                transform.position = targetPos;
            }
        }

        // The collider is on only between turret death and platform death, so burning applies only
        // then. It deals 1 damage every 0.5 s, or 2 per second, so a 20 HP platform burns out in
        // about 10 s.
        if (platformCollider.enabled == true)
        {
            lastBurnTime += Time.deltaTime;
            if (lastBurnTime > 0.5f)
            {
                lastBurnTime = 0f ;
                platformHandler.TakeDamage(1f);
            }
        }

        
    }

    void OnTurretDeath(GameObject deadObject)
    {
        turret.gameObject.SetActive(false);
        platformCollider.enabled = true;

        var expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, turret.transform.position, UIUtil.RandomAngle());
        float scale = Random.Range(0.45f, 0.55f);
        expl.transform.localScale = new Vector3(scale, scale);
        burningFlame = IxnenexPoolManager.Create(EffectDirector.activeDirector.flamePrefab, turret.transform.position + new Vector3(0, 5, 0), Quaternion.identity);
        // The flame is tied to this platform's sprite and kept in burningFlame so OnDisable can
        // return it to the pool.
        burningFlame.GetComponent<BurningFlame>().Init(GetComponent<SpriteRenderer>());
    }

    public void InitPlatform(Path _path, float speed)
    {
        if (activeWaypointMover == null)
        {
            activeWaypointMover = GetComponent<WaypointFollower>();
        }
        // With takePositionTime at -1 and lifeTime at -0.9, the eased move in Update never runs,
        // leaving movement to the WaypointFollower.
        takePositionTime = -1f;
        lifeTime = takePositionTime + 0.1f;
        activeWaypointMover.Init(_path, speed, false);
        BaseInit(Vector3.one);
        
    }
    public void InitPlatform(float startx, float starty, float targetx, float targety, float _takePositionTime = 2f, float baseScale=1f)
    {
        takePositionTime = _takePositionTime;

        targetPos = new Vector3(targetx, targety, 0);
        lifeTime = 0f;
        startPos = new Vector3(startx, starty, 0);
        transform.position = startPos;
        BaseInit(new Vector3(baseScale, baseScale));
        

    }
    void BaseInit(Vector3 scale)
    {
         
        lastBurnTime = 0f;
        
        transform.localScale = scale;
        if (turret == null)
        {
            // Looks up the child named PlatformTurret once and reuses it when the platform is
            // reused. The turret is re-enabled because a previous turret death disabled it.
            turret = transform.Find("PlatformTurret").gameObject.GetComponent<Damageable>();
        }
        turret.gameObject.SetActive(true);
        turret.Init();
        turret.deathCallbacks.Add(OnTurretDeath);
        if (platformCollider == null)
        {
            platformCollider = GetComponent<Collider2D>();
        }
        // The collider starts off, so while the turret lives the platform can't be hit and takes
        // no burn damage.
        platformCollider.enabled = false;
        
        if (platformHandler == null)
        {
            platformHandler = GetComponent<Damageable>();
        }
        platformHandler.Init();
        platformHandler.deathCallbacks.Add(OnPlatformDeath);
    }

    public void OnPlatformDeath(GameObject deadObject)
    {
        StartCoroutine(PlatformDeathProcess());
    }

    public IEnumerator PlatformDeathProcess()
    {
        // Turning the collider off also stops the burn damage in Update during the death sequence.
        platformCollider.enabled = false;
        float baseScale = transform.localScale.x;
        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Shrinks to 70% of its given scale over 2 seconds, with an explosion every 0.25 s.
            float scale = 1 - (t / 2) * 0.3f;
            transform.localScale = new Vector3(baseScale * scale, baseScale * scale);
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                var expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                scale = t / 2f;
                expl.transform.localScale = new Vector3(0.4f - 0.2f * scale, 0.4f - 0.2f * scale);
            }
            yield return null;
        }
        EffectDirector.activeDirector.camera.Shake(5f, 0.5f);
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }

    void OnDisable()
    {
        
        if (burningFlame != null)
        {
            IxnenexPoolManager.Return(burningFlame);
            burningFlame = null;
        }
    }
}
