/*
 * Runs a chase camera that circles the target car at a set radius, angle and height, each moved by
 * its own velocity on every physics step. FixedUpdate drives FollowerCameraUpdate, which does the
 * steps in a fixed order. It eases height toward the car's eye height, then the radius toward a
 * goal set by speed and braking, then the angle toward the car's heading. It then pulls the camera
 * in front of any solid collider between the look target and itself, and aims it with a roll tilt.
 * FollowerCameraSyncToVehicle snaps all of this state to the car and zeroes the velocities, and it
 * runs whenever the target changes. Update picks the player car once the race exists, handles
 * debug keys and switches post effects on or off by quality level.
 */
using UnityEngine;
using System;

public class SyberioCarCamera : MonoBehaviour {

   public bool DrawDebugInfo = false;
   public bool DrawGizmos = false;

   /// <summary>
   /// Multiplies how fast currentRadius moves toward its goal radius, in units per second.
   /// </summary>
   public float radiusScale = 2f;

   /// <summary>
   /// The goal radius blends from the eye offset's distance toward this value by a factor taken
   /// from horizontal speed.
   /// </summary>
   public float maxRadius = 6f;

   /// <summary>
   /// The horizontal speed that is mapped to the top of the 0..1 speed range, halved while
   /// reversing.
   /// </summary>
   public float maxRadiusSpeed = 100f;

   /// <summary>
   /// While braking above 1 unit/s, the goal radius is the default radius times this; for example 5
   /// * 0.75 = 3.75.
   /// </summary>
   public float brakeRadiusPercentage = 0.75f;

   /// <summary>
   /// These multiply the radius approach rate when braking forward or braking in reverse.
   /// </summary>
   public float brakeRadiusAccelerationScale = 1.5f;
   public float reverseBrakeRadiusAccelerationScale = 1.5f;

   /// <summary>
   /// Multiplies the radius approach rate when reversing without braking.
   /// </summary>
   public float reverseRadiusAccelerationScale = 0.5f;

   /// <summary>
   /// Limits deltaAngle to this many radians per second in either direction.
   /// </summary>
   public float maxRotateSpeed = 10f;

   /// <summary>
   /// After each step currentHeight is clamped to within this distance of the eye height.
   /// </summary>
   public float deltaHeightTolerance = 1f;

   /// <summary>
   /// Spring strength that pulls the angle toward the car's heading, used only while airborne.
   /// </summary>
   public float angleDeltaSpeed = 5f;

   /// <summary>
   /// Damping on the angle velocity, used both on the ground and in the air.
   /// </summary>
   public float angleDeltaDrag = 2f;

   /// <summary>
   /// The car's yaw rate times this is added to deltaAngle to form the damping term.
   /// </summary>
   public float angularVelocityScale = -0.5f;

   //Fudge factor for making camera hug peaks and troughs.
   //The power input increases on the rise of a peak, so we want to dishier the camera here (higher/lower)
   public float positivePitchHeightCorrection = -0.25f;
   /// <summary>
   /// Both corrections apply only at AirborneStatus high or above, scaled by the nose's vertical
   /// component.
   /// </summary>
   public float negativePitchHeightCorrection = 0.50f;

   public bool isStaticCamera = false;

   /// <summary>
   /// Layer mask for the ray from the look target to the camera.
   /// </summary>
   public LayerMask collisionLayers;

   /// <summary>
   /// The ray is lengthened by this much and the camera is kept this far short of a hit.
   /// </summary>
   public float collisionHitPadding = 0.5f;

   public bool skipVehicleRender = false;

   /// <summary>
   /// Orbit state carried between physics steps; FollowerCameraSyncToVehicle resets it.
   /// </summary>
   public float currentRadius = 0f;
   public float currentHeight = 0f;
   public float currentAngle = 0f;

   /// <summary>
   /// Per-second rates of change for height, radius and angle.
   /// </summary>
   public float deltaHeight = 0f;
   public float deltaRadius = 0f;
   public float deltaAngle = 0f;

