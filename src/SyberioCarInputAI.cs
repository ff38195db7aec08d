/*
 * Drives a car from steering behaviours: each update it blends the weighed forces of the attached
 * steering components into one flat ideal direction. The angle between that direction and the
 * car's travel then becomes steering and throttle input. A small state machine takes over when a
 * running ratio of engine revs to movement passes a threshold. It first reverses, then drives
 * toward whichever side a sweep test finds clear. Cars far enough from the main camera turn
 * kinematic and are moved along the path at a speed taken from the player's car, and are reset
 * onto the path when they come back in range. Tuning values and several steering settings are
 * exposed as indexed dimensions, with a progress score, so a trainer can jitter and rate them
 * between epochs.
 */
using UnityEngine;
using UnitySteer;
using C5;

/// <summary>
/// Unity adds these components when this one is added; Start and the dimension accessors fetch them
/// with GetComponent.
/// </summary>
[RequireComponent(typeof(SteerForSphericalObstacleAvoidance))]
[RequireComponent(typeof(SyberioSteerToFollowPath))]
[RequireComponent(typeof(SyberioSteerWorldAvoidance))]
[RequireComponent(typeof(SyberioDrivetrain))]
public class SyberioCarInputAI : Vehicle, ISyberioTrainable<SyberioCarInputAI>
{
    #region members

    /// <summary>
    /// Indices of the trainable values. GetDimension and SetDimension switch on this order, and
    /// Count, the last entry, is the number of dimensions (25), so inserting or reordering entries
    /// changes what each index means.
    /// </summary>
    private enum EADimensions
    {
        MaxAngleWrongWayThresholdDeg,
        MaxAngleAccelThresholdDeg,
        MaxAngleBrakeThresholdDeg,
        MinSpeedBrakeThresholdMPS,

        StuckThreshold,
        StuckDecayRate,
        WrongWayThreshold,
        WrongWayDecayRate,

        MaxFullThrottleAngleDeg,
        MinThrottle,

        SphereAvoidanceTickLapse,
        SphereAvoidanceForceFactor,
        SphereAvoidanceMinTimeToCollision,
        SphereAvoidanceWeight,

        PathSteeringTickLapse,
        PathSteeringPredictionTime,
        PathSteeringWeight,

        WorldAvoidanceTickLapse,
        WorldAvoidanceMinTimeToCollision,
        WorlAvoidanceMaxInnerLookAheadDistance,
        WorldAvoidanceInnerAvoidanceAngleDegrees,
        WorldAvoidanceOuterAvoidanceAngleDegrees,
        WorldAvoidanceOuterRayLength,
        WorldAvoidanceMaintainDirectionTime,
        WorldAvoidanceWeight,

        Count
    }

    /// <summary>
    /// NotStuck steers normally, StuckBackingUp reverses until a clear side is found, and
    /// StuckReturn drives to a point on that side; Count is never assigned as a state.
    /// </summary>
    private enum StuckState
    {
        NotStuck,
        StuckBackingUp,
        StuckReturn,

        Count
    }

    private SyberioSteerWorldAvoidance worldSteering;
    private SteerForSphericalObstacleAvoidance sphereAvoidSteering;
    private SyberioDrivetrain drivetrain;

    /// <summary>
    /// Signed planar angle in radians between idealDirection and the travel direction, kept for the
    /// debug display.
    /// </summary>
    private float angleFromIdeal;
    /// <summary>
    /// Flat unit vector the car tries to follow, rebuilt from zero each update; it stays zero when
    /// nothing contributes, and then no input is sent.
    /// </summary>
    private Vector3 idealDirection;

    /// <summary>
    /// Accumulated stuck measure: each UpdateStuck call decays it and adds a value from 0 to 1, and
    /// passing StuckThreshold starts backing up.
    /// </summary>
    private float stuck;
    /// <summary>
    /// Position at the previous stuck measurement, used to estimate movement.
    /// </summary>
    private Vector3 lastPosition;

    /// <summary>
    /// Set when the path wants a turn wider than the world avoidance's outer angle and that side's
    /// outer ray hit nothing, so world avoidance is left out of the sum.
    /// </summary>
    private bool ignoringWorldAvoidance;

    /// <summary>
    /// True while the car is kinematic and moved along the path; the first update back in range
    /// uses it to restore physics.
    /// </summary>
    private bool clampingToPath;
    /// <summary>
    /// Passed by ref to FindClosestPointOnPath on each snap, then to both resets when physics
    /// resumes, after which it is cleared.
    /// </summary>
    private SyberioPathNode clampingToPathNode;
    /// <summary>
    /// Metres moved along the path per snap, computed with Time.fixedDeltaTime.
    /// </summary>
    private float clampToPathSpeed;

