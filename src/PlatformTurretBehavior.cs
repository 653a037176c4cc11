using UnityEngine;

public class PlatformTurretBehavior : MonoBehaviour
{
    UbhSinWaveBulletNwayLockOnShot sinWaveShot;

    // Start is called before the first frame update
    void Start()
    {
        sinWaveShot = GetComponentInChildren<UbhSinWaveBulletNwayLockOnShot>();
        sinWaveShot.AimTarget();
    }

    // Update is called once per frame
    void Update()
    {
        if (sinWaveShot.m_targetTransform != null)
        {

            var relative = sinWaveShot.m_targetTransform.position - transform.position;
            // Subtracting 90 degrees aims the sprite's up axis rather than its right axis at the
            // target.
            var angle = Quaternion.AngleAxis((Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg) - 90, Vector3.forward);

            // Time.deltaTime * 360 is above 1 at normal frame rates, so the Slerp clamps to 1 and
            // the turret turns instantly.
            transform.rotation = Quaternion.Slerp(transform.rotation, angle, Time.deltaTime * 360);
        }

    }
}
