using UnityEngine;

/// <summary>
/// Turns the car's throttle, steering and handbrake inputs into motion through its wheels and its
/// drivetrain, each physics step.
/// With its own wheels (SyberioWheel) the model is plain and works on the car's velocity directly:
/// the wheels find the ground by ray casts and, while one touches, hold the car level at their radius
/// above it (velocity into or away from the ground and pitch and roll are taken out, so a flat track
/// carries the car with or without gravity); drive, brakes and tyre grip act in the ground
/// plane as impulses at the contact points, solved together over MaxWheelCombinedForceIterations
/// passes so each wheel sees what the others did; air drag and rolling resistance slow the car.
/// With UseSimpleWheels it hands steering, motor and brake torques to the SyberioSimpleWheel on each
/// wheel instead and leaves the rest to their WheelColliders.
/// </summary>
[RequireComponent(typeof(SyberioDrivetrain))]
public class SyberioCarController : MonoBehaviour
{
    private const float Gravity = 9.81f;

    public Transform centerOfMass;
    public SyberioWheel[] wheels;
    public bool UseSimpleWheels = false;
    public int MaxWheelCombinedForceIterations = 2;
    public float brakeForce = 12000.0f;
    public float handbrakeForce = 12000.0f;
    // Seconds the handbrake takes to bite fully or let go.
    public float handbrakeTime = 0.3f;
    public float drag = 0.4f;
    public float rollingResistance = 0.015f;

    public float ThrottleInput { get; set; }
    public float SteerInput { get; set; }
    public bool HandbrakeInput { get; set; }

    /// <summary>
    /// How far the handbrake bites, 0 to 1.
    /// </summary>
    public float HandbrakeValue { get; private set; }

    /// <summary>
    /// How hard the brakes are pressed, 0 to 1: throttle against the gear's direction.
    /// </summary>
    public float BrakeAmount { get; private set; }

    public SyberioDrivetrain Drivetrain { get; private set; }

    private SyberioSimpleWheel[] simpleWheels;
    private int drivenWheels;
    private bool wheelsEnabled = true;

    // Body state while the wheels are solved.
    private Vector3 velocity;
    private Vector3 angularVelocity;
    private Vector3 centre;
    private Vector3 groundNormal;
    private float yawInertia;

    void Awake()
    {
        this.Drivetrain = base.GetComponent<SyberioDrivetrain>();
    }

    void Start()
    {
        if (null != this.centerOfMass)
        {
            base.rigidbody.centerOfMass = base.transform.InverseTransformPoint(this.centerOfMass.position);
        }

        this.simpleWheels = new SyberioSimpleWheel[this.wheels.Length];
        for (int i = 0; i < this.wheels.Length; ++i)
        {
            this.simpleWheels[i] = this.wheels[i].GetComponent<SyberioSimpleWheel>();
            if (this.wheels[i].driveWheel)
            {
                ++this.drivenWheels;
            }
        }
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        this.HandbrakeValue = Mathf.MoveTowards(this.HandbrakeValue, this.HandbrakeInput ? 1.0f : 0.0f, dt / this.handbrakeTime);
        float forwardSpeed = Vector3.Dot(base.rigidbody.velocity, base.transform.forward);
        float drive = this.Drivetrain.UpdateDrive(this.ThrottleInput, forwardSpeed, this.wheels[0].radius) / this.drivenWheels;
        this.BrakeAmount = Mathf.Clamp01(this.Drivetrain.gear == 0 ? this.ThrottleInput : -this.ThrottleInput);
        float brake = this.BrakeAmount * this.brakeForce / this.wheels.Length;

        if (this.UseSimpleWheels)
        {
            for (int i = 0; i < this.wheels.Length; ++i)
            {
                SyberioSimpleWheel simple = this.simpleWheels[i];
                simple.Steer(this.SteerInput);
                simple.ApplyMotorTorque(drive * this.wheels[i].radius);
                simple.ApplyBrakeTorque((brake + (simple.steerWheel ? 0.0f : this.HandbrakeValue * this.handbrakeForce / this.wheels.Length)) * this.wheels[i].radius);
            }
            return;
        }

        if (!this.wheelsEnabled)
        {
            return;
        }

        Vector3 normal = Vector3.zero;
        int contacts = 0;
        float gap = 0.0f;
        foreach (SyberioWheel wheel in this.wheels)
        {
            if (wheel.FindGround(base.transform))
            {
                ++contacts;
                normal += wheel.ContactNormal;
                gap += wheel.GroundGap;
            }
        }
        this.groundNormal = contacts > 0 ? normal.normalized : base.transform.up;

        float mass = base.rigidbody.mass;
        this.velocity = base.rigidbody.velocity;
        this.angularVelocity = base.rigidbody.angularVelocity;
        this.centre = base.rigidbody.worldCenterOfMass;
        // Yaw inertia of a box with the wheels at its corners.
        this.yawInertia = 0.0f;
        foreach (SyberioWheel wheel in this.wheels)
        {
            this.yawInertia += this.Planar(wheel.transform.position - this.centre).sqrMagnitude;
        }
        this.yawInertia *= mass / (3.0f * this.wheels.Length);

        foreach (SyberioWheel wheel in this.wheels)
        {
            wheel.BeginStep(this.SteerInput, drive, brake, this.HandbrakeValue, this.handbrakeForce / this.wheels.Length,
                base.transform.forward, this.groundNormal, mass, Mathf.Max(contacts, 1));
        }
        for (int i = 0; i < this.MaxWheelCombinedForceIterations; ++i)
        {
            foreach (SyberioWheel wheel in this.wheels)
            {
                if (wheel.IsContacting)
                {
                    wheel.Solve(this);
                }
            }
        }

        if (contacts > 0)
        {
            // Held on the ground at wheel radius and turned level with it: half the height and tilt
            // errors go each step.
            this.velocity -= this.groundNormal * (Vector3.Dot(this.velocity, this.groundNormal) + gap / contacts * 0.5f / dt);
            this.angularVelocity = this.groundNormal * Vector3.Dot(this.angularVelocity, this.groundNormal)
                + Vector3.Cross(base.transform.up, this.groundNormal) * (0.5f / dt);
        }

        float speed = this.velocity.magnitude;
        if (speed > 0.0f)
        {
            float slowing = (this.drag * speed * speed / mass + (contacts > 0 ? this.rollingResistance * Gravity : 0.0f)) * dt;
            this.velocity *= Mathf.Max(0.0f, speed - slowing) / speed;
        }

        base.rigidbody.velocity = this.velocity;
        base.rigidbody.angularVelocity = this.angularVelocity;

        foreach (SyberioWheel wheel in this.wheels)
        {
            wheel.EndStep(this);
        }
    }