    private StuckState stuckState;
    private Vector3 stuckBackingUpTarget;
    /// <summary>
    /// Point StuckRecoverySweepDistance along the clear sweep direction, chosen when backing up
    /// ends.
    /// </summary>
    private Vector3 stuckReturnTarget;

    public bool DebugGUI;

    public bool UseFixedUpdate;

    /// <summary>
    /// SerializeField makes these private working values show in the inspector; each update
    /// overwrites them before they are used.
    /// </summary>
    [SerializeField] private float steeringValue;
    [SerializeField] private float throttleValue;

    /// <summary>
    /// Progress at the previous GetScore call; it starts at zero, so the first score is all
    /// progress so far.
    /// </summary>
    private float epochStartProgress;

    #endregion

    #region properties

    /// <summary>
    /// Degrees between travel and ideal direction. Above MinSpeedBrakeThresholdMPS (25 m/s is 90
    /// km/h), angles past the brake threshold brake and angles past the accel threshold coast.
    /// </summary>
    public float MaxAngleWrongWayThresholdDeg = 100.0f;
    public float MaxAngleAccelThresholdDeg = 15.0f;
    public float MaxAngleBrakeThresholdDeg = 25.0f;
    public float MinSpeedBrakeThresholdMPS = 25.0f;

    /// <summary>
    /// Layers that block a side in the recovery sweeps; -1 sets every bit, so all layers count.
    /// </summary>
    public LayerMask StuckLayers = -1;
    /// <summary>
    /// Seconds after the race start, or after the car's last major event, during which stuck
    /// measuring is paused and reset.
    /// </summary>
    public float StuckIgnoreTime = 5.0f;
    public float StuckThreshold = 40.0f;
    /// <summary>
    /// Distance to the return target below which StuckReturn ends.
    /// </summary>
    public float StuckTargetDistThreshold = 2.5f;
    public float StuckDecayRate = 0.8f;
    /// <summary>
    /// Yaw in degrees to each side of the heading for the recovery sweeps, and the sweep length in
    /// metres.
    /// </summary>
    public float StuckRecoverySweepAngle = 20.0f;
    public float StuckRecoverySweepDistance = 15.0f;

    /// <summary>
    /// At or under MaxFullThrottleAngleDeg off the ideal the throttle is 1, falling toward
    /// MinThrottle as the angle nears 180 degrees.
    /// </summary>
    public float MaxFullThrottleAngleDeg = 5.0f;
    public float MinThrottle = 0.1f;

    public bool AllowClampToPath = true;
    /// <summary>
    /// Squared metres: 60000 is about 245 m from the main camera before snapping to the path
    /// begins.
    /// </summary>
    public float ClampToPathCamDistSquared = 60000.0f;
    /// <summary>
    /// Used twice: as the fraction added to or taken from the player's speed while snapped, and as
    /// a throttle bonus when the player's CurrentPosition is lower than this car's.
    /// </summary>
    public float ClampToPathCatchupPerc = 0.5f;
    /// <summary>
    /// Floor on the snapped speed; 80 km/h times 0.2777778 is about 22.2 m/s.
    /// </summary>
    public float ClampToPathMinSpeedKph = 80.0f;

    #endregion

    #region accessors

    public SyberioSteerToFollowPath PathSteering { get; private set; }

    /// <summary>
    /// Last throttle and steering sent to the car; new values are sent only when they differ.
    /// </summary>
    public float LastThrottle { get; private set; }

    public float LastSteering { get; private set; }

    /// <summary>
    /// Braking is set when the wrong-way or high-speed brake case chose full reverse; Accelerating
    /// is true for any nonzero throttle, reverse included.
    /// </summary>
    public bool Braking { get; private set; }

    public bool Accelerating { get; private set; }

    public SyberioCar ControlledCar { get; private set; }

    #endregion

    #region helper properties

    /// <summary>
    /// True in both recovery states.
    /// </summary>
    public bool IsStuck { get { return stuckState != StuckState.NotStuck; } }

    #endregion

    /// <summary>
    /// Caches the components and, when the path steering has no path and a race exists, gives it
    /// the race's path; lastPosition seeds the first stuck measurement.
    /// </summary>
    public virtual void Start()
    {
        ControlledCar = GetComponent<SyberioCar>();

        PathSteering = GetComponent<SyberioSteerToFollowPath>();
        if (null != PathSteering && null == PathSteering.SyberioPath && SyberioRace.InstanceExists)
        {
            PathSteering.SyberioPath = SyberioRace.Instance.Path;
        }
        if (null == PathSteering.SyberioPath)
        {
            Debug.Log("No AI Path set or found in the scene.", this);
        }
        worldSteering = GetComponent<SyberioSteerWorldAvoidance>();
        drivetrain = GetComponent<SyberioDrivetrain>();

        sphereAvoidSteering = GetComponent<SteerForSphericalObstacleAvoidance>();

        lastPosition = this.transform.position;
    }

