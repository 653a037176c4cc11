/*
 * Emits one particle from ps each time accumulated frame time reaches emitInterval, then restarts
 * the count at zero, dropping any time past the interval.
 */
using UnityEngine;

public class ExhaustEmitter : MonoBehaviour
{
    public ParticleSystem ps;
    public float emitInterval = 0.25f;
    private float lastEmit;

    private void Start()
    {
        
    }

    private void Update()
    {
        lastEmit += Time.deltaTime;
        if (lastEmit >= emitInterval)
        {
            ps.Emit(1);
            lastEmit = 0;
        }
    }
}
