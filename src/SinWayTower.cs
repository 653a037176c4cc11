/*
 * Keeps a tower turned toward the target that its lock-on sine-wave shot aims at once in Start.
 */
using UnityEngine;

public class SinWayTower : MonoBehaviour
{
    private UbhSinWaveBulletNwayLockOnShot lockShot;

    // Start is called before the first frame update
    void Start()
    {
        lockShot = GetComponentInChildren<UbhSinWaveBulletNwayLockOnShot>();
        lockShot.AimTarget();
    }

    // Update is called once per frame
    void Update()
    {
        if (lockShot.m_targetTransform != null)
        {
            var relativePosition = lockShot.m_targetTransform.position - transform.position;
            // Subtracting 90 degrees points the tower's local up axis at the target. Slerp clamps
            // its factor to 1 below 360 fps, so the turn is practically immediate.
            var rotation = Quaternion.AngleAxis(Mathf.Atan2(relativePosition.y, relativePosition.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 360f);
        }
    }
}
