// Stand-in for the engine's legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer): they keep their settings; emitted particles are kept until their energy runs out and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, startEnergy, size, rotation, angularVelocity;
        public Color color;
    }

    public class ParticleEmitter : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool emit = true, useWorldSpace = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public Vector3 worldVelocity, localVelocity, rndVelocity;

        List<Particle> live = new List<Particle>();
        List<float> born = new List<float>();
        ParticleEmitter listOwner;

        // Drops particles whose energy is spent; a copied emitter starts with its own empty list.
        void Age()
        {
            if (listOwner != this) { live = new List<Particle>(); born = new List<float>(); listOwner = this; }
            for (int i = live.Count - 1; i >= 0; i--)
                if (Time.time - born[i] >= live[i].startEnergy) { live.RemoveAt(i); born.RemoveAt(i); }
        }

        public int particleCount { get { Age(); return live.Count; } }

        public Particle[] particles
        {
            get
            {
                Age();
                var a = live.ToArray();
                for (int i = 0; i < a.Length; i++) a[i].energy = a[i].startEnergy - (Time.time - born[i]);
                return a;
            }
            set
            {
                Age();
                live.Clear(); born.Clear();
                foreach (Particle p in value)
                    if (p.energy > 0f) { Particle q = p; q.startEnergy = p.energy; live.Add(q); born.Add(Time.time); }
            }
        }

        public void ClearParticles() { Age(); live.Clear(); born.Clear(); }

        public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 rnd = new Vector3(Random.Range(-rndVelocity.x, rndVelocity.x), Random.Range(-rndVelocity.y, rndVelocity.y), Random.Range(-rndVelocity.z, rndVelocity.z));
                Emit(transform.position, worldVelocity + transform.TransformDirection(localVelocity) + rnd, Random.Range(minSize, maxSize), Random.Range(minEnergy, maxEnergy), Color.white);
            }
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { Emit(pos, velocity, size, energy, color, 0f, 0f); }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
        {
            Age();
            if (energy <= 0f) return;
            live.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color, rotation = rotation, angularVelocity = angularVelocity });
            born.Add(Time.time);
        }
    }

    public class ParticleAnimator : Component
    {
        public bool doesAnimateColor = true, autodestruct;
        public Color[] colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };
    }

    public class ParticleRenderer : Renderer
    {
        public float lengthScale = 2f, velocityScale, maxParticleSize = 0.25f;
    }
}
