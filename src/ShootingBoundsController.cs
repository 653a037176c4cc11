/*
 * Switches a shot controller off while its object is outside x -350 to 350 or y -170 to 170, and
 * switches it back on once the object returns.
 */
using UnityEngine;

public class ShootingBoundsController : MonoBehaviour
{
    private UbhShotCtrl controller;

    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponent<UbhShotCtrl>();

        // Falls back to a child's controller when the object has none of its own.
        if (controller == null)
        {
            controller = GetComponentInChildren<UbhShotCtrl>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (controller.enabled)
        {
            if (transform.position.x < -350 || transform.position.x > 350
                || transform.position.y < -170 || transform.position.y > 170)
            {
                controller.StopShotRoutine();
                controller.enabled = false;
            }
        }
        else
        {

            // Both checks are strict, so on an exact edge such as x = 350 the current state is
            // kept.
            if (transform.position.x > -350 && transform.position.x < 350
                && transform.position.y > -170 && transform.position.y < 170)
            {
                controller.enabled = true;
            }
        }
    }
}