   public float lastVehicleHeight = 0f;

   /// <summary>
   /// Added to the radius; each step while nonzero it decays by 4 per second, stopping at zero.
   /// </summary>
   public float airborneHeightRadiusOffset = 0f;

   public Vector3 currentPosition = Vector3.zero;
   public Vector3 previousPosition = Vector3.zero;
   /// <summary>
   /// World point the camera looks at, placed from the car's cameraTargetOffset.
   /// </summary>
   public Vector3 targetPosition = Vector3.zero;

   SyberioCar targetCar = null;
   public SyberioCar TargetCar {
      get { return targetCar; }
   }

   SyberioCarInputAI targetAI = null;

   /// <summary>
   /// Index into the race's Cars array; -1 makes the first TargetNextCar choose slot 0.
   /// </summary>
   int currentTarget = -1;

   /// <summary>
   /// Counts valid steps that still start with a full sync, so the first step with a car and
   /// controls snaps into place.
   /// </summary>
   int firstValidUpdate = 1;

   /// <summary>
   /// Stays true until the race instance exists; Update retries every frame until then.
   /// </summary>
   bool haveNotYetTargettedCar = true;

   /// <summary>
   /// Edge detector so holding "c" switches car only once per press.
   /// </summary>
   bool swapDown = false;

   DepthOfField depthOfField = null;
   BloomAndFlares bloomAndFlares = null;

   /// <summary>
   /// Its sign picks the roll side; its magnitude, capped at 0.55, sets how far the up vector
   /// leans.
   /// </summary>
   public float avgAccelYValue = 0.0f;

   void Awake () {
   }

   /// <summary>
   /// A separate scene object used as a scratch frame to turn the tilt direction into world space.
   /// </summary>
   Transform cameraTiltTransform;

   // Use this for initialization
   void Start () {
      haveNotYetTargettedCar = true;

      if ( SyberioRace.InstanceExists ) {
         TargetPlayerCar();
         haveNotYetTargettedCar = false;
      }

      depthOfField = gameObject.GetComponent<DepthOfField>();
      bloomAndFlares = gameObject.GetComponent<BloomAndFlares>();

      // Without post effects the camera's motion blur is switched off; the session flag is left as
      // the player set it.
      if ( !SyberioGameSession.Instance.EnablePostFX ) {
         var blur = Camera.mainCamera.GetComponent<MotionBlur>();
         if(null != blur) {
            blur.enabled = false;
         }
      }

      cameraTiltTransform = (new GameObject()).transform;
   }

   /// <summary>
   /// The helper is not a child of the camera, so it is destroyed here with it.
   /// </summary>
   void OnDestroy () {
      if ( cameraTiltTransform ) {
         Destroy(cameraTiltTransform.gameObject);
      }
   }


   /// <summary>
   /// Places the camera on the car at once with zero velocities, so no easing is carried over from
   /// a previous target.
   /// </summary>
   public void FollowerCameraSyncToVehicle() {
      if (targetCar == null)
         return;

      Vector3 vForward, vUp, vPosition;
      vForward = targetCar.transform.forward;
      vUp = targetCar.transform.up;
      vPosition = targetCar.transform.position;

      deltaAngle = 0f;
      deltaHeight = 0f;
      deltaRadius = 0f;
      currentHeight = vPosition.y + targetCar.cameraEyeOffset.localPosition.y;
      currentRadius = Mathf.Abs(targetCar.cameraEyeOffset.localPosition.z);
      airborneHeightRadiusOffset = 0f;

      // Angle of the car's backward direction in the XZ plane, within [-π, π] from Atan2; the
      // orbit step uses the same convention.
      currentAngle = Mathf.Atan2(-vForward.z, -vForward.x);

      lastVehicleHeight = vPosition.y;

      if ( !isStaticCamera ) {
         float sin, cos;
         SyberioUtils.SinCos( currentAngle, out cos, out sin );

         currentPosition.x = vPosition.x + sin * ( currentRadius+ airborneHeightRadiusOffset );
         currentPosition.y = currentHeight;
         currentPosition.z = vPosition.z + cos * ( currentRadius + airborneHeightRadiusOffset );
      } else {
         // A static camera is fixed in the car's own frame at the eye offset, so it turns and
         // pitches with the car.
         currentPosition = vPosition;
         currentPosition += vForward * targetCar.cameraEyeOffset.localPosition.z;
         currentPosition += vUp * targetCar.cameraEyeOffset.localPosition.y;
      }

      previousPosition = currentPosition;

      targetPosition = vPosition;
      targetPosition += vForward * targetCar.cameraTargetOffset.localPosition.z;
      targetPosition += vUp * targetCar.cameraTargetOffset.localPosition.y;
   }

