// Stand-in for the Uni Bullet Hell package: UbhShotCtrl runs its shots, each shot spawns bullets from its bullet prefab through UbhObjectPool in its pattern, lock-on shots aim at a target, bullets fly and go back to the pool.
// Angles are 2D world angles in degrees, measured like a Z rotation: 0 = up (+y), 90 = left, 180 = down, -90 (270) = right.
// A bullet flies along its own transform.up, so the bullet's rotation is Quaternion.Euler(0, 0, angle), as the game's towers turn their up axis at the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UbhMonoBehaviour : MonoBehaviour { }

public class UbhSingletonMonoBehavior<T> : UbhMonoBehaviour where T : UbhSingletonMonoBehavior<T>, new()
{
    static T s_instance;

    // The scene's instance; made on first use when the scene has none.
    public static T instance
    {
        get
        {
            if ((UnityEngine.Object)s_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                s_instance = go.AddComponent<T>();
            }
            return s_instance;
        }
    }

    protected virtual void Awake()
    {
        if ((UnityEngine.Object)s_instance == null) s_instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
}

public class UbhObjectPool : UbhSingletonMonoBehavior<UbhObjectPool>
{
    // False stops all new bullets (a shot then fires nothing); bullets already flying go on.
    public bool turnedOn = true;

    class Entry { public UbhBullet bullet; public List<GameObject> activeChildren = new List<GameObject>(); }
    readonly Dictionary<GameObject, List<Entry>> pools = new Dictionary<GameObject, List<Entry>>();

    // A ready bullet of that prefab at the position: a released copy is reused (its children as in a fresh copy), else a new copy is made.
    // The bullet's GameObject is left INACTIVE so the caller can set it up; UbhBaseShot activates it after setting speed, angle and owner.
    public UbhBullet GetBullet(GameObject prefab, Vector3 position)
    {
        if (!turnedOn || prefab == null) return null;
        if (!pools.TryGetValue(prefab, out var list)) pools[prefab] = list = new List<Entry>();
        list.RemoveAll(e => e.bullet == null);
        foreach (var e in list)
        {
            if (e.bullet.gameObject.activeSelf || e.bullet.isActive) continue;
            foreach (var c in e.activeChildren) if (c != null && !c.activeSelf) c.SetActive(true);
            e.bullet.transform.position = position;
            return e.bullet;
        }
        GameObject go = Instantiate(prefab, position, Quaternion.identity);
        go.transform.SetParent(transform, true);
        var entry = new Entry();
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
            if (t.gameObject != go && t.gameObject.activeSelf) entry.activeChildren.Add(t.gameObject);
        if (go.activeSelf) go.SetActive(false);
        entry.bullet = go.GetComponent<UbhBullet>();
        if (entry.bullet == null) entry.bullet = go.AddComponent<UbhBullet>();
        list.Add(entry);
        return entry.bullet;
    }

    public void ReleaseBullet(UbhBullet bullet, bool destroy = false)
    {
        if (bullet == null) return;
        bullet.isActive = false;
        if (destroy)
        {
            foreach (var l in pools.Values) l.RemoveAll(e => e.bullet == bullet);
            Destroy(bullet.gameObject);
        }
        else if (bullet.gameObject.activeSelf) bullet.gameObject.SetActive(false);
    }

    public int ActiveBulletCount()
    {
        int n = 0;
        foreach (var l in pools.Values) foreach (var e in l) if (e.bullet != null && e.bullet.isActive) n++;
        return n;
    }
}

public class UbhBullet : UbhMonoBehaviour
{
    public int p_playerNum = -1;
    public AllyDescriptor.AType p_allyType = AllyDescriptor.AType.NONE;
    public bool isActive { get; internal set; }

    public float m_speed;
    public float m_angle;          // degrees, 0 = up, 90 = left, -90 = right
    public bool m_sinWave;
    public float m_waveSpeed;      // degrees of wave phase per second
    public float m_waveRangeSize;  // full width of the wave, in world units
    public float m_lifeTime = 20f; // seconds before it goes back to the pool (0 = no limit)

