using UnityEngine;

/// <summary>
/// One wheel of a car driven by SyberioCarController. It finds the ground with a ray cast down from
/// its centre, reaching radius + groundReach. While it touches, it gives the car drive, brake
/// and sideways grip as impulses at the contact point, together limited by what the tyre can hold:
/// grip x GripScale x tractionGripScale x the wheel's share of the car's weight. Whatever the tyre
/// cannot hold slides: the wheel then lays skid marks and emits contact particles.
/// </summary>
public class SyberioWheel : MonoBehaviour
{
    private const float Gravity = 9.81f;

    public float radius = 0.35f;
    // How far below its resting height the wheel still finds the ground.
    public float groundReach = 2.0f;
    public float grip = 1.0f;
    public float maxSteeringAngle = 30.0f;
    public bool driveWheel = false;
    public bool steerWheel = false;
    // Sideways grip kept by a wheel under full handbrake; the handbrake acts on the wheels that do
    // not steer.
    public float handbrakeGrip = 0.5f;
    public float skidIntensity = 3.0f;
    public float skidWidth = 0.25f;
    public SyberioContactParticleSystem contactParticles = null;

    /// <summary>
    /// Grip multiplier the boost changes while it runs.
    /// </summary>
    public float GripScale = 1.0f;

    /// <summary>
    /// Grip multiplier the traction helper lowers against sliding.
    /// </summary>
    public float tractionGripScale = 1.0f;

    /// <summary>
    /// Steering of this wheel, -1 (full left) to 1 (full right); always 0 on a wheel that does not
    /// steer.
    /// </summary>
    public float steering { get; private set; }

    public bool IsContacting { get; private set; }
    public Vector3 ContactPoint { get; private set; }
    public Vector3 ContactNormal { get; private set; }

    /// <summary>
    /// How far the wheel centre is above its resting height on the ground.
    /// </summary>
    public float GroundGap { get; private set; }

    /// <summary>
    /// Share of the wanted force the tyre could not hold in the last step, 0 (gripping) to 1.
    /// </summary>
    public float Slide { get; private set; }

    private Vector3 heading;
    private Vector3 side;
    private float driveImpulse;
    private float brakeImpulse;
    private float gripImpulse;
    private float longImpulse;
    private float latImpulse;
    private int lastSkid = -1;
    private float lastEmitTime = 0.0f;
    private SyberioSkidmarks skidmarks;

    void Start()
    {
        this.skidmarks = (SyberioSkidmarks)FindObjectOfType(typeof(SyberioSkidmarks));
        if (null == this.contactParticles && null != this.skidmarks)
        {
            this.contactParticles = this.skidmarks.DefaultContactParticleSystem;
        }
    }

    /// <summary>
    /// Casts down from the wheel centre along the car's down axis. The car's own colliders,
    /// triggers (checkpoints, pick-ups) and faces turned away from the sky (a track's underside)
    /// are not ground.
    /// </summary>
    public bool FindGround(Transform car)
    {
        float reach = this.radius + this.groundReach;
        this.IsContacting = false;
        foreach (RaycastHit hit in Physics.RaycastAll(base.transform.position, -car.up, reach))
        {
            if (hit.distance <= reach && hit.normal.y > 0.0f && !hit.collider.isTrigger && hit.collider.transform.root != car.root)
            {
                reach = hit.distance;
                this.IsContacting = true;
                this.ContactPoint = hit.point;
                this.ContactNormal = hit.normal;
                this.GroundGap = hit.distance - this.radius;
            }
        }
        return this.IsContacting;
    }

    /// <summary>
    /// Sets the wheel up for one physics step: its heading on the ground, the drive and brake it
    /// passes on and the most its tyre holds.
    /// </summary>
    public void BeginStep(float steer, float drive, float brake, float handbrake, float handbrakeForce,
        Vector3 carForward, Vector3 groundNormal, float carMass, int wheelsContacting)
    {
        float dt = Time.fixedDeltaTime;
        this.steering = this.steerWheel ? Mathf.Clamp(steer, -1.0f, 1.0f) : 0.0f;
        Vector3 forward = (carForward - groundNormal * Vector3.Dot(carForward, groundNormal)).normalized;
        this.heading = Quaternion.AngleAxis(this.steering * this.maxSteeringAngle, groundNormal) * forward;
        this.side = Vector3.Cross(groundNormal, this.heading);

        this.driveImpulse = this.driveWheel ? drive * dt : 0.0f;
        this.brakeImpulse = brake * dt;
        this.gripImpulse = this.grip * this.GripScale * this.tractionGripScale * carMass * Gravity / wheelsContacting * dt;
        if (!this.steerWheel)
        {
            this.brakeImpulse += handbrake * handbrakeForce * dt;
            this.gripImpulse *= Mathf.Lerp(1.0f, this.handbrakeGrip, handbrake);
        }

        this.longImpulse = 0.0f;
        this.latImpulse = 0.0f;
        this.Slide = 0.0f;
    }

    /// <summary>
    /// One pass of the car's combined wheel forces: stops the contact point sliding sideways (and,
    /// braking, along the heading) as far as the tyre holds, given what the other wheels did so far.
    /// </summary>
    public void Solve(SyberioCarController car)
    {
        Vector3 velocity = car.PointVelocity(this.ContactPoint);
        float lat = this.latImpulse - Vector3.Dot(velocity, this.side) * car.EffectiveMass(this.ContactPoint, this.side);
        float lng = this.driveImpulse;
        if (this.brakeImpulse > 0.0f)
        {
            lng = Mathf.Clamp(this.longImpulse - Vector3.Dot(velocity, this.heading) * car.EffectiveMass(this.ContactPoint, this.heading),
                -this.brakeImpulse, this.brakeImpulse);
        }

        float wanted = Mathf.Sqrt(lat * lat + lng * lng);
        this.Slide = wanted > this.gripImpulse ? 1.0f - this.gripImpulse / wanted : 0.0f;
        lat *= 1.0f - this.Slide;
        lng *= 1.0f - this.Slide;

        car.ApplyImpulse(this.heading * (lng - this.longImpulse) + this.side * (lat - this.latImpulse), this.ContactPoint);
        this.longImpulse = lng;
        this.latImpulse = lat;
    }

    /// <summary>
    /// A sliding wheel lays a skid mark and emits a contact particle; a gripping one ends its mark.
    /// </summary>
    public void EndStep(SyberioCarController car)
    {
        if (this.IsContacting && this.Slide > 0.0f)
        {
            if (null != this.skidmarks)
            {
                float intensity = this.Slide * this.skidIntensity;
                this.lastSkid = this.skidmarks.AddSkidMark(this.ContactPoint, this.ContactNormal, ref intensity, this.lastSkid, this.skidWidth);
            }
            if (null != this.contactParticles)
            {
                this.contactParticles.EmitParticle(ref this.lastEmitTime, this.Slide, this.ContactPoint, car.PointVelocity(this.ContactPoint), 1.0f);
            }
        }
        else
        {
            this.lastSkid = -1;
        }
    }
}