    /// <summary>
    /// Velocity of a point of the car while the wheels are solved.
    /// </summary>
    public Vector3 PointVelocity(Vector3 point)
    {
        return this.velocity + Vector3.Cross(this.angularVelocity, point - this.centre);
    }

    /// <summary>
    /// Mass an impulse at the point along the direction meets: the whole car's, less what turns
    /// the car about the ground normal instead.
    /// </summary>
    public float EffectiveMass(Vector3 point, Vector3 direction)
    {
        float arm = Vector3.Dot(Vector3.Cross(this.Planar(point - this.centre), direction), this.groundNormal);
        return 1.0f / (1.0f / base.rigidbody.mass + arm * arm / this.yawInertia);
    }

    /// <summary>
    /// Applies a ground-plane impulse at the point: it moves the car and turns it about the ground
    /// normal.
    /// </summary>
    public void ApplyImpulse(Vector3 impulse, Vector3 point)
    {
        this.velocity += impulse / base.rigidbody.mass;
        this.angularVelocity += this.groundNormal * (Vector3.Dot(Vector3.Cross(this.Planar(point - this.centre), impulse), this.groundNormal) / this.yawInertia);
    }

    private Vector3 Planar(Vector3 offset)
    {
        return offset - this.groundNormal * Vector3.Dot(offset, this.groundNormal);
    }

    /// <summary>
    /// Counts the wheels on the ground and gives the mean ground normal under them (left as it
    /// was when none touches).
    /// </summary>
    public int GetNumWheelsContacting(ref Vector3 normal)
    {
        int count = 0;
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < this.wheels.Length && this.wheelsEnabled; ++i)
        {
            WheelHit hit;
            if (this.UseSimpleWheels && this.simpleWheels[i].wheelCollider.GetGroundHit(out hit))
            {
                ++count;
                sum += hit.normal;
            }
            else if (!this.UseSimpleWheels && this.wheels[i].IsContacting)
            {
                ++count;
                sum += this.wheels[i].ContactNormal;
            }
        }
        if (count > 0)
        {
            normal = sum.normalized;
        }
        return count;
    }

    /// <summary>
    /// Turns the wheels off (a car put on rails) or back on.
    /// </summary>
    public void EnableWheels(bool enable)
    {
        this.wheelsEnabled = enable;
        if (this.UseSimpleWheels)
        {
            foreach (SyberioSimpleWheel simple in this.simpleWheels)
            {
                simple.SetEnabled(enable);
            }
        }
    }
}
