using UnityEngine;

public class HoleCircleTower : MonoBehaviour
{
    UbhHoleCircleLockOnShot lockShot;

    // Start is called before the first frame update
    void Start()
    {
        lockShot = GetComponentInChildren<UbhHoleCircleLockOnShot>();
    }

    // Update is called once per frame
    void Update()
    {

        if (lockShot.m_targetTransform != null)
        {
            var relative = lockShot.m_targetTransform.position - transform.position;
            // Atan2 gives the angle from the +x axis; subtracting 90 degrees makes the sprite's up
            // axis point at the target.
            var angle = Quaternion.AngleAxis((Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg) - 90, Vector3.forward);
            // With a factor of 360, the Slerp parameter reaches 1 at any frame time of about 2.8
            // ms or more, so the tower snaps to the target almost every frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, angle, Time.deltaTime * 360);
        }

    }
}
