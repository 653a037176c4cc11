// Stand-in for UnityEngine's ParticleSystem: nothing is drawn; emitted particles are kept with
// their position and lifetime, and the modules are views on the system as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal readonly List<Particle> particles = new List<Particle>();
        internal float duration = 1f, startLifetime = 1f;
        internal int maxParticles = 1000;
        internal Vector3 shapePosition, shapeScale = Vector3.one;
        internal readonly Dictionary<int, Burst> bursts = new Dictionary<int, Burst>();
        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>
        /// Play and Stop only set the flag here: nothing is emitted, moved or aged over time,
        /// unlike Unity, which runs the system each frame.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particles.Clear(); }

        /// <summary>
        /// Every particle starts at the same spot, the transform plus the shape position, with zero
        /// velocity; shape scale is ignored. Unity spreads particles over the shape and gives them
        /// the start speed.
        /// </summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position + shapePosition, remainingLifetime = startLifetime });
        }

        /// <summary>
        /// Of the emit parameters, only velocity is used here; Unity also applies any position,
        /// lifetime, size or color that is set.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position + shapePosition, velocity = emitParams.velocity, remainingLifetime = startLifetime });
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = System.Math.Min(buffer.Length, particles.Count);
            for (int i = 0; i < n; i++) buffer[i] = particles[i];
            return n;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++) if (buffer[i].remainingLifetime > 0) particles.Add(buffer[i]);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public float startLifetimeMultiplier { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public Burst GetBurst(int index) { return ps.bursts.TryGetValue(index, out Burst b) ? b : new Burst { maxCount = 30 }; }
            public void SetBurst(int index, Burst burst) { ps.bursts[index] = burst; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 position { get { return ps.shapePosition; } set { ps.shapePosition = value; } }
            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
        }

        public struct Burst
        {
            public short maxCount { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 velocity { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }
}