   void Update () {
      if ( haveNotYetTargettedCar && SyberioRace.InstanceExists ) {
         TargetPlayerCar();
         haveNotYetTargettedCar = false;
      }

      // Debug builds only: "c" cycles the target car and "x" moves to the car's next skin.
      if ( Debug.isDebugBuild ) {
         if ( Input.GetKey("c") ) {
            if (!swapDown) {
               swapDown = true;
               TargetNextCar();

            }
         } else {
            swapDown = false;
         }



         if ( Input.GetKeyDown("x") && null != targetCar ) {
            var skin = targetCar.GetComponent<SyberioSkinHelper>();
            if(null != skin) {
               skin.SetNextSkin();
            }
         }
      }

      setAdditionalQualitySettings ();
   }

   void setAdditionalQualitySettings() {
      // Depth of field needs quality level 2 or higher and bloom needs 1 or higher; at level 1
      // bloom is on and depth of field is off.
      int quality = (int)QualitySettings.currentLevel;

      if (null != depthOfField) {
         depthOfField.enabled = ( quality >= 2 ? true : false );
      }

      if (null != bloomAndFlares) {
         bloomAndFlares.enabled = ( quality >= 1 ? true : false );
      }
   }

   void FixedUpdate () {
      // Runs on the physics step so the camera reads rigidbody velocities at the rate they change.
      FollowerCameraUpdate(Time.fixedDeltaTime);
   }

   void LateUpdate () {
   }