    float elapsed;
    Vector3 basePos;

    public Vector3 direction => Quaternion.Euler(0f, 0f, m_angle) * Vector3.up;

    internal void Fire(float speed, float angle, bool sinWave, float waveSpeed, float waveRange)
    {
        m_speed = speed;
        m_angle = angle;
        m_sinWave = sinWave;
        m_waveSpeed = waveSpeed;
        m_waveRangeSize = waveRange;
        elapsed = 0f;
        basePos = transform.position;
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
        isActive = true;
    }

    protected virtual void Update()
    {
        if (!isActive) return;
        float dt = Time.deltaTime;
        elapsed += dt;
        Vector3 dir = direction;
        if (m_sinWave)
        {
            basePos += dir * (m_speed * dt);
            Vector3 side = new Vector3(-dir.y, dir.x, 0f);
            transform.position = basePos + side * (Mathf.Sin(elapsed * m_waveSpeed * Mathf.Deg2Rad) * m_waveRangeSize * 0.5f);
        }
        else
        {
            transform.position = transform.position + dir * (m_speed * dt);
        }
        if ((m_lifeTime > 0f && elapsed >= m_lifeTime) || OutOfArea())
            UbhObjectPool.instance.ReleaseBullet(this);
    }

    bool OutOfArea()
    {
        Camera cam = Camera.main;
        if (cam == null) return false;
        float h = cam.orthographicSize;
        float w = h * Mathf.Max(cam.aspect, 1f);
        Vector3 d = transform.position - cam.transform.position;
        float margin = h * 0.5f + 20f;
        return Mathf.Abs(d.x) > w + margin || Mathf.Abs(d.y) > h + margin;
    }

    protected virtual void OnDisable() { isActive = false; }
}

public abstract class UbhBaseShot : UbhMonoBehaviour
{
    public GameObject m_bulletPrefab;
    public int m_bulletNum = 1;
    public float m_bulletSpeed = 200f;
    public float m_angle = -90f;          // world angle in degrees: -90 shoots right (player), 90 shoots left (enemy)
    public bool m_relativeToRotation;     // true: m_angle is added to this object's own Z rotation
    public float m_betweenDelay;          // seconds between bullets of one shot, where the pattern uses it

    public abstract void Shot();

    protected float BaseAngle()
    {
        if (!m_relativeToRotation) return m_angle;
        Vector3 up = transform.rotation * Vector3.up;
        return m_angle + Mathf.Atan2(-up.x, up.y) * Mathf.Rad2Deg;
    }

    // One bullet from the pool, owned by the WeaponRegistrator on this object or its parents (else -1 / NONE).
    protected UbhBullet FireBullet(float angle, float speed, bool sinWave = false, float waveSpeed = 0f, float waveRange = 0f)
    {
        if (m_bulletPrefab == null) return null;
        UbhBullet b = UbhObjectPool.instance.GetBullet(m_bulletPrefab, transform.position);
        if (b == null) return null;
        WeaponRegistrator owner = GetComponentInParent<WeaponRegistrator>();
        b.p_playerNum = owner != null ? owner.playerNum : -1;
        b.p_allyType = owner != null ? owner.ownerType : AllyDescriptor.AType.NONE;
        b.Fire(speed, angle, sinWave, waveSpeed, waveRange);
        b.gameObject.SetActive(true);
        return b;
    }

    // Runs a multi-bullet pattern with m_betweenDelay between bullets (at once when 0).
    protected void Sequence(int count, Action<int> fireOne)
    {
        if (count <= 0) return;
        if (m_betweenDelay <= 0f || count == 1 || !isActiveAndEnabled)
        {
            for (int i = 0; i < count; i++) fireOne(i);
            return;
        }
        StartCoroutine(SequenceRoutine(count, fireOne));
    }

    IEnumerator SequenceRoutine(int count, Action<int> fireOne)
    {
        for (int i = 0; i < count; i++)
        {
            fireOne(i);
            if (i < count - 1) yield return new WaitForSeconds(m_betweenDelay);
        }
    }

