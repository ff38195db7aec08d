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
        public bool emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, maxEmission = 50f;
        public Vector3 localVelocity;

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
        public Color[] colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };
    }

    public class ParticleRenderer : Renderer
    {
        public float lengthScale = 2f;
    }
}
