/*
 * Grows the object from zero to its authored scale over expandTime, then shrinks it back to zero
 * over shrinkTime, both eased with SmoothStep, and restarts from zero on every enable. Awake
 * records the authored scale before OnEnable zeroes it.
 */
using UnityEngine;

public class LightOverlay : MonoBehaviour
{
    public SpriteRenderer sr;
    private bool expanding;
    public float expandTime;
    public float shrinkTime;
    private float lifeTime;
    Vector3 originalScale;

    private void Awake()
    {
        originalScale = this.transform.localScale;
    }

    private void OnEnable()
    {
        expanding = true;
        lifeTime = 0;
        gameObject.transform.localScale = Vector3.zero;
    }

    private void Update()
    {
        lifeTime += Time.deltaTime;
        if (expanding)
        {
            gameObject.transform.localScale = Vector3.Lerp(Vector3.zero, originalScale, Mathf.SmoothStep(0f, 1f, lifeTime / expandTime));
            if (lifeTime > expandTime)
            {
                // SmoothStep clamps, so the frame that passes expandTime already shows full scale,
                // and the timer restarts for the shrink phase.
                expanding = false;
                lifeTime = 0;
            }
        }
        else
        {
            // After shrinkTime, the scale stays at zero while the object remains active.
            gameObject.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, Mathf.SmoothStep(0f, 1f, lifeTime / shrinkTime));
        }
    }

}
