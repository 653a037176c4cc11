/*
 * On each enable, bursts particles outward in a rough ring, each at a speed of 120 to 180 per
 * axis.
 */
using System;
using UnityEngine;

public class ExplosionFireworks : MonoBehaviour
{
    private const float VELOCITY_MIN = 120f;
    private const float VELOCITY_MAX = 180f;
    public ParticleSystem ps;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    private void OnEnable()
    {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        // The int Range excludes its upper bound, giving 8 to 13 particles.
        int stars = UnityEngine.Random.Range(8, 14);
        for (int i = 0; i < stars; i++)
        {
            // The angle step is about 2π divided by stars, so the particles go round the circle.
            // Sine and cosine each draw their own 1.8 to 2.2 factor and speed, which jitters every
            // direction.
            emitParams.velocity = new Vector3(UnityEngine.Random.Range(VELOCITY_MIN, VELOCITY_MAX) * Mathf.Sin(UnityEngine.Random.Range(1.8f, 2.2f) * Mathf.PI / stars * i), UnityEngine.Random.Range(VELOCITY_MIN, VELOCITY_MAX) * Mathf.Cos(UnityEngine.Random.Range(1.8f, 2.2f) * Mathf.PI / stars * i), 0);
            ps.Emit(emitParams, 1);
        }
    }
}
