// Plain stand-in for Unity's engine: a particle system that holds the particles example/ emits.
// It does not simulate them; only the members the project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Color32 color;
            public float startLifetime;
            public float lifetime;
        }

        private readonly List<Particle> particles = new List<Particle>();

        public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;

        public int particleCount
        {
            get { return particles.Count; }
        }

        public void Emit(Particle particle)
        {
            particles.Add(particle);
        }

        /// <summary>
        /// Copies as many particles as fit into the array and returns how many.
        /// </summary>
        public int GetParticles(Particle[] target)
        {
            int count = Math.Min(target.Length, particles.Count);
            particles.CopyTo(0, target, 0, count);
            return count;
        }

        public void SetParticles(Particle[] source, int size)
        {
            particles.Clear();
            particles.AddRange(new ArraySegment<Particle>(source, 0, size));
        }
    }
}
