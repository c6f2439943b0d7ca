// Stand-in for the engine's ParticleSystem as the scripts use it: it keeps its live particles (Emit
// adds them at the system's position, GetParticles reads them, SetParticles replaces them) and the
// module settings (main start colour, emission on/off, shape from a mesh renderer). Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Box = 5, Mesh = 6, MeshRenderer = 13 }

    public partial class ParticleSystem : Component
    {
        readonly List<Particle> live = new List<Particle>();
        Color mainStartColor = Color.white;
        bool emissionEnabled = true;
        ParticleSystemShapeType shapeType;
        MeshRenderer shapeRenderer;

        public int particleCount { get { return live.Count; } }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 rotation3D;
            public float startSize;
            public Color32 startColor;
            public uint randomSeed;
            public float startLifetime;
        }

        public struct EmitParams
        {
            public Vector3 position;
            public Color32 startColor;
            public float startLifetime;
            public float startSize;
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient { color = c }; }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get { return system.mainStartColor; } set { system.mainStartColor = value.color; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public ParticleSystemShapeType shapeType { get { return system.shapeType; } set { system.shapeType = value; } }
            public MeshRenderer meshRenderer { get { return system.shapeRenderer; } set { system.shapeRenderer = value; } }
        }

        public MainModule main { get { return new MainModule { system = this }; } }
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        public ShapeModule shape { get { return new ShapeModule { system = this }; } }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                live.Add(new Particle { position = transform.position, startSize = 1, startColor = mainStartColor, randomSeed = (uint)Random.Range(0, int.MaxValue), startLifetime = 1 });
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
                live.Add(new Particle { position = emitParams.position, startSize = emitParams.startSize, startColor = emitParams.startColor, startLifetime = emitParams.startLifetime });
        }

        /// <summary>Copies the live particles, oldest first, as far as the array holds; returns how many.</summary>
        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, live.Count);
            live.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>The first size particles of the array become the live ones.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            live.Clear();
            for (int i = 0; i < size; i++) live.Add(particles[i]);
        }
    }
}