   void FollowerCameraUpdate(float dt) {
      if((null == targetCar) || (null == targetCar.Controls)) {
         return;
      }

      // With firstValidUpdate at 1, only the first step that has a car and controls syncs.
      if ( firstValidUpdate > 0 ) {
         FollowerCameraSyncToVehicle();
         firstValidUpdate--;
      }
      float angle, angleDelta, eyeHeight, angleDiff;

      Transform carTransform = targetCar.transform;
      float acc = targetCar.Controls.ThrottleInput;
      // Velocities come from the root rigidbody, so the car's transform must sit under a rigidbody
      // root.
      Vector3 relVel = targetCar.transform.root.rigidbody.velocity;
      Vector3 relAngularVel = targetCar.transform.root.rigidbody.angularVelocity;
      Vector3 curPos, carForward, carUp;

      curPos = carTransform.position;
      carForward = carTransform.forward;
      carUp = carTransform.up;

      previousPosition = currentPosition;

      //Vertical component -- using the deltaVel
      if ( !isStaticCamera ) {
         //Determine the "Goal" angularDifference
         bool isReversing = true;

         float minAbsHeightHardCap = 0f;
         float maxAbsHeightHardCap = 0f;

         float heightDiff, deltaHeightDiff;
         eyeHeight = curPos.y + targetCar.cameraEyeOffset.localPosition.y;
         heightDiff = currentHeight - eyeHeight;
         deltaHeightDiff = deltaHeight - relVel.y;

         // Spring that pulls height toward eye height and its rate toward the car's vertical
         // speed; 1 unit above with matched speed at dt 0.02 lowers deltaHeight by 0.08.
         deltaHeight -= (heightDiff * 4 + deltaHeightDiff * 4) * dt;

         // Add some friction/smoothing to deltaHeight
         deltaHeightDiff = deltaHeight - relVel.y;
         float deltaHeightFriction = 3f;
         // Keeps deltaHeight within 3 of the car's vertical speed; at vy 0 a rate of 5 becomes 3.
         if(deltaHeightDiff > deltaHeightFriction) {
               deltaHeight -= deltaHeightDiff - deltaHeightFriction;
         } else if(deltaHeightDiff < -deltaHeightFriction) {
               deltaHeight += -deltaHeightFriction - deltaHeightDiff;
         }

         // Added once per step and not scaled by dt; a nose-up forward.y of 0.5 adds 0.5 * -0.25 =
         // -0.125.
         if(targetCar.AirborneStatus >= AirtimeLevel.high) {
            if(carForward.y > 0) {
               deltaHeight += carForward.y * positivePitchHeightCorrection;
            } else if(carForward.y < 0) {
               deltaHeight += (-carForward.y) * negativePitchHeightCorrection;
            }
         }

         lastVehicleHeight = curPos.y;

         currentHeight += deltaHeight * dt;

         heightDiff = currentHeight - eyeHeight;
         // With eye height 10 and tolerance 1, currentHeight ends inside [9, 11].
         if(heightDiff > deltaHeightTolerance + maxAbsHeightHardCap) {
            currentHeight = eyeHeight + (deltaHeightTolerance + maxAbsHeightHardCap);
         } else if(heightDiff < -deltaHeightTolerance + minAbsHeightHardCap) {
            currentHeight = eyeHeight + (-deltaHeightTolerance + minAbsHeightHardCap);
         }

         if(isReversing && airborneHeightRadiusOffset != 0f) {
            float speed = 4f;
            airborneHeightRadiusOffset -= speed * dt;
            airborneHeightRadiusOffset = Mathf.Max(airborneHeightRadiusOffset, 0);
         }
      }


      //Horizontal component -- Radius and Angle
      if ( !isStaticCamera ) {
         bool isReversing;
         float goalRadius, scaler, speed;
         float defaultRadius = Mathf.Abs(targetCar.cameraEyeOffset.localPosition.z);
         // Speed in the XZ plane only, so climbing or falling does not change the radius.
         speed = Mathf.Sqrt( relVel.x * relVel.x + relVel.z * relVel.z );

         // Reversing means the velocity points against the nose by more than 0.01.
         isReversing = Vector3.Dot(relVel, carForward) < -0.01f;

         if(!isReversing) {
            scaler = SyberioUtils.LerpMinMax( speed, 0f, maxRadiusSpeed, 0f, 1f );
         } else {
            scaler = SyberioUtils.LerpMinMax( speed, 0f, maxRadiusSpeed*0.5f, 0f, 1f );
         }
         scaler = 1f - SyberioUtils.HalfBellCurveInterpolate( scaler );

         // Below 1 unit/s the default radius is used; throttle against the direction of travel
         // counts as braking.
         if ( speed > 1 ) {
            if ( ( acc > 0 && isReversing ) || ( acc < 0 && !isReversing ) ) {
               goalRadius = defaultRadius * brakeRadiusPercentage;
            } else {
               goalRadius = defaultRadius + ( maxRadius - defaultRadius ) * scaler;
            }
         } else {
            goalRadius = defaultRadius;
         }

         // The remaining gap to the goal, mapped from 0..1 onto 0.1..1 and eased, sets the
         // approach rate, scaled by radiusScale.
         float goalRadiusScaler = SyberioUtils.LerpMinMax( Mathf.Abs( goalRadius - currentRadius ), 0f, 1f, 0.1f, 1f );
         scaler = ( 1f - SyberioUtils.HalfBellCurveInterpolate(goalRadiusScaler)) * radiusScale;

         if ( acc < 0 && !isReversing ) {
            scaler *= brakeRadiusAccelerationScale;
         } else if ( acc > 0 && isReversing ) {
            scaler *= reverseBrakeRadiusAccelerationScale;
         } else if ( isReversing ) {
            scaler *= reverseRadiusAccelerationScale;
         }

         if ( currentRadius != goalRadius ) {
            // MoveTowards never passes the goal, so the radius settles exactly on it.
            currentRadius = Mathf.MoveTowards( currentRadius, goalRadius, scaler * dt );
         }
      }

      if ( !isStaticCamera ) {
         angle = Mathf.Atan2(-carForward.z, -carForward.x);

         angleDelta = deltaAngle + relAngularVel.y * angularVelocityScale;
         angleDiff = currentAngle - angle;
         // Wraps the difference so the camera turns the short way; with current 3.0 and goal -3.0,
         // 6.0 becomes about -0.28.
         if ( angleDiff > Mathf.PI ) {
            angleDiff -= Mathf.PI * 2;
         } else if ( angleDiff < -Mathf.PI ) {
            angleDiff += Mathf.PI * 2;
         }

         // On the ground a car spinning faster than 1 rad/s (squared magnitude above 1) only damps
         // deltaAngle, so the camera lags the spin; otherwise a weak 0.6 spring realigns it.
         if ( targetCar.AirborneStatus <= 0 ) {
            //we're on the ground, lerp the camera back in line...
            float rvSqrMag = Vector3.SqrMagnitude(relAngularVel);
            if ( rvSqrMag > 1f ) {
               deltaAngle -= deltaAngle * 1.9f * dt;
            }  else {
               deltaAngle -= ( angleDiff * 0.6f + angleDelta * angleDeltaDrag ) * dt;
            }
         }  else {
            deltaAngle -= ( angleDiff * angleDeltaSpeed + angleDelta * angleDeltaDrag ) * dt;
         }

         deltaAngle = Mathf.Clamp( deltaAngle, -maxRotateSpeed, maxRotateSpeed );

         currentAngle += deltaAngle * dt;
         // Keeps currentAngle within [-π, π] so the next step's difference is measured correctly.
         while ( currentAngle > Mathf.PI ) {
            currentAngle -= Mathf.PI * 2f;
         }

         while ( currentAngle < -Mathf.PI ) {
            currentAngle += Mathf.PI * 2f;
         }
      }

      if ( !isStaticCamera ) {
         float sin, cos;
         SyberioUtils.SinCos( currentAngle, out cos, out sin );

         currentPosition.x = curPos.x + sin * ( currentRadius + airborneHeightRadiusOffset );
         currentPosition.y = currentHeight;
         currentPosition.z = curPos.z + cos * ( currentRadius + airborneHeightRadiusOffset );
      } else {
         currentPosition = curPos;
         currentPosition += carForward * targetCar.cameraEyeOffset.localPosition.z;
         currentPosition += carUp * targetCar.cameraEyeOffset.localPosition.y;
      }

      targetPosition = curPos;

      targetPosition += carForward * targetCar.cameraTargetOffset.localPosition.z;
      targetPosition += carUp * targetCar.cameraTargetOffset.localPosition.y;

      // Runs after orbit placement so a wall between the car and the camera pulls the camera in.
      currentPosition = checkCollisions( targetPosition, currentPosition );

      transform.position = currentPosition;

      Vector3 dir = targetPosition - currentPosition;
      dir.Normalize();
      cameraTiltTransform.up = Vector3.up;
      cameraTiltTransform.forward = dir;
      // Builds a frame facing the look direction with world up, so the tilt side is that frame's
      // right or left.
      cameraTiltTransform.right = Vector3.Cross(Vector3.up, dir);
      Vector3 tiltTowards = cameraTiltTransform.TransformDirection(
         ( avgAccelYValue < 0.0f ? Vector3.right : Vector3.left )
      );
      // The up vector leans from world up toward the tilt side by |avgAccelYValue|, capped at
      // 0.55, which rolls the view.
      transform.LookAt(targetPosition, Vector3.Slerp(Vector3.up, tiltTowards, Mathf.Min(Mathf.Abs(avgAccelYValue), 0.55f)));
   }