    // Angles of a fan of n bullets centred on 'center', 'spread' degrees from first to last.
    protected static float FanAngle(float center, float spread, int n, int i) =>
        n <= 1 ? center : center - spread * 0.5f + spread * i / (n - 1);
}

// Lock-on: the target is m_targetTransform, or (when it is missing or inactive) the nearest active object tagged m_targetTagName.
internal static class UbhLockOn
{
    static Transform FindTarget(string tag, Vector3 from)
    {
        Transform best = null;
        float bestD = float.MaxValue;
        foreach (var go in EngineLoop.Objects())
        {
            if (go.tag != tag || !go.activeInHierarchy) continue;
            float d = (go.transform.position - from).sqrMagnitude;
            if (d < bestD) { bestD = d; best = go.transform; }
        }
        return best;
    }

    public static Transform Resolve(Transform current, string tag, Vector3 from)
    {
        if (current != null && current.gameObject.activeInHierarchy) return current;
        return FindTarget(tag, from) ?? current;
    }

    // World angle (0 = up) from 'from' towards 'to': the same angle the game's towers turn to.
    public static float AngleTo(Vector3 from, Vector3 to)
    {
        Vector3 d = to - from;
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90f;
    }
}

// m_bulletNum bullets straight along m_angle, m_betweenDelay apart.
public class UbhLinearShot : UbhBaseShot
{
    public override void Shot()
    {
        Sequence(m_bulletNum, i => FireBullet(BaseAngle(), m_bulletSpeed));
    }
}

public class UbhLinearLockOnShot : UbhLinearShot
{
    public Transform m_targetTransform;
    public string m_targetTagName = "Player";

    public void AimTarget()
    {
        m_targetTransform = UbhLockOn.Resolve(m_targetTransform, m_targetTagName, transform.position);
        if (m_targetTransform != null) m_angle = UbhLockOn.AngleTo(transform.position, m_targetTransform.position);
    }

    public override void Shot()
    {
        AimTarget();
        Sequence(m_bulletNum, i => FireBullet(m_angle, m_bulletSpeed));
    }
}

// m_bulletNum bullets in a fan centred on m_angle, m_spreadAngle degrees wide.
public class UbhSpreadNwayShot : UbhBaseShot
{
    public float m_spreadAngle = 30f;

    public override void Shot()
    {
        float c = BaseAngle();
        for (int i = 0; i < m_bulletNum; i++) FireBullet(FanAngle(c, m_spreadAngle, m_bulletNum, i), m_bulletSpeed);
    }
}

public class UbhSpreadNwayLockOnShot : UbhSpreadNwayShot
{
    public Transform m_targetTransform;
    public string m_targetTagName = "Player";

    public void AimTarget()
    {
        m_targetTransform = UbhLockOn.Resolve(m_targetTransform, m_targetTagName, transform.position);
        if (m_targetTransform != null) m_angle = UbhLockOn.AngleTo(transform.position, m_targetTransform.position);
    }

    public override void Shot()
    {
        AimTarget();
        for (int i = 0; i < m_bulletNum; i++) FireBullet(FanAngle(m_angle, m_spreadAngle, m_bulletNum, i), m_bulletSpeed);
    }
}

// A fan like UbhSpreadNwayShot whose bullets weave sideways as they fly.
public class UbhSinWaveBulletNwayShot : UbhBaseShot
{
    public float m_spreadAngle = 30f;
    public float m_waveSpeed = 360f;
    public float m_waveRangeSize = 40f;

    protected void FireFan(float center)
    {
        for (int i = 0; i < m_bulletNum; i++)
            FireBullet(FanAngle(center, m_spreadAngle, m_bulletNum, i), m_bulletSpeed, true, m_waveSpeed, m_waveRangeSize);
    }

    public override void Shot() { FireFan(BaseAngle()); }
}

public class UbhSinWaveBulletNwayLockOnShot : UbhSinWaveBulletNwayShot
{
    public Transform m_targetTransform;
    public string m_targetTagName = "Player";

