/*
 * Tracks one car's race progress (checkpoints, laps, race and lap times, wrong-way heading), runs
 * per-frame physics helpers (flip recovery, airborne downforce), drives brake lights, gives
 * collision feedback (crash sound, vibration, camera shake, sparks), and moves the car back onto
 * the race path on reset. Awake caches the car controller. Start finds the checkpoint with value
 * 1, loads the shared spark prefab, adds the collision light and caches the input components. Each
 * Update runs the flip check against the airborneStatus and groundContactNormal left by the
 * previous frame's UpdateAirborne. The collision callbacks set isColliding, which feeds back into
 * that airborne count, while checkpoints report passes through PassCheckPoint.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Legacy component that manages many different parts of the game. It was originally designed to manage player cars,
/// but supports AI controlled cars as well.
/// </summary>
public class SyberioCar : MonoBehaviour
{
    /// <summary>
    /// Resources path loaded once into the static crashPrefab by the first car whose Start runs;
    /// every instance then shares that one object.
    /// </summary>
    private const string crashPrefabName = "Prefabs/Effects/CollisionSparks_Mobile";
    /// <summary>
    /// Starts at 1 and is pre-incremented by PassCheckPoint on each forward finish-line crossing.
    /// </summary>
    private int currentLap = 1;
    private SyberioCarCameraShake camShake = null;

    public Transform cameraEyeOffset;
    public Transform cameraTargetOffset;
    /// <summary>
    /// Both start values are Time.timeSinceLevelLoad seconds; Update subtracts them to get
    /// CurrentRaceTime and CurrentLapTime.
    /// </summary>
    private float timeRaceStart = 0f;
    private float timeCurrentLapStart = 0f;
    /// <summary>
    /// Positive values push the car down at its centre of mass in Update; zero turns the push off.
    /// </summary>
    public float airborneDownforce = 0f;

    /// <summary>
    /// UpdateLights sets the alpha of _Color on this renderer's material at
    /// BrakeLightsGlowMaterialIndex to 0 or 1.
    /// </summary>
    public Renderer BrakeLightsMesh = null;
    public int BrakeLightsGlowMaterialIndex = 0;
    /// <summary>
    /// Impulse strengths used by CheckIfCarIsFlipped: roof torque and push for an upside-down car,
    /// side torque for a car on its side.
    /// </summary>
    public float onRoofRecoverTorque = 200.0f;
    public float onRoofRecoverForce = 100.0f;
    public float onSideRecoverTorque = 100.0f;
    public bool particlesEnabled = true;

    /// <summary>
    /// Written by UpdateAirborne: -1 when airborne, otherwise the count of wheels in contact.
    /// </summary>
    public int airborneStatus = -1;
    public LayerMask SparkLayers = -1;
    /// <summary>
    /// Kept squared so it compares directly with sqrMagnitude; the default 100 allows sparks only
    /// within 10 units of the main camera.
    /// </summary>
    public float SparkSqrDistance = 10.0f * 10.0f;

    private static Object crashPrefab = null;
    /// <summary>
    /// Random.Range(0, 10) on ints excludes 10, so each eligible contact spawns sparks with a 1 in
    /// 10 chance.
    /// </summary>
    private int particleChance = 10;
    private float particleMaxEmission = 5.0f;
    private float particleMaxSize = 1.0f;

    /// <summary>
    /// Seconds the car must keep facing away before IsWrongWay becomes true.
    /// </summary>
    private float wrongWayTimeMax = 2.0f;
    /// <summary>
    /// With 90 the cosine threshold is 0, so any heading more than 90 degrees from the checkpoint
    /// direction counts as wrong way.
    /// </summary>
    public float wrongWayToleranceAngle = 90.0f;

    private SyberioCarSoundController sound = null;

    public LayerMask CameraShakeCollisionMask = -1;
    public bool IsPlayerCar = false;

    /// <summary>
    /// Filled by Controls.GetNumWheelsContacting through a ref argument.
    /// </summary>
    public Vector3 groundContactNormal = Vector3.zero;
    /// <summary>
    /// True from OnCollisionEnter until OnCollisionExit; it keeps airborneStatus at 0 instead of -1
    /// while the body touches something with no wheels down.
    /// </summary>
    public bool isColliding = false;

    public float ResetHeightAboveWorld = 1.5f;
    public float ResetRaycastIncrements = 10.0f;
    public float ResetRaycastMaxHeight = 100.0f;
    /// <summary>
    /// When zero, ResetOnPath skips the ground-height search and keeps the path point's height.
    /// </summary>
    public LayerMask ResetRaycastLayersToCheck = 0;
    public AudioClip ResetClip = null;
    public float ResetClipVolume = 1.0f;
    public float ResetFlashPeriodSec = 0.25f;
    public float ResetFlashTimeSec = 2.50f;
    protected Light collisionLight = null;

    public bool isFlipRecovering = false;
    public float flipRecoveringTime = 0.0f;

    /// <summary>
    /// WrongWayNextCheckPoint follows every checkpoint passed, while NextCheckPoint only advances
    /// on passes that count as progress.
    /// </summary>
    SyberioCheckPoint WrongWayNextCheckPoint = null;
    SyberioCheckPoint NextCheckPoint = null;
    private float wrongWayTime = 0.0f;
    /// <summary>
    /// Records whether the blob shadow was enabled at Start; only then does ResetOnPath flash it.
    /// </summary>
    private bool resetBlobShadow = false;

    /// <summary>
    /// Human input instance usually on the same GameObject as this component.
    /// </summary>
    public SyberioCarInputHuman HumanInput { get; private set; }

    /// <summary>
    /// AI input instance usually on the same GameObject as this component.
    /// </summary>
    public SyberioCarInputAI AIInput { get; private set; }

    /// <summary>
    /// Number of wheels touching the ground, or -1 if the car is airborne.
    /// </summary>
    public int AirborneStatus
    {
        get { return airborneStatus; }
    }

    /// <summary>
    /// AirborneStatus levels: a boost pushes only with at least OffroadFlat wheels down.
    /// </summary>
    public static class AirborneLevel
    {
        public const int OffroadFlat = 2;
    }

    /// <summary>
    /// The lap number the car is currently on.
    /// </summary>
    public int CurrentLap
    {
        // Only clamped from below, so after the finish it reads NumLaps + 1.
        get { return currentLap < 1 ? 1 : currentLap; }
    }

    /// <summary>
    /// The current position in the race.
    /// </summary>
    public int CurrentPosition { get; set; }

    /// <summary>
    /// The elapsed time the car has raced for.
    /// </summary>
    public float CurrentRaceTime { get; private set; }

    /// <summary>
    /// The shortest amount of time in seconds it took for this car to complete all laps.
    /// </summary>
    public float BestRaceTime { get; private set; }

    /// <summary>
    /// The elapsed time taken to complete the current lap.
    /// </summary>
    public float CurrentLapTime { get; private set; }

    /// <summary>
    /// The best lap time this car has managed to do.
    /// </summary>
    public float BestLapTime { get; private set; }

    /// <summary>
    /// Sets the start time of the race.
    /// </summary>
    public float StartRaceTime
    {
        set
        {
            this.timeRaceStart = value;
            // The lap clock starts with the race, so the first lap is timed from the race start.
            this.timeCurrentLapStart = this.timeRaceStart;
        }
    }

    /// <summary>
    /// Last time a major event happened such as resetting on to the track after being lost.
    /// </summary>
    public float LastMajorEventTime { get; private set; }

    /// <summary>
    /// The recorded time it took for the car to finish all laps.
    /// </summary>
    public float TimeRaceComplete { get; private set; }

    /// <summary>
    /// The car control of this car.
    /// </summary>
    public SyberioCarController Controls { get; private set; }

    /// <summary>
    /// True if this car has finished racing.
    /// </summary>
    public bool HasFinished { get; private set; }

    /// <summary>
    /// True if this car is going the wrong way.
    /// </summary>
    public bool IsWrongWay { get; private set; }

    void Awake()
    {
        // Fetched in Awake; Update, the input setters and UpdateAirborne use Controls without a
        // null check.
        this.Controls = base.GetComponent<SyberioCarController>();
    }

    public virtual void Start()
    {
        // Stays infinity until PassCheckPoint records the finish.
        this.TimeRaceComplete = float.PositiveInfinity;
        this.CurrentPosition = 1;
        this.NextCheckPoint = null;
        this.sound = base.GetComponent<SyberioCarSoundController>();
        this.camShake = (SyberioCarCameraShake)FindObjectOfType(typeof(SyberioCarCameraShake));

        // Only the first car to start pays for the load.
        if (null == SyberioCar.crashPrefab)
        {
            SyberioCar.crashPrefab = Resources.Load(crashPrefabName, typeof(GameObject));
        }

        // NextCheckPoint was just cleared, so this search runs on every Start. If no checkpoint
        // has value 1, both references stay null and the progress and wrong-way logic fall back or
        // skip.
        if (this.NextCheckPoint == null)
        {
            // Set first check point as current check point
            SyberioCheckPoint[] syberioCheckPoints = FindObjectsOfType(typeof(SyberioCheckPoint)) as SyberioCheckPoint[];
            for (int counter = 0; counter < syberioCheckPoints.Length; ++counter)
            {
                if (syberioCheckPoints[counter].CheckPointValue == 1)
                {
                    this.NextCheckPoint = syberioCheckPoints[counter];
                    this.WrongWayNextCheckPoint = syberioCheckPoints[counter];
                    break;
                }
            }
        }

        // Off and at zero intensity; Update fades any intensity by 0.05 per frame and disables the
        // light at zero, so a value of 1.0 lasts 20 frames.
        this.collisionLight = this.gameObject.GetOrAddComponent<Light>();
        this.collisionLight.enabled = false;
        this.collisionLight.intensity = 0.0f;
        this.collisionLight.shadows = LightShadows.None;

        this.HumanInput = base.GetComponent<SyberioCarInputHuman>();
        this.AIInput = base.GetComponent<SyberioCarInputAI>();

        var bsc = base.GetComponentInChildren<BlobShadowController>();
        if (null != bsc)
        {
            this.resetBlobShadow = bsc.enabled;
        }
    }

    /// <summary>
    /// Passes control of a check point to this car.
    /// </summary>
    /// <param name="forwards">Which way to the checkpoint is being passed.</param>
    /// <param name="finishLine">True if the check point is the finish line.</param>
    /// <param name="checkPointPassed">The check point reference.</param>
    public void PassCheckPoint(bool forwards, bool finishLine, SyberioCheckPoint checkPointPassed)
    {
        // Set on every pass, backwards too, so the wrong-way test aims at whatever follows the
        // most recently crossed checkpoint.
        this.WrongWayNextCheckPoint = checkPointPassed.NextCheckPoint;

        // Counts only checkpoints not beyond the expected one. Expecting 3, a pass of 5 is
        // ignored, while a pass of 2 sets the expectation to whatever follows 2.
        if (null != this.NextCheckPoint && checkPointPassed.CheckPointValue <= this.NextCheckPoint.CheckPointValue)
        {
            this.NextCheckPoint = checkPointPassed.NextCheckPoint;

            if (false == this.HasFinished && true == finishLine && forwards == true)
            {
                // With NumLaps 3, crossing on lap 3 makes currentLap 4 and finishes; crossing on
                // lap 1 makes it 2 and restarts the lap clock.
                if (++this.currentLap > SyberioRace.Instance.NumLaps)
                {
                    this.HasFinished = true;
                    // Absolute level time, not measured from timeRaceStart.
                    this.TimeRaceComplete = Time.timeSinceLevelLoad;

                    // Zero means no best yet. CurrentRaceTime is the value from the last Update
                    // before this pass.
                    if (this.BestRaceTime > this.CurrentRaceTime || this.BestRaceTime == 0.0f)
                    {
                        this.BestRaceTime = this.CurrentRaceTime;
                    }

                    if (IsPlayerCar)
                    {
                        // A finished player car is handed to AI control.
                        SetAiEnabled(true);
                    }
                }
                else
                {
                    this.timeCurrentLapStart = Time.timeSinceLevelLoad;
                }

                // Check best lap time.
                if (this.BestLapTime > this.CurrentLapTime || this.BestLapTime == 0.0f)
                {
                    this.BestLapTime = this.CurrentLapTime;
                }
            }
        }
    }

    public virtual void Update()
    {
        if (SyberioGameSession.Instance.IsPaused)
        {
            return;
        }

        // Uses airborneStatus and groundContactNormal from the previous frame, since
        // UpdateAirborne runs after it.
        CheckIfCarIsFlipped();

        UpdateLights();

        UpdateAirborne();

        if (isFlipRecovering == false && this.airborneStatus < AirtimeLevel.high && this.airborneDownforce != 0f)
        {
            // Vector3.up * airborneDownforce * -1 points down for positive values.
            base.rigidbody.AddForceAtPosition(Vector3.up * this.airborneDownforce * -1, this.Controls.centerOfMass.position, ForceMode.Force);
        }

        UpdateWrongWay();

        if (!this.HasFinished)
        {
            // Both timers freeze once the car has finished.
            this.CurrentRaceTime = Time.timeSinceLevelLoad - this.timeRaceStart;
            this.CurrentLapTime = Time.timeSinceLevelLoad - this.timeCurrentLapStart;
        }

        if (this.collisionLight)
        {
            this.collisionLight.intensity = Mathf.Max(this.collisionLight.intensity - 0.05f, 0.0f);

            if (this.collisionLight.intensity == 0.0f)
            {
                this.collisionLight.enabled = false;
            }
        }
    }

    private void UpdateWrongWay()
    {
        if (IsPlayerCar && NextCheckPoint != null)
        {
            var forward = transform.forward;
            // Heading and target are flattened onto XZ, so slopes do not affect the angle.
            var flatForward = new Vector3(forward.x, 0, forward.z);
            flatForward.Normalize();
            Debug.DrawRay(transform.position, flatForward, Color.yellow);

            var toCheckPoint = WrongWayNextCheckPoint.transform.position - transform.position;
            var flatToCheckPoint = new Vector3(toCheckPoint.x, 0, toCheckPoint.z);
            flatToCheckPoint.Normalize();
            Debug.DrawRay(transform.position, flatToCheckPoint, Color.red);

            // Facing directly away gives a dot of -1, below cos(90°) = 0, so time accrues. The
            // flag sets after wrongWayTimeMax (2 s) of continuous wrong heading, and any frame
            // within tolerance clears both.
            if (Vector3.Dot(flatForward, flatToCheckPoint) < Mathf.Cos(wrongWayToleranceAngle * Mathf.Deg2Rad))
            {
                wrongWayTime += Time.deltaTime;
                if (wrongWayTime >= wrongWayTimeMax)
                {
                    IsWrongWay = true;
                }
            }
            else
            {
                wrongWayTime = 0.0f;
                IsWrongWay = false;
            }
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts.Length > 0)
        {
            // Magnitude ranges 0..1
            var magnitude = Mathf.Clamp01(collision.relativeVelocity.magnitude * 0.08f);
            // Scales by how head-on the hit is: a glancing contact (dot 0) gives 0.3, and a
            // head-on one clamps 1.3 down to 1.
            magnitude *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collision.relativeVelocity.normalized, collision.contacts[0].normal)));
            // Remaps to 0.5..1. Example: relative speed 10 gives 0.8, head-on keeps 0.8, and the
            // remap gives 0.9.
            magnitude = magnitude * 0.5f + 0.5f;

            if (this.sound && this.sound.enabled)
            {
                this.sound.Crash(magnitude);
            }

            // buzz for big collisions
            if (IsPlayerCar && !isColliding && magnitude > 0.7f)
            {
                // Fires only on the first contact while isColliding is still false, and only when
                // the remapped magnitude is above 0.7.
                iPhoneUtils.Vibrate();
            }
        }

        // Set after the vibration check so that check sees the state from before this collision.
        this.isColliding = true;

        // Shakes only if the other object's layer bit is in the mask; amplitude is relative speed
        // / 50, so 25 gives 0.5.
        if (IsPlayerCar && (this.CameraShakeCollisionMask & (1 << collision.gameObject.layer)) > 0 && this.camShake)
        {
            camShake.ShakeCamera(collision.relativeVelocity.magnitude / 50.0f, 0.3f, 7);
        }
    }

    // Generate crashes sparks
    protected virtual GameObject GenerateSparks(ContactPoint contact)
    {
        // Stays null, and is returned null, when any gate below fails.
        GameObject spark = null;

        if (particlesEnabled)
        {
            // Other cars spawn sparks only at quality level Simple or above.
            if (IsPlayerCar || QualitySettings.currentLevel >= QualityLevel.Simple)
            {
                if ((null != SyberioCar.crashPrefab) &&
                    (0 != (SparkLayers & (1 << contact.otherCollider.gameObject.layer))) &&
                    0 == UnityEngine.Random.Range(0, this.particleChance))
                {
                    if ((Camera.main.transform.position - contact.point).sqrMagnitude < this.SparkSqrDistance)
                    {
                        // No sparks at speeds of 5 or less.
                        if (base.rigidbody.velocity.magnitude > 5.0f)
                        {
                            var targetPosition = contact.point;
                            // Raised to half a unit above the car's pivot height, keeping the
                            // contact's x and z.
                            targetPosition.y = base.transform.position.y + 0.5f;

                            spark = Object.Instantiate(crashPrefab, targetPosition, Quaternion.identity) as GameObject;

                            if (spark && spark.GetComponent<ParticleEmitter>())
                            {
                                ParticleEmitter emitter = spark.GetComponent<ParticleEmitter>();

                                // Speed / 2, floored at 5 and capped by particleMaxEmission; with
                                // the default cap of 5 the result is always 5.
                                emitter.maxEmission = Mathf.Min(Mathf.Max(base.rigidbody.velocity.magnitude / 2.0f, 5.0f), this.particleMaxEmission);
                                emitter.maxEnergy = 0.4f;
                                // Speed / 100, floored at 0.3 and capped at particleMaxSize; at
                                // speed 50 the size is 0.5.
                                emitter.maxSize = Mathf.Min(Mathf.Max(base.rigidbody.velocity.magnitude / 100.0f, 0.3f), this.particleMaxSize);
                                // Particles fly opposite to the car's motion at three quarters of
                                // its speed.
                                emitter.localVelocity = -base.rigidbody.velocity * 0.75f;
                            }

                            if (spark && spark.GetComponent<ParticleRenderer>())
                            {
                                ParticleRenderer renderer = spark.GetComponent<ParticleRenderer>();
                                // Speed / 10 clamped to 2..4; at speed 30 the scale is 3.
                                renderer.lengthScale = Mathf.Min(Mathf.Max(base.rigidbody.velocity.magnitude / 10.0f, 2.0f), 4.0f);
                            }
                        }
                    }
                }
            }
        }

        return spark;
    }

    void OnCollisionStay(Collision collision)
    {
        // Runs for each physics contact every step, so a long scrape keeps rolling the spark
        // chance; wheel contacts are skipped.
        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.thisCollider is WheelCollider)
            {
                continue;
            }

            this.GenerateSparks(contact);
        }
    }

    void OnCollisionExit()
    {
        this.isColliding = false;
    }

    /// <summary>
    /// These three setters forward input straight to Controls.
    /// </summary>
    public void InputThrottleValue(float value)
    {
        this.Controls.ThrottleInput = value;
    }

    public void InputSteeringValue(float value)
    {
        this.Controls.SteerInput = value;
    }

    public void InputHandbrakeValue(bool handbrakeActive)
    {
        this.Controls.HandbrakeInput = handbrakeActive;
    }

    private void UpdateLights()
    {
        if (BrakeLightsMesh)
        {
            float brakeLightsGlow = 0.0f;
            // A HandbrakeValue of exactly -1 lights the brakes whatever the other inputs are.
            if (Controls.HandbrakeValue == -1.0f)
            {
                brakeLightsGlow = 1.0f;
            }
            else
            {
                if (Controls.HandbrakeInput || Controls.BrakeAmount > 0f)
                {
                    brakeLightsGlow = 1.0f;
                }
                else
                {
                    brakeLightsGlow = 0.0f;
                }
            }

            Color color = BrakeLightsMesh.materials[BrakeLightsGlowMaterialIndex].GetColor("_Color");
            color.a = brakeLightsGlow;
            BrakeLightsMesh.materials[BrakeLightsGlowMaterialIndex].SetColor("_Color", color);
        }
    }

    private void CheckIfCarIsFlipped()
    {
        // The previous frame's state decides whether recovery time accumulates or resets.
        var wasFlipRecovering = isFlipRecovering;
        isFlipRecovering = false;

        // When airborne the whole check is skipped, leaving isFlipRecovering false and
        // flipRecoveringTime unchanged.
        if (airborneStatus != -1)
        {
            float dotProduct = 1.0f;
            Vector3 localUp = transform.up;
            localUp.Normalize();
            // With no wheels down, tilt is measured against world up; otherwise against the ground
            // normal under the wheels.
            if (airborneStatus == 0)
            {
                dotProduct = Vector3.Dot(localUp, Vector3.up);
            }
            else
            {
                dotProduct = Vector3.Dot(localUp, groundContactNormal);
            }

            // No recovery at speeds of 15 or more.
            if (rigidbody.velocity.sqrMagnitude < 15 * 15)
            {
                // A dot below -0.6 means tilted more than about 127 degrees, treated as lying on
                // the roof.
                if (airborneStatus == 0 && dotProduct < -0.6f)
                {
                    rigidbody.AddTorque(transform.forward * onRoofRecoverTorque, ForceMode.Impulse);
                    rigidbody.AddForce(transform.up * onRoofRecoverForce * -1.0f, ForceMode.Impulse);
                    isFlipRecovering = true;
                }
                // A dot below 0.4 (tilted more than about 66 degrees) at speeds below 5, tried
                // only if roof recovery did not fire this frame.
                if (false == isFlipRecovering && rigidbody.velocity.sqrMagnitude < 5 * 5 && dotProduct < 0.4f)
                {
                    // The sign of the right vector's height picks the roll direction around the
                    // forward axis.
                    float dir = transform.right.y <= 0 ? 1.0f : -1.0f;
                    rigidbody.AddTorque(transform.forward * onSideRecoverTorque * dir, ForceMode.Impulse);
                    isFlipRecovering = true;
                }
            }

            // Time builds while recovery continues across frames and resets once a recovery ends.
            if (true == wasFlipRecovering && true == isFlipRecovering)
            {
                flipRecoveringTime += Time.deltaTime;
            }
            else if (true == wasFlipRecovering)
            {
                flipRecoveringTime = 0.0f;
            }
        }
    }

    private void UpdateAirborne()
    {
        int wheelsOnGround = Controls.GetNumWheelsContacting(ref groundContactNormal);

        // -1 only when no wheel touches and the body is not colliding, so a car resting on its
        // roof reports 0.
        airborneStatus = isColliding || wheelsOnGround > 0 ? wheelsOnGround : -1;
    }

    /// <summary>
    /// true turns human input off and AI input plus every Steering component on; false does the
    /// reverse.
    /// </summary>
    public void SetAiEnabled(bool enable)
    {
        var humanInput = base.GetComponent<SyberioCarInputHuman>();
        if (humanInput)
        {
            humanInput.enabled = !enable;
        }

        var aiInput = base.GetComponent<SyberioCarInputAI>();
        if (aiInput)
        {
            aiInput.enabled = enable;
        }

        Steering[] steers = base.GetComponents<Steering>();
        foreach (Steering steer in steers)
        {
            steer.enabled = enable;
        }
    }

    public int NextCheckPointValue
    {
        get
        {
            // 0 when there is no checkpoint to aim at.
            return this.NextCheckPoint != null ? this.NextCheckPoint.CheckPointValue : 0;
        }
    }

    public float DistanceToNextCheckPoint()
    {
        if (NextCheckPoint != null)
        {
            var dist = transform.position - NextCheckPoint.transform.position;
            // Squared horizontal distance with height ignored; 1 is returned when there is no
            // checkpoint.
            return new Vector2(dist.x, dist.z).sqrMagnitude;
        }

        return 1;
    }

    /// <summary>
    /// Places this car somewhere on the path flowing towards the next node.
    /// </summary>
    /// <param name="closestNode">The closest path node to this car.</param>
    /// <returns>Thrust value for this car to use as a throttle input.</returns>
    public float ResetOnPath(ref SyberioPathNode closestNode)
    {
        // Uses Time.time, unlike the race timers, which use timeSinceLevelLoad.
        this.LastMajorEventTime = Time.time;

        SyberioPath path = SyberioRace.Instance.Path;
        if (null != path)
        {
            Vector3 resetPos = base.transform.position;
            Vector3 ahead = Vector3.forward;
            // Fills closestNode, resetPos and ahead through ref; the returned thrust is passed
            // back to the caller.
            float thrust = path.FindClosestPointOnPath(base.transform.position, ref closestNode, ref resetPos, ref ahead);

            if (0 != this.ResetRaycastLayersToCheck)
            {
                // Try to find the world's height below this position.
                Ray r = new Ray(resetPos, -Vector3.up);
                RaycastHit hitInfo = default(RaycastHit);

                // Casts downward with a reach of increment + 1, so windows overlap by 1. With y =
                // 2, increment 10 and max 100, it casts from 2, 12, … 92, then stops at 102 and
                // leaves y unchanged.
                float hitHeightTest = resetPos.y;
                while (hitHeightTest < this.ResetRaycastMaxHeight && !Physics.Raycast(r,
                    out hitInfo, this.ResetRaycastIncrements + 1.0f, this.ResetRaycastLayersToCheck))
                {
                    hitHeightTest += this.ResetRaycastIncrements;
                    r.origin += Vector3.up * this.ResetRaycastIncrements;
                }

                if (hitHeightTest < this.ResetRaycastMaxHeight)
                {
                    // Places the car ResetHeightAboveWorld above the surface that was hit.
                    resetPos.y = hitInfo.point.y + this.ResetHeightAboveWorld;
                }
            }

            base.transform.position = resetPos;
            base.transform.rotation = Quaternion.LookRotation(ahead);
            // The car faces along the path and its rigidbody is put to sleep.
            base.rigidbody.Sleep();

            // A new flash helper is added on every reset.
            var flasher = this.gameObject.AddComponent<SyberioGeometryFlashHelper>();
            if (null != flasher)
            {
                var lodHandler = base.GetComponent<SyberioLODHandler>();
                var flashObjects = new List<GameObject>();
                if (null != lodHandler && null != lodHandler.CurrentLod)
                {
                    flashObjects.Add(lodHandler.CurrentLod);
                }
                if (null != this.BrakeLightsMesh)
                {
                    flashObjects.Add(this.BrakeLightsMesh.gameObject);
                }
                if (null != this.Controls && null != this.Controls.wheels)
                {
                    // Flashes each wheel's current LOD object.
                    for (int i = this.Controls.wheels.Length - 1; i >= 0; --i)
                    {
                        var wheelLodHandler = this.Controls.wheels[i].GetComponent<SyberioLODHandler>();
                        flashObjects.Add(wheelLodHandler.CurrentLod);
                    }
                }
                if (this.resetBlobShadow)
                {
                    BlobShadowController bsc = base.GetComponentInChildren<BlobShadowController>();
                    if (null != bsc)
                    {
                        flashObjects.Add(bsc.gameObject);
                    }
                }

                flasher.FlashObjects = flashObjects.ToArray();
                flasher.FlashPeriodSec = this.ResetFlashPeriodSec;
                flasher.FlashTimeSec = this.ResetFlashTimeSec;
                flasher.StartVisible = true;
            }

            if (null != this.ResetClip && this.IsPlayerCar)
            {
                // Player cars only, with volume scaled by the global effect volume.
                AudioSource.PlayClipAtPoint(
                    this.ResetClip, resetPos, this.ResetClipVolume * SyberioAudioManager.Instance.EffectVolume);
            }

            return thrust;
        }

        // Without a path the car stays put and thrust is 0, though LastMajorEventTime was already
        // updated.
        return 0;
    }
}