   /// <summary>
   /// Casts from the look target toward the camera and returns the end point, or a point short of
   /// the nearest solid hit.
   /// </summary>
   Vector3 checkCollisions(Vector3 start, Vector3 end) {
      RaycastHit hit;
      Vector3 hitLoc, dir, deltaVector;
      float dist, percent;
      bool didHit;

      hitLoc = end;
      deltaVector = end - start;
      dist = deltaVector.magnitude;
      dir = deltaVector;
      dir.Normalize();

      // Lengthening the ray by the padding also catches colliders just behind the camera.
      didHit = Physics.Raycast(start, dir, out hit, dist + collisionHitPadding, collisionLayers);

      // Ignore triggers.
      if ( didHit && hit.collider.isTrigger ) {
         didHit = false;
         var allHits = Physics.RaycastAll(start, dir, dist + collisionHitPadding, collisionLayers);
         foreach (var h in allHits)
         {
            // The hits come in no set order, so the nearest solid one is kept.
            if( !h.collider.isTrigger && ( !didHit || h.distance < hit.distance ) ) {
               didHit = true;
               hit = h;
            }
         }
      }

      if (didHit) {
         // dir * percent * dist is dir * (hit.distance - padding); a hit closer than the padding
         // puts the camera on the start point, not past it.
         percent = Mathf.Max(0f, (hit.distance - collisionHitPadding) / dist);
         // With dist 6, padding 0.5 and a hit at 4, the camera sits 3.5 from the start.
         hitLoc = start + dir * percent * dist;
      }
      return hitLoc;
   }

