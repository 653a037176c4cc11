/*
 * Turns a turret each frame toward the target picked by its child lock-on shot, which is found and
 * told to aim once at Start.
 */
using UnityEngine;

public class TrippleShootingTurret : MonoBehaviour
{
    private UbhSpreadNwayLockOnShot lockShot;
    private void Start()
    {
        lockShot = GetComponentInChildren<UbhSpreadNwayLockOnShot>();
        lockShot.AimTarget();
    }
    void Update()
    {
        if (lockShot.m_targetTransform != null)
        {
            Vector3 targetDir = lockShot.m_targetTransform.position - transform.position;
            Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(targetDir.y, targetDir.x) * 180 / Mathf.PI - 90, Vector3.forward);
            // Slerp clamps its fraction to 1, so below 360 frames per second this snaps straight
            // onto the aim.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 360f);
        }
    }
}