    public void AimTarget()
    {
        m_targetTransform = UbhLockOn.Resolve(m_targetTransform, m_targetTagName, transform.position);
        if (m_targetTransform != null) m_angle = UbhLockOn.AngleTo(transform.position, m_targetTransform.position);
    }

    public override void Shot()
    {
        AimTarget();
        FireFan(m_angle);
    }
}

// m_bulletNum bullets evenly round a full circle, leaving out those within m_holeSize/2 degrees of m_holeCenterAngle.
public class UbhHoleCircleShot : UbhBaseShot
{
    public float m_holeCenterAngle = 0f;
    public float m_holeSize = 60f;

    protected void FireCircle(float holeCenter)
    {
        if (m_bulletNum <= 0) return;
        float step = 360f / m_bulletNum;
        for (int i = 0; i < m_bulletNum; i++)
        {
            float a = holeCenter + step * i;
            float off = Mathf.Abs(((a - holeCenter) % 360f + 540f) % 360f - 180f);
            if (off < m_holeSize * 0.5f) continue;
            FireBullet(a, m_bulletSpeed);
        }
    }

    public override void Shot() { FireCircle(m_holeCenterAngle); }
}

// The hole opens towards the target: the target is safe where it stands and is hit when it moves out of the gap.
public class UbhHoleCircleLockOnShot : UbhHoleCircleShot
{
    public Transform m_targetTransform;
    public string m_targetTagName = "Player";

    public void AimTarget()
    {
        m_targetTransform = UbhLockOn.Resolve(m_targetTransform, m_targetTagName, transform.position);
        if (m_targetTransform != null) m_holeCenterAngle = UbhLockOn.AngleTo(transform.position, m_targetTransform.position);
    }

    public override void Shot()
    {
        AimTarget();
        FireCircle(m_holeCenterAngle);
    }
}

[Serializable]
public class UbhShotInfo
{
    public UbhBaseShot m_shotObj;
    public float m_afterDelay;
    public UbhShotInfo() { }
    public UbhShotInfo(UbhBaseShot shot, float afterDelay) { m_shotObj = shot; m_afterDelay = afterDelay; }
}

// Fires its shots in order, waiting each one's m_afterDelay; m_loop repeats the list until stopped.
// With an empty m_shotList it fires every UbhBaseShot on this object and its children.
// Disabling the component stops the routine; m_startOnEnable starts it (after m_startDelay) whenever it is enabled.
public class UbhShotCtrl : UbhMonoBehaviour
{
    public List<UbhShotInfo> m_shotList = new List<UbhShotInfo>();
    public bool m_loop;
    public bool m_startOnEnable;
    public float m_startDelay;
    Coroutine routine;

    protected virtual void OnEnable() { if (m_startOnEnable) StartShotRoutine(m_startDelay); }
    protected virtual void OnDisable() { StopShotRoutine(); }

    public void StartShotRoutine(float startDelay = 0f)
    {
        if (!isActiveAndEnabled) return;
        StopShotRoutine();
        routine = StartCoroutine(ShotRoutine(startDelay));
    }

    public void StopShotRoutine()
    {
        if (routine != null) StopCoroutine(routine);
        routine = null;
    }

    List<UbhShotInfo> Shots()
    {
        if (m_shotList != null && m_shotList.Count > 0) return m_shotList;
        var l = new List<UbhShotInfo>();
        foreach (var s in GetComponentsInChildren<UbhBaseShot>()) l.Add(new UbhShotInfo(s, 0f));
        return l;
    }

    IEnumerator ShotRoutine(float startDelay)
    {
        if (startDelay > 0f) yield return new WaitForSeconds(startDelay);
        do
        {
            bool waited = false;
            foreach (var info in Shots())
            {
                if (info == null) continue;
                if (info.m_shotObj != null && info.m_shotObj.isActiveAndEnabled) info.m_shotObj.Shot();
                if (info.m_afterDelay > 0f) { waited = true; yield return new WaitForSeconds(info.m_afterDelay); }
            }
            if (m_loop && !waited) yield return null;
        } while (m_loop);
        routine = null;
    }
}
