/*
 * Shakes the camera around a resting position and can vibrate players' gamepads. Shake records an
 * amplitude scaled by the screenshake setting, together with a duration. Update then offsets the
 * transform randomly from originalPosition each frame until that duration runs out, and puts it
 * back. ChangeOriginalPosition moves the resting point so later shakes center on it.
 */
using UnityEngine;
using Rewired;

public class BattleCamera : MonoBehaviour
{
    private Vector3 originalPosition;
    private float shakeAmount;
    private float shakeTime;
    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.position;
    }

    public void ChangeOriginalPosition(Vector3 newPos)
    {
        originalPosition = newPos;
        transform.position = originalPosition;
    }

    void Update()
    {
        // While timeScale is 0.02 or below the shake holds still and shakeTime is not used up.
        if (shakeTime > 0 && Time.timeScale > 0.02f)
        {
            shakeTime -= Time.deltaTime;
            // Each offset uses the x of a separate insideUnitSphere sample, within -1 to 1, so
            // every axis stays within shakeAmount. z is set to 0.
            transform.position = originalPosition + new Vector3(Random.insideUnitSphere.x * shakeAmount, Random.insideUnitSphere.x * shakeAmount);

            if (shakeTime <= 0)
            {
                transform.position = originalPosition;
            }
        }
    }

    public void Shake(float amount, float time, bool vibrateGamepad = false)
    {
        
        Session session = Session.getInstance();

        if (session.settings.screenshakeEnabled)
        {
            // A new shake replaces the current one only if it is stronger or none is running. A
            // weaker shake during a stronger one is dropped, vibration included.
            if (shakeAmount < amount * session.settings.screenshakeAmount || shakeTime <= 0)
            {
                if (vibrateGamepad)
                    for (int k = 0; k < session.currentPlayerAmount; k++)
                    {
                        var controller = ReInput.players.GetPlayer(k).controllers.GetLastActiveController();
                        if (controller != null && controller.type == ControllerType.Joystick && session.settings.vibrationAmount[k] > 0.05f)
                        {
                            // Drives motors 0 and 1 at about a third of the player's vibration
                            // setting for the shake's duration. Controllers that are not
                            // joysticks, or whose setting is 0.05 or less, are skipped.
                            ReInput.players.GetPlayer(k).SetVibration(0, (session.settings.vibrationAmount[k]) / 3.01f, time);
                            ReInput.players.GetPlayer(k).SetVibration(1, (session.settings.vibrationAmount[k]) / 3.01f, time);
                        }
                    }
                shakeAmount = amount * session.settings.screenshakeAmount;
                shakeTime = time;
            }
        }
    }
}