   public void OnGUI() {
      if(DrawDebugInfo) {
         string debugString = "DEBUG OUTPUT";

         int numLines = 1;

         int lineHeight = 20;

         if(targetCar && null != targetCar.Controls) {
            debugString += "\nRPM: " + targetCar.Controls.Drivetrain.rpm.ToString() + " RPM";
            numLines ++;
            // The drivetrain's gear index is shown one lower.
            debugString += "\nGear: " + (targetCar.Controls.Drivetrain.gear - 1).ToString();
            numLines ++;
            if(null != targetAI && targetAI.enabled) {
               targetAI.DrawDebugGUI();
            }
         }
         GUI.Box(new Rect(Screen.width - 260, 160f, 200f,numLines * lineHeight), debugString);
      }
   }

   /// <summary>
   /// Moves to the next slot, wrapping at the end; if every slot is null, targetCar ends null and
   /// no sync runs.
   /// </summary>
   public void TargetNextCar() {
      SyberioCar[] cars = SyberioRace.Instance.Cars;

      currentTarget ++;
      if ( currentTarget >= cars.Length ) {
         currentTarget = 0;
      }

      // Skips null slots, trying each slot at most once.
      int slotsLeft = cars.Length;
      // With an empty array the loop body never runs and the previous target stays.
      while ( slotsLeft-- > 0 && null == (targetCar = cars[currentTarget]) ) {
         currentTarget = (currentTarget + 1) % cars.Length;
      }
      if ( null == targetCar ) {
         return;
      }
      targetAI = targetCar.GetComponent<SyberioCarInputAI>();
      FollowerCameraSyncToVehicle();
   }

   public void TargetPlayerCar() {
      SyberioCar[] cars = SyberioRace.Instance.Cars;
      SyberioCar target = null;
      int targetIndex = -1;
      // Scans downward, so when several cars are player cars the lowest index wins; with none, the
      // old target stays but is still re-synced.
      int i = cars.Length-1;
      for(;i >= 0; --i) {
         if(null != cars[i] && cars[i].IsPlayerCar) {
            target = cars[i];
            targetIndex = i;
         }
      }

      if(null != target) {
         currentTarget = targetIndex;
         targetCar = target;
         targetAI = targetCar.GetComponent<SyberioCarInputAI>();
      }
      FollowerCameraSyncToVehicle();
   }

   public void OnDrawGizmos() {
      if ( enabled && DrawGizmos && targetCar != null ) {

      }
   }
}
