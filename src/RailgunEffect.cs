/*
 * Draws a horizontal railgun beam with line renderers and a particle burst. Start caches each
 * line's width, then zeroes it so the beam stays hidden until fired. PlayEffect restores the
 * widths, stretches the particle shape along the beam, scales the burst count to the beam's length
 * and starts FireRoutine. FireRoutine thins the lines to zero over the particles' start lifetime
 * and staggers the particles' lifetimes. Start must run before PlayEffect, because it fills the
 * width and particle buffers.
 */
using UnityEngine;
using System.Collections;

public class RailgunEffect : WeaponEffect2DBase
{
    /// <summary>
    /// Beam length used when there is no hit target; also the reference length for the burst
    /// scaling.
    /// </summary>
    private static readonly Vector2 NO_HIT_RAY_LENGHT = new Vector2(640, 0);
    public ParticleSystem ps;
    public LineRenderer[] lr;
    private float[] lWidth;
    private ParticleSystem.ShapeModule shapeModule;
    private Coroutine fireRoutine;
    private ParticleSystem.Particle[] particles;
    private ParticleSystem.Burst rayBurst;
    /// <summary>
    /// The burst's maxCount as authored, read once so each shot scales from it rather than from the
    /// previous shot's value.
    /// </summary>
    private int burstCount;

    private void Start()
    {
        lWidth = new float[lr.Length];
        // Particle modules are handles that write through to the system, so this cached copy still
        // changes ps later.
        shapeModule = ps.shape;
        rayBurst = ps.emission.GetBurst(0);
        for (int i = 0; i < lr.Length; i++)
        {
            lWidth[i] = lr[i].widthMultiplier;
            lr[i].widthMultiplier = 0;
        }
        particles = new ParticleSystem.Particle[ps.main.maxParticles];
        burstCount = rayBurst.maxCount;
    }

    public override void PlayEffect(Vector2 source)
    {
        PlayEffect(source, source + NO_HIT_RAY_LENGHT);
    }

    public override void PlayEffect(Vector2 source, Vector2 target)
    {
        // A new shot stops the previous fade, so its final width reset does not cut off this beam.
        if (fireRoutine != null)
        {
            StopCoroutine(fireRoutine);
        }
        ps.Stop();
        for (int i = 0; i < lr.Length; i++)
        {
            lr[i].widthMultiplier = lWidth[i];
            lr[i].SetPosition(0, source);
            // Only target.x is used, so the beam is always horizontal at the source's height.
            lr[i].SetPosition(1, new Vector2(target.x, source.y));
        }
        // Centres the emission shape halfway along the beam and stretches its z scale to the full
        // span.
        shapeModule.position = new Vector3(Mathf.Abs(target.x - source.x)* 0.5f, shapeModule.position.y, shapeModule.position.z);
        shapeModule.scale = new Vector3(shapeModule.scale.x, shapeModule.scale.y, Mathf.Abs(target.x - source.x));

        // Mathf.Lerp clamps t, so spans of 512 or more use the full count. For example, a span of
        // 256 gives t 0.5 and factor 0.525, which is 21 of 40. A zero span gives 0.05, which
        // truncates to 2 of 40.
        rayBurst.maxCount = (short)(Mathf.Lerp(0.05f, 1f, Mathf.Abs(target.x - source.x) * 1.25f / NO_HIT_RAY_LENGHT.x) * burstCount);
        ps.emission.SetBurst(0, rayBurst);

        ps.Play();
        fireRoutine = StartCoroutine(FireRoutine(ps.main.startLifetimeMultiplier));
    }

    private IEnumerator FireRoutine(float t)
    {
        float dt = 0;
        bool processedParticles = false;
        while (dt < t)
        {
            dt += Time.deltaTime;
            // p falls linearly from 1 to 0, so line widths shrink evenly over the particles' start
            // lifetime.
            float p = (t - dt) / t;
            for (int i = 0; i < lr.Length; i++)
            {
                lr[i].widthMultiplier = lWidth[i] * p;
            }
            yield return null;
            // Waiting one frame lets the burst emit first; the lifetimes are adjusted only once
            // per shot.
            if (!processedParticles)
            {
                int amount = ps.GetParticles(particles);
                if (amount > 0)
                {
                    float minX = float.MaxValue;
                    float maxX = float.MinValue;
                    for (int i = 0; i < amount; i++)
                    {
                        if (particles[i].position.x < minX)
                        {
                            minX = particles[i].position.x;
                        }
                        if (particles[i].position.x > maxX)
                        {
                            maxX = particles[i].position.x;
                        }
                    }
                    for (int i = 0; i < amount; i++)
                    {
                        // Particles near minX keep 75% of their lifetime, and those farther along
                        // keep up to all of it, so the beam fades from the source end.
                        particles[i].remainingLifetime *= Mathf.Lerp(0.75f, 1f, (particles[i].position.x - minX) / (maxX - minX));
                    }
                    ps.SetParticles(particles, amount);
                }
                processedParticles = true;
            }
        }
        for (int i = 0; i < lr.Length; i++)
        {
            lr[i].widthMultiplier = 0;
        }
        // Clearing the handle means the next PlayEffect has nothing to stop.
        fireRoutine = null;
    }
}
