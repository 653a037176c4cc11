/*
 * Shows a muzzle flash on each shot and, without an animation, shrinks it away over
 * muzzleDisappearTime.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
    public BasicAnimation muzzleAnim;
    private Vector3 initialScale;
    public GameObject burstParticles;
    public ParticleSystem cartridgeParticleHolder;
    public short cartridgeAmount = 1;
    public float muzzleDisappearTime = 0.15f;

    private float lastShot;

    private void Awake()
    {
        initialScale = transform.localScale;
        // The flash stays hidden until the first OnShot restores the stored scale.
        transform.localScale = Vector3.zero;
    }

    void Start()
    {
        
    }

    public void Update()
    {
        // Runs only without muzzleAnim. For example, with 0.15 s, after 0.075 s the remaining
        // fraction is 0.5 and SmoothStep gives scale 0.5. It stops once lastShot falls to 0.01,
        // leaving a tiny scale, and z becomes 0.
        if (muzzleAnim == null && lastShot > 0.01f)
        {
            lastShot -= Time.deltaTime;
            float scale = Mathf.SmoothStep(0, 1f, lastShot / muzzleDisappearTime);
            transform.localScale = new Vector3(scale, scale);
        }
    }

    public void OnShot()
    {
        transform.localScale = initialScale;
        lastShot = muzzleDisappearTime;
        if(muzzleAnim)
        {
            muzzleAnim.Restart();
        }
        if (burstParticles != null)
        {
            // The rotation's z component is negated, which for a pure z rotation gives the
            // opposite angle.
            IxnenexPoolManager.Create(burstParticles, transform.position, new Quaternion(transform.rotation.x, transform.rotation.y, -transform.rotation.z, transform.rotation.w));
        }
        if (cartridgeParticleHolder != null && cartridgeAmount > 0)
        {
            cartridgeParticleHolder.Emit(cartridgeAmount);
        }
    }
}
