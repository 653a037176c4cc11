using UnityEngine;

public class LinearTower : MonoBehaviour
{
    UbhLinearLockOnShot lockShot;

    // Start is called before the first frame update
    void Start()
    {
        lockShot = GetComponentInChildren<UbhLinearLockOnShot>();
        lockShot.AimTarget();
    }

    // Update is called once per frame
    void Update()
    {
        if (lockShot.m_targetTransform != null)
        {
            var relative = lockShot.m_targetTransform.position - transform.position;
            // Subtracting 90 degrees points the sprite's up axis at the target.
            var angle = Quaternion.AngleAxis((Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg) - 90, Vector3.forward);
            // The large factor makes the Slerp clamp to 1, so in practice the tower snaps to face
            // the target.
            transform.rotation = Quaternion.Slerp(transform.rotation, angle, Time.deltaTime * 360);
        }

    }
}
