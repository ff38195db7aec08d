/*
 * Emits single particles from a legacy ParticleEmitter at contact points, rate-limited per caller
 * and only when the contact is strong enough. Awake finds the emitter and turns its maximum
 * emission rate into a minimum gap between particles. EmitParticle then jitters position, size,
 * rotation, spin and lifetime before emitting.
 */
using System;
using UnityEngine;

public class SyberioContactParticleSystem : MonoBehaviour
{
    public void Awake()
    {
        // An emitter set in the inspector wins; otherwise the one on this GameObject is used.
        if ( null == particleEmitter )
        {
            particleEmitter = base.particleEmitter;
        }

        if ( null != particleEmitter )
        {
            // Example: maxEmission 20 gives 0.05 seconds between particles. A maxEmission of zero
            // gives an infinite gap, so nothing is ever emitted.
            timeBetweenParticles = 1.0f / particleEmitter.maxEmission;
        }
    }

    /// <summary>
    /// The caller keeps lastEmitTime, so each caller's own variable is throttled independently. It
    /// is updated only when a particle is actually emitted.
    /// </summary>
    public void EmitParticle( ref float lastEmitTime, float contactFactor, Vector3 pos, Vector3 velocity, float size )
    {
        if ( null != particleEmitter && contactFactor > emitThreshold && ( Time.time - lastEmitTime ) >= timeBetweenParticles )
        {
            pos.x += UnityEngine.Random.Range(-positionVariance.x, positionVariance.x);
            pos.y += UnityEngine.Random.Range(-positionVariance.y, positionVariance.y);
            pos.z += UnityEngine.Random.Range(-positionVariance.z, positionVariance.z);

            size *= UnityEngine.Random.Range(particleEmitter.minSize, particleEmitter.maxSize);
            float startRotation = randomStartAngle ? UnityEngine.Random.Range(-360.0f, 360.0f) : 0.0f;
            float angularVelocity = this.angularVelocity + UnityEngine.Random.Range(-rndAngularVelocity, rndAngularVelocity);

            float energy = UnityEngine.Random.Range(particleEmitter.minEnergy, particleEmitter.maxEnergy);

            particleEmitter.Emit(pos, velocity, size, energy, Color.white, startRotation, angularVelocity);

            lastEmitTime = Time.time;
        }
    }

    [SerializeField]
    private float emitThreshold = 0.0f;

    [SerializeField]
    public ParticleEmitter particleEmitter;

    [SerializeField]
    Vector3 positionVariance = new Vector3(1, 1, 1);

    [SerializeField]
    private bool randomStartAngle = false;

    [SerializeField]
    private float angularVelocity = 0;

    [SerializeField]
    private float rndAngularVelocity = 0;

    private float timeBetweenParticles = 0.0f;
}
