/*
 * Drifts a pooled mine left at 40 units per second and returns it to the pool once it passes x =
 * -350, or with an explosion when its Damageable dies.
 */
using UnityEngine;

public class StraightMovingMine : MonoBehaviour
{
    private Damageable damageable;

    void OnEnable()
    {
        if (damageable == null)
        {
            damageable = GetComponent<Damageable>();
        }

        // Runs in OnEnable, so health and the death callback are set up each time the mine is
        // enabled.
        damageable.Init();
        damageable.deathCallbacks.Add(OnDeath);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(-40 * Time.deltaTime, 0, 0);

        if (transform.position.x < -350)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private void OnDeath(GameObject obj)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