    /// <summary>
    /// Exactly one of FixedUpdate and Update runs DoUpdate, chosen by UseFixedUpdate; snapping
    /// speed and stuck measuring use Time.fixedDeltaTime either way.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    public virtual void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    /// <summary>
    /// Does nothing until a car is attached and the race has started. Beyond
    /// ClampToPathCamDistSquared the car is snapped onto the path; otherwise it leaves snapping if
    /// needed and drives by its steerings.
    /// </summary>
    protected virtual void DoUpdate()
    {
        if (null != ControlledCar && SyberioRace.Instance.RaceStarted)
        {
            float camDistSqr = (this.transform.position - Camera.mainCamera.transform.position).sqrMagnitude;
            if (AllowClampToPath && camDistSqr > ClampToPathCamDistSquared)
            {
                // far from camera, close to max speed, like it's on rails
                if (camDistSqr - ClampToPathCamDistSquared < 10000.0f)
                {
                    // Within the first 10000 squared metres past the threshold (about 245 m to 265
                    // m away) the car gets this throttle input and stays physical, though the move
                    // below still runs.
                    ControlledCar.InputThrottleValue(8.0f);
                }
                else if (!clampingToPath)
                {
                    // Farther out the rigidbody turns kinematic and the wheels are disabled once;
                    // clampingToPath marks this for the way back.
                    clampingToPath = true;
                    rigidbody.isKinematic = true;
                    ControlledCar.Controls.EnableWheels(false);
                }

                SyberioCar playerCar = SyberioRace.Instance.PlayerCar;
                if (null != playerCar)
                {
                    // With a catch-up of 0.5 the factor is 1.5 when the player's CurrentPosition
                    // is lower than this car's, else 0.5.
                    float speedFactor = 1.0f + ((playerCar.CurrentPosition < ControlledCar.CurrentPosition) ? ClampToPathCatchupPerc : -ClampToPathCatchupPerc);
                    // Metres per tick: a player at 30 m/s with factor 1.5 gives 45 m/s, above the
                    // 22.2 m/s floor, and a 0.02 s step makes that 0.9 m. Without a player car the
                    // previous value is kept.
                    clampToPathSpeed = Mathf.Max(ClampToPathMinSpeedKph * 0.2777778f, playerCar.rigidbody.velocity.magnitude * speedFactor) * Time.fixedDeltaTime;
                }

                // The point one tick's distance ahead is projected onto the path, and the car
                // takes that point and the path's direction there.
                Vector3 targetPos = this.transform.position + (transform.forward * clampToPathSpeed);
                // ref arguments must be assigned before the call; these start as the current
                // position and world forward.
                Vector3 forcedPos = transform.position;
                Vector3 forcedDir = Vector3.forward;
                PathSteering.SyberioPath.FindClosestPointOnPath(targetPos, ref clampingToPathNode, ref forcedPos, ref forcedDir);
                rigidbody.MovePosition(forcedPos);
                rigidbody.MoveRotation(Quaternion.LookRotation(forcedDir));
            }
            else
            {
                // First update back in range: clear stuck data, restore wheels and physics, reset
                // path following and the car at the last snap node, and hand over the snapping
                // speed as velocity.
                if (clampingToPath)
                {
                    clampingToPath = false;
                    stuck = 0.0f;
                    stuckState = SyberioCarInputAI.StuckState.NotStuck;

                    ControlledCar.Controls.EnableWheels(true);
                    rigidbody.isKinematic = false;
                    PathSteering.Reset(clampingToPathNode);
                    ControlledCar.ResetOnPath(ref clampingToPathNode);
                    clampingToPathNode = null;
                    // clampToPathSpeed holds metres per tick, not metres per second, so the
                    // handed-over velocity is divided by the fixed step.
                    rigidbody.velocity = transform.forward * clampToPathSpeed / Time.fixedDeltaTime;
                }

                // Control is skipped while the ideal direction is zero.
                UpdateIdealDirection();
                if (float.Epsilon < idealDirection.sqrMagnitude)
                {
                    ControlForIdealDirection();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds idealDirection with the current stuck state's handler, then flattens it to the
    /// ground plane; Normalize sets a too-short vector to zero.
    /// </summary>
    private void UpdateIdealDirection()
    {
        idealDirection = Vector3.zero;
        // Refreshes the Vehicle base's Speed, read by the braking check and the debug text.
        Speed = rigidbody.velocity.magnitude;

        // Keeps this car's own obstacle sphere centred on its current position.
        Obstacle obs = SphericalObstacle.GetObstacle(gameObject);
        if (null != obs)
        {
            if (obs is SphericalObstacle)
            {
                (obs as SphericalObstacle).center = transform.position;
            }
        }

        // && binds tighter than ||, so the reset applies during the race's first StuckIgnoreTime
        // seconds or within StuckIgnoreTime seconds of the car's last major event.
        if (SyberioRace.InstanceExists && SyberioRace.Instance.RaceTimeElapsed < StuckIgnoreTime
            || Time.time - ControlledCar.LastMajorEventTime < StuckIgnoreTime)
        {
            stuckState = StuckState.NotStuck;
            stuck = 0.0f;
        }

        switch (stuckState)
        {
            case StuckState.NotStuck:
                UpdateIdealForNotStuck();
                break;

            case StuckState.StuckBackingUp:
                UpdateIdealForStuckBackingUp();
                break;

            case StuckState.StuckReturn:
                UpdateIdealForStuckReturn();
                break;
        }

        idealDirection.y = 0.0f;
        idealDirection.Normalize();
    }

    /// <summary>
    /// Sums the weighed forces of all enabled steerings except the path, adds the path last, then
    /// updates the stuck measure.
    /// </summary>
    private void UpdateIdealForNotStuck()
    {
        ignoringWorldAvoidance = false;

        // Signed angle in degrees from the heading to the path force; the negative side is paired
        // with the leftmost outer ray, the positive with the rightmost.
        float angleFromPathSteering = SyberioUtils.PlanarAngleBetweenVectorsDeg(transform.forward, PathSteering.Force.normalized);
        if (angleFromPathSteering < -worldSteering.OuterAvoidanceAngleDegrees)
        {
            ignoringWorldAvoidance = !worldSteering.LeftmostRayHit;
        }
        else if (angleFromPathSteering > worldSteering.OuterAvoidanceAngleDegrees)
        {
            ignoringWorldAvoidance = !worldSteering.RightmostRayHit;
        }

        foreach (Steering st in Steerings)
        {
            if (st.enabled && st != PathSteering)
            {
                if (st == worldSteering && ignoringWorldAvoidance)
                {
                    // Its force is still calculated when its tick is ready but not added.
                    st.CalculateForceIfTickReady();
                }
                else
                {
                    idealDirection += st.WeighedForce;
                }
            }
        }

        if (PathSteering.enabled)
        {
            // With nothing else pushing, the path's unweighed Force is used as it is; otherwise
            // its weighed force joins the sum.
            if (idealDirection.sqrMagnitude < float.Epsilon)
            {
                idealDirection = PathSteering.Force;
            }
            else
            {
                idealDirection += PathSteering.WeighedForce;
            }
        }

        // The result is not used here: passing the threshold already set StuckBackingUp, which the
        // next update handles.
        UpdateStuck();
    }

    /// <summary>
    /// Each update while backing up it looks left, then right, for a clear sweep; a clear side
    /// becomes the return target, and if both are blocked the car keeps reversing.
    /// </summary>
    private void UpdateIdealForStuckBackingUp()
    {
        // Passing the threshold again while backing up ends recovery: the state is cleared and the
        // car is reset on the path with a null node.
        if (UpdateStuck())
        {
            SyberioPathNode closestNode = null;
            stuck = 0.0f;
            stuckState = StuckState.NotStuck;
            ControlledCar.ResetOnPath(ref closestNode);
            return;
        }

        bool none = true;
        RaycastHit[] hits;
        // Left sweep first: a negative angle about the car's up axis.
        Quaternion sweep = Quaternion.AngleAxis(-StuckRecoverySweepAngle, transform.up);
        Vector3 sweepDir = sweep * transform.forward;
        hits = rigidbody.SweepTestAll(sweepDir, StuckRecoverySweepDistance);
        if (0 < hits.Length)
        {
            for (int i = hits.Length - 1; i >= 0; i--)
            {
                // Only hits on StuckLayers block a side; the LayerMask converts to int for the bit
                // test.
                if (0 != ((1 << hits[i].transform.gameObject.layer) & StuckLayers))
                {
                    none = false;
                    break;
                }
            }

            if (!none)
            {
                // Left is blocked, so the right side gets the same test.
                none = true;
                sweep = Quaternion.AngleAxis(StuckRecoverySweepAngle, transform.up);
                sweepDir = sweep * transform.forward;
                hits = rigidbody.SweepTestAll(sweepDir, StuckRecoverySweepDistance);
                if (0 < hits.Length)
                {
                    for (int i = hits.Length - 1; i >= 0; i--)
                    {
                        if (0 != ((1 << hits[i].transform.gameObject.layer) & StuckLayers))
                        {
                            none = false;
                            break;
                        }
                    }
                }
            }
        }

        if (none)
        {
            // sweepDir holds whichever side was found clear, so the return target lies
            // StuckRecoverySweepDistance that way.
            stuckReturnTarget = transform.position + sweepDir * StuckRecoverySweepDistance;
            stuckState = StuckState.StuckReturn;
            idealDirection = sweepDir;
        }
        else
        {
            // Both sides blocked: any nonzero direction lets control run, and
            // ControlForIdealDirection forces full reverse with straight wheels in this state.
            idealDirection = -transform.forward;
        }
    }

    /// <summary>
    /// Ends recovery when within StuckTargetDistThreshold, farther than 1.2 times the sweep
    /// distance (18 m for 15 m), or when a ray toward the target hits the world avoidance's layers.
    /// The distance check comes first, so a zero-length direction never reaches the raycast;
    /// otherwise stuck measuring continues and can restart backing up.
    /// </summary>
    private void UpdateIdealForStuckReturn()
    {
        idealDirection = stuckReturnTarget - transform.position;
        float dist = idealDirection.magnitude;
        if (dist < StuckTargetDistThreshold
            || dist > StuckRecoverySweepDistance * 1.2f
            || Physics.Raycast(transform.position, idealDirection.normalized, dist, worldSteering.LayersToCollide))
        {
            stuckState = StuckState.NotStuck;
        }
        else
        {
            UpdateStuck();
        }
    }

    /// <summary>
    /// Returns true only when this call passes StuckThreshold and switches to StuckBackingUp.
    /// </summary>
    private bool UpdateStuck()
    {
        if (SyberioRace.InstanceExists && SyberioRace.Instance.RaceTimeElapsed > StuckIgnoreTime
            && Time.time - ControlledCar.LastMajorEventTime > StuckIgnoreTime)
        {
            // Engine revs as a fraction of powerRPM, or 0.5 without a drivetrain.
            float rpmPerc = drivetrain ? drivetrain.rpm / drivetrain.powerRPM : 0.5f;
            // Squared distance moved since the last measurement divided by the fixed step, used
            // below as a movement figure.
            float speed = Vector3.SqrMagnitude(transform.position - lastPosition) / Time.fixedDeltaTime;
            lastPosition = transform.position;

            // High revs with little movement gives a value near rpmPerc, because the divisor is at
            // least 1. For example, rpmPerc 0.8 gives 0.8 while barely moving and 0.08 at a
            // movement figure of 10. The Abs makes it never negative, so the clamp keeps it in 0
            // to 1.
            float stuckValue = Mathf.Abs(rpmPerc / Mathf.Clamp(speed, 1.0f, speed));
            stuckValue = Mathf.Clamp(stuckValue, -1.0f, 1.0f);

            // Decay, then add. With rate 0.8 and a 0.02 s step each call keeps 98.4 percent, so a
            // steady 0.8 settles near 0.8 / 0.016 = 50, past the default threshold of 40, while a
            // steady 0.5 settles near 31 and never reaches it.
            stuck -= stuck * StuckDecayRate * Time.fixedDeltaTime;
            stuck += stuckValue;

            if (Mathf.Abs(stuck) > StuckThreshold)
            {
                stuck = 0.0f;

                stuckState = StuckState.StuckBackingUp;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns the angle between the flat ideal direction and the flat travel direction into clamped
    /// steering and throttle, sending each only when it changed.
    /// </summary>
    private void ControlForIdealDirection()
    {
        // Travel direction is the velocity, or the car's forward when at rest.
        Vector3 forward = rigidbody.velocity;
        if (float.Epsilon > forward.sqrMagnitude)
        {
            forward = transform.forward;
        }
        forward.y = 0.0f;
        forward.Normalize();

        if (float.Epsilon > forward.sqrMagnitude)
        {
            // Nothing is sent when the direction has no flat part.
            return;
        }

        angleFromIdeal = SyberioUtils.PlanarAngleBetweenVectorsRad(idealDirection, forward);

        float angleFromIdealDeg = Mathf.Abs(angleFromIdeal) * Mathf.Rad2Deg;

        if (stuckState == StuckState.StuckBackingUp)
        {
            throttleValue = -1.0f;
            steeringValue = 0.0f;
        }
        else
        {
            // Steering maps -90 to 90 degrees of error onto -1 to 1; the clamp further down bounds
            // anything wider.
            steeringValue = SyberioUtils.LerpMinMax(angleFromIdeal, -Mathf.PI * 0.5f, Mathf.PI * 0.5f, -1.0f, 1.0f);
            // Throttle maps MaxFullThrottleAngleDeg to 180 degrees onto 1 down to MinThrottle, so
            // with the defaults 5 degrees or less gives 1 and 180 gives 0.1.
            throttleValue = SyberioUtils.LerpMinMax(Mathf.Abs(angleFromIdealDeg), MaxFullThrottleAngleDeg, 180.0f, 1.0f, MinThrottle);

            SyberioCar playerCar = SyberioRace.Instance.PlayerCar;
            if (null != playerCar)
            {
                if (playerCar.CurrentPosition < ControlledCar.CurrentPosition)
                {
                    // Catch-up bonus; after the later clamp it only changes throttles below 1.
                    throttleValue += ClampToPathCatchupPerc;
                }
            }

            Braking = false;

            // Applies only when not recovering: full reverse with half steering against the
            // computed side. Mathf.Sign(0) is 1, so straight steering becomes -0.5.
            if (StuckState.NotStuck == stuckState && ControlledCar.IsWrongWay)
            {
                steeringValue = -0.5f * Mathf.Sign(steeringValue);
                throttleValue = -1.0f;
                Braking = true;
            }
            else if (Speed > MinSpeedBrakeThresholdMPS)
            {
                // Above the speed threshold, more than MaxAngleBrakeThresholdDeg off brakes with
                // full reverse, and between the accel and brake thresholds the car coasts at 0;
                // smaller angles keep the mapped throttle.
                if (angleFromIdealDeg > MaxAngleBrakeThresholdDeg)
                {
                    throttleValue = -1.0f;
                    Braking = true;
                }
                else if (angleFromIdealDeg > MaxAngleAccelThresholdDeg)
                {
                    throttleValue = 0.0f;
                }
            }
        }
        Accelerating = float.Epsilon < Mathf.Abs(throttleValue);

        steeringValue = Mathf.Clamp(steeringValue, -1.0f, 1.0f);
        // The car is called only when the value differs exactly from the last one sent.
        if (null != ControlledCar && LastSteering != steeringValue)
        {
            LastSteering = steeringValue;
            ControlledCar.InputSteeringValue(steeringValue);
        }

        throttleValue = Mathf.Clamp(throttleValue, -1.0f, 1.0f);
        if (LastThrottle != throttleValue)
        {
            LastThrottle = throttleValue;
            ControlledCar.InputThrottleValue(throttleValue);
        }
    }

    /// <summary>
    /// Restarts path following by resetting it with no node.
    /// </summary>
    public void ResetPathFollowing()
    {
        if (null != PathSteering)
        {
            PathSteering.Reset(null);
        }
    }

    public void OnDrawGizmos()
    {
        if (this.enabled && DrawGizmos)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + (idealDirection * 3.0f));

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + (Vector3.Normalize(rigidbody.velocity) * 3.0f));

            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position, transform.position + (transform.forward * 3.0f));
        }
    }

    /// <summary>
    /// Builds one text block and sizes a box to its line count; Unity GUI calls only work inside
    /// OnGUI, so the caller must run it from there.
    /// </summary>
    public void DrawDebugGUI()
    {
        if (DebugGUI)
        {
            string debugText = "AI OUTPUT: " + gameObject.name;
            // lineNum counts text lines so the box, 18 pixels a line, sits 10 pixels above the
            // bottom-left corner.
            int lineNum = 1;
            int lineHeight = 18;

            debugText += "\n Steer: " + LastSteering + "\t Throttle: " + LastThrottle
                + "\n Speed: " + Speed + "\t Vel: " + Velocity
                + "\n Ideal: " + idealDirection
                + "\n AFI: " + angleFromIdeal * Mathf.Rad2Deg
                + "\n STK: " + stuckState + " (" + stuck + ")\t WRNG: " + ControlledCar.IsWrongWay
                + "\n BRK: " + Braking + "\t ACL: " + Accelerating
                + "\n IGNW: " + ignoringWorldAvoidance;
            lineNum += 7;
            debugText += "\n Steerings:";
            ++lineNum;
            foreach (Steering st in Steerings)
            {
                if (st.enabled)
                {
                    Vector3 weighedForce = st.WeighedForce;
                    debugText += "\n" + st.debugName + ":\twf=" + weighedForce + " (" + weighedForce.magnitude + ")\tidis:" + st.debugIntersectionDistance;
                    ++lineNum;
                }
            }

            if (null != Radar)
            {
                // The obstacle details below are appended to this same line, so only one line is
                // counted.
                debugText += "\n\tRadar:: " + Radar + " (cnt:" + Radar.NumObstacles + ")   ";
                ++lineNum;

                if (null != Radar.Obstacles)
                {
                    debugText += " sphrObst cnt:" + Radar.Obstacles.Count + " ";
                    debugText += "(";
                    foreach (Obstacle obst in Radar.Obstacles)
                    {
                        SphericalObstacle so = obst as SphericalObstacle;
                        if (null != so)
                        {
                            Vector3 dist = so.center - Position;
                            debugText += so.radius + ": " + dist.magnitude + ",  ";
                        }
                    }
                    debugText += ")   ";
                }

                if (null != Radar.Vehicles)
                {
                    debugText += " vehclObst cnt:" + Radar.Vehicles.Count + "   ";
                }
            }

            GUI.Box(new Rect(10, Screen.height - (lineNum * lineHeight) - 10, 500, lineNum * lineHeight), debugText);
        }
    }

    /// <summary>
    /// The Count sentinel gives 25 dimensions.
    /// </summary>
    public int DimensionCount { get { return (int)EADimensions.Count; } }

    /// <summary>
    /// Enum name for the index; an index outside the enum yields its number as text.
    /// </summary>
    public string GetDimensionName(int index)
    {
        return ((EADimensions)index).ToString();
    }

    /// <summary>
    /// Fetches missing components itself, so it works before Start has run. Indices outside the
    /// enum and the two wrong-way entries read 0.
    /// </summary>
    public float GetDimension(int index)
    {
        if (null == worldSteering)
        {
            worldSteering = GetComponent<SyberioSteerWorldAvoidance>();
        }
        if (null == PathSteering)
        {
            PathSteering = GetComponent<SyberioSteerToFollowPath>();
        }
        if (null == sphereAvoidSteering)
        {
            sphereAvoidSteering = GetComponent<SteerForSphericalObstacleAvoidance>();
        }

        switch ((EADimensions)index)
        {
            case EADimensions.MaxAngleWrongWayThresholdDeg:
                return MaxAngleWrongWayThresholdDeg;
            case EADimensions.MaxAngleAccelThresholdDeg:
                return MaxAngleAccelThresholdDeg;
            case EADimensions.MaxAngleBrakeThresholdDeg:
                return MaxAngleBrakeThresholdDeg;
            case EADimensions.MinSpeedBrakeThresholdMPS:
                return MinSpeedBrakeThresholdMPS;

            case EADimensions.StuckThreshold:
                return StuckThreshold;
            case EADimensions.StuckDecayRate:
                return StuckDecayRate;

            case EADimensions.WrongWayThreshold:
                return 0.0f;
            case EADimensions.WrongWayDecayRate:
                return 0.0f;

            case EADimensions.MaxFullThrottleAngleDeg:
                return MaxFullThrottleAngleDeg;
            case EADimensions.MinThrottle:
                return MinThrottle;

            case EADimensions.SphereAvoidanceTickLapse:
                return sphereAvoidSteering.Tick.TickLapse;
            case EADimensions.SphereAvoidanceForceFactor:
                return sphereAvoidSteering.AvoidanceForceFactor;
            case EADimensions.SphereAvoidanceMinTimeToCollision:
                return sphereAvoidSteering.MinTimeToCollision;
            case EADimensions.SphereAvoidanceWeight:
                return sphereAvoidSteering.Weight;

            case EADimensions.PathSteeringTickLapse:
                return PathSteering.Tick.TickLapse;
            case EADimensions.PathSteeringPredictionTime:
                return PathSteering.PredictionTime;
            case EADimensions.PathSteeringWeight:
                return PathSteering.Weight;

            case EADimensions.WorldAvoidanceTickLapse:
                return worldSteering.Tick.TickLapse;
            case EADimensions.WorldAvoidanceMinTimeToCollision:
                return worldSteering.minTimeToCollision;
            case EADimensions.WorlAvoidanceMaxInnerLookAheadDistance:
                return worldSteering.maxInnerLookAheadDistance;
            case EADimensions.WorldAvoidanceInnerAvoidanceAngleDegrees:
                return worldSteering.innerAvoidanceAngleDegrees;
            case EADimensions.WorldAvoidanceOuterAvoidanceAngleDegrees:
                return worldSteering.OuterAvoidanceAngleDegrees;
            case EADimensions.WorldAvoidanceOuterRayLength:
                return worldSteering.outerRayLength;
            case EADimensions.WorldAvoidanceMaintainDirectionTime:
                return worldSteering.maintainDirectionTime;
            case EADimensions.WorldAvoidanceWeight:
                return worldSteering.Weight;
        }

        return 0.0f;
    }

    /// <summary>
    /// Same component lookup as GetDimension; writes to the two wrong-way entries or to unknown
    /// indices are ignored.
    /// </summary>
    public void SetDimension(int index, float value)
    {
        if (null == worldSteering)
        {
            worldSteering = GetComponent<SyberioSteerWorldAvoidance>();
        }
        if (null == PathSteering)
        {
            PathSteering = GetComponent<SyberioSteerToFollowPath>();
        }
        if (null == sphereAvoidSteering)
        {
            sphereAvoidSteering = GetComponent<SteerForSphericalObstacleAvoidance>();
        }

        switch ((EADimensions)index)
        {
            case EADimensions.MaxAngleWrongWayThresholdDeg:
                MaxAngleWrongWayThresholdDeg = value;
                break;
            case EADimensions.MaxAngleAccelThresholdDeg:
                MaxAngleAccelThresholdDeg = value;
                break;
            case EADimensions.MaxAngleBrakeThresholdDeg:
                MaxAngleBrakeThresholdDeg = value;
                break;
            case EADimensions.MinSpeedBrakeThresholdMPS:
                MinSpeedBrakeThresholdMPS = value;
                break;

            case EADimensions.StuckThreshold:
                StuckThreshold = value;
                break;
            case EADimensions.StuckDecayRate:
                StuckDecayRate = value;
                break;

            case EADimensions.WrongWayThreshold:
                break;
            case EADimensions.WrongWayDecayRate:
                break;

            case EADimensions.MaxFullThrottleAngleDeg:
                MaxFullThrottleAngleDeg = value;
                break;
            case EADimensions.MinThrottle:
                MinThrottle = value;
                break;

            case EADimensions.SphereAvoidanceTickLapse:
                sphereAvoidSteering.Tick.TickLapse = value;
                break;
            case EADimensions.SphereAvoidanceForceFactor:
                sphereAvoidSteering.AvoidanceForceFactor = value;
                break;
            case EADimensions.SphereAvoidanceMinTimeToCollision:
                sphereAvoidSteering.MinTimeToCollision = value;
                break;
            case EADimensions.SphereAvoidanceWeight:
                sphereAvoidSteering.Weight = value;
                break;

            case EADimensions.PathSteeringTickLapse:
                PathSteering.Tick.TickLapse = value;
                break;
            case EADimensions.PathSteeringPredictionTime:
                PathSteering.PredictionTime = value;
                break;
            case EADimensions.PathSteeringWeight:
                PathSteering.Weight = value;
                break;

            case EADimensions.WorldAvoidanceTickLapse:
                worldSteering.Tick.TickLapse = value;
                break;
            case EADimensions.WorldAvoidanceMinTimeToCollision:
                worldSteering.minTimeToCollision = value;
                break;
            case EADimensions.WorlAvoidanceMaxInnerLookAheadDistance:
                worldSteering.maxInnerLookAheadDistance = value;
                break;
            case EADimensions.WorldAvoidanceInnerAvoidanceAngleDegrees:
                worldSteering.innerAvoidanceAngleDegrees = value;
                break;
            case EADimensions.WorldAvoidanceOuterAvoidanceAngleDegrees:
                worldSteering.OuterAvoidanceAngleDegrees = value;
                break;
            case EADimensions.WorldAvoidanceOuterRayLength:
                worldSteering.outerRayLength = value;
                break;
            case EADimensions.WorldAvoidanceMaintainDirectionTime:
                worldSteering.maintainDirectionTime = value;
                break;
            case EADimensions.WorldAvoidanceWeight:
                worldSteering.Weight = value;
                break;
        }
    }

    /// <summary>
    /// With randomFactor 0.1, StuckThreshold 40 lands anywhere from 36 to 44; component settings
    /// such as tick lapses are jittered too.
    /// </summary>
    public void PrepareForFirstEpoch(float randomFactor)
    {
        for (int i = 0; i < DimensionCount; ++i)
        {
            // Each dimension is jittered by up to randomFactor of its own value, so zero-valued
            // dimensions stay at zero.
            SetDimension(i, GetDimension(i) * (1.0f + UnityEngine.Random.Range(-randomFactor, randomFactor)));
        }
    }

    public void PrepareForNextEpoch(int epoch)
    {
        // The new values start from a clean stuck measure and a freshly chosen path node.
        stuck = 0.0f;
        // Does nothing when PathSteering is missing.
        ResetPathFollowing();
    }

    public float GetScore()
    {
        // Progress counts the checkpoints passed since the start (laps done times the track's
        // checkpoint count, plus the checkpoints of this lap), each worth more than the metres
        // between two, less the metres left to the next one. The score is the progress made since
        // the last call, which starts the next epoch's count. The car is fetched here because Start
        // has not run on a disabled input.
        SyberioCar car = GetComponent<SyberioCar>();
        // With 10 checkpoints in the scene, lap 2 and NextCheckPointValue 3, this gives (10 + 2) *
        // 1000 = 12000, and if DistanceToNextCheckPoint returns 400 the progress is 11980.
        // FindObjectsOfType scans the scene on every call.
        float progress = ((car.CurrentLap - 1) * FindObjectsOfType(typeof(SyberioCheckPoint)).Length + car.NextCheckPointValue - 1) * 1000.0f
            - Mathf.Sqrt(car.DistanceToNextCheckPoint());
        float score = progress - epochStartProgress;
        epochStartProgress = progress;
        return score;
    }
}
