/*
 * Each test builds a race with Drive, or with its own setup, and sets input through the Input and
 * AndroidInput axes, buttons, tilt and touches. It then advances frames with EngineHost.Step and
 * asserts on the player's car: its position, heading, ForwardSpeed, gear, brake and wheel state.
 * Drive fills the shared car field, so every test and helper that reads it calls Drive first. The
 * class is in the xUnit collection named engine, and xUnit runs a collection's tests one after
 * another, which the shared statics used here (SyberioRace.Instance, Input, AndroidInput) need.
 */
using UnityEngine;
using Xunit;
using static Engine;

// The player's car on the first track: input -> SyberioCarController -> wheels and drivetrain.
[Collection("engine")]
public class CarTests
{
	/// <summary>
	/// Set only by Drive; before that it is null and ForwardSpeed would throw.
	/// </summary>
	SyberioCar car;

	// Loads the track, starts the race at once and keeps only the player's car.
	void Drive()
	{
		car = Race().PlayerCar;
		// With every other car switched off, nothing can hit the player's car or block it while it
		// is measured; the crash test switches one back on itself.
		foreach (SyberioCar other in SyberioRace.Instance.Cars)
			if (other != car) other.gameObject.active = false;
	}

	/// <summary>
	/// Velocity projected on the car's heading: positive when driving forward, negative when
	/// reversing, and sideways motion adds nothing. For example, a velocity of (3, 0, 4) with
	/// forward (0, 0, 1) gives 4.
	/// </summary>
	float ForwardSpeed { get { return Vector3.Dot(car.rigidbody.velocity, car.transform.forward); } }

	[Fact]
	public void ThrottleAndSteeringKeysDriveAndTurnThePlayersCar()
	{
		Drive();
		Vector3 start = car.transform.position;
		Input.SetAxis("Throttle_Android", 1);
		EngineHost.Step(45);
		// The check is on world z, so it relies on the car starting with its heading along +z.
		Assert.True(car.transform.position.z - start.z > 3);
		// Gear 2 is the gear the reversing test sees once the car drives forward from rest; gear 0
		// is the one it sees while reversing.
		Assert.Equal(2, car.Controls.Drivetrain.gear);
		Input.SetAxis("Steering", 1);
		EngineHost.Step(30);
		// Forward starts as (0, 0, 1), so x above 0.3 means the heading has swung at least
		// asin(0.3), about 17.5 degrees, towards +x.
		Assert.True(car.transform.forward.x > 0.3f);   // turned right
		// 4 is the value the reset test reads as the car standing on its wheels, so steering must
		// not lift it.
		Assert.Equal(4, car.AirborneStatus);
	}

	[Fact]
	public void OnAPhoneTiltSteersAndATouchBrakes()
	{
		Drive();
		Input.SetAcceleration(new Vector3(0, -0.4f, -0.9f));   // tilted right; no touch keeps the throttle on
		EngineHost.Step(60);
		Assert.True(ForwardSpeed > 5);
		Assert.True(car.transform.forward.x > 0.1f);
		// The speed is captured just before the touch, so the later check asks for a drop of more
		// than 2 within the 10 braking frames.
		float before = ForwardSpeed;
		Input.SetTouches(new Touch { position = new Vector2(512, 384), phase = TouchPhase.Began });
		EngineHost.Step(10);
		Assert.True(car.Controls.BrakeAmount > 0);
		Assert.True(ForwardSpeed < before - 2);
	}

	[Fact]
	public void PhoneControllerPadSteersAndDrives()
	{
		Drive();
		AndroidInput.secondaryTouchEnabled = true;
		AndroidInput.SetSecondaryTouches(new Touch { position = new Vector2(10, 180) },   // far left of the steering pad
			new Touch { position = new Vector2(900, 0) });                                 // bottom of the throttle pad
		EngineHost.Step(45);
		Assert.True(car.HumanInput.PhoneControllerEnabled);   // what the HUD's flip prompt reads
		Assert.True(ForwardSpeed > 3);
		Assert.True(car.transform.forward.x < -0.1f);   // turned left
	}

	[Fact]
	public void PhoneControllerPadTouchInsideTheDeadZoneDoesNotSteer()
	{
		Drive();
		AndroidInput.secondaryTouchEnabled = true;
		// The touch is 9 pixels from the pad's centre, and one frame is enough for the exact-zero
		// check, so any steer leaking from inside the dead zone fails it.
		AndroidInput.SetSecondaryTouches(new Touch { position = new Vector2(195, 180) });   // just right of the steering pad's centre (186)
		EngineHost.Step();
		Assert.Equal(0f, car.Controls.SteerInput);
	}

	[Fact]
	public void ResetButtonPutsAFlippedCarBackOnThePathWithAFlash()
	{
		Drive();
		car.transform.position += new Vector3(15, 0, 0);
		// Moved 15 units sideways and rolled 180 degrees about the forward axis, the car is off
		// the line and upside down.
		car.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
		EngineHost.Step(2);
		Input.SetButton("Reset_Android", true);
		EngineHost.Step(2);
		// up.y above 0.99 means the car is within acos(0.99), about 8.1 degrees, of upright after
		// the reset.
		Assert.True(car.transform.up.y > 0.99f);
		Assert.True(Mathf.Abs(car.transform.position.x - Scenes.TrackLoop(1).Radius) < 1);   // the racing line of the first straight
		Assert.NotNull(car.GetComponent<SyberioGeometryFlashHelper>());
		EngineHost.Step(15);
		Assert.Equal(4, car.AirborneStatus);   // set down on its wheels
	}

	[Fact]
	public void ACrashPlaysTheCrashSoundAndShakesTheCamera()
	{
		Drive();
		EngineHost.Step(1);
		SyberioCarCameraShake shake = (SyberioCarCameraShake)Object.FindObjectOfType(typeof(SyberioCarCameraShake));
		Assert.False(car.GetComponent<AudioSource>().isPlaying || shake.IsHit);
		// Takes whichever of the first two cars is not the player's, so the race needs at least
		// two cars.
		SyberioCar other = SyberioRace.Instance.Cars[0] != car ? SyberioRace.Instance.Cars[0] : SyberioRace.Instance.Cars[1];
		other.gameObject.active = true;
		other.rigidbody.velocity = -car.transform.right * 10;
		// Placed one unit to the car's right and moving at 10 towards it, the other car reaches it
		// within the single step that follows.
		other.transform.position = car.transform.position + car.transform.right;
		EngineHost.Step(1);
		Assert.True(car.GetComponent<AudioSource>().isPlaying);
		Assert.True(shake.IsHit);
	}

	/// <summary>
	/// Every call runs Drive again, which loads the track anew, so both runs in
	/// LessGripTurnsTheCarLess start from the same state. The result is Vector3.Angle in degrees,
	/// from 0 to 180, so it loses the direction of the turn.
	/// </summary>
	float TurnWithGrip(float gripScale)
	{
		Drive();
		car.rigidbody.velocity = car.transform.forward * 20;
		foreach (SyberioWheel wheel in car.Controls.wheels) wheel.GripScale = gripScale;
		Input.SetAxis("Steering", 1);
		EngineHost.Step(15);
		return Vector3.Angle(Vector3.forward, car.transform.forward);
	}

	[Fact]
	public void LessGripTurnsTheCarLess()
	{
		float full = TurnWithGrip(1), low = TurnWithGrip(0.3f);
		// For example, if full grip turns the car 10 degrees, low grip must turn it less than 5
		// degrees but still more than 0.
		Assert.True(full > 2 * low);
		Assert.True(low > 0);
	}

	[Fact]
	public void ThrottleBackReversesOnceStoppedAndForwardBrakesFirst()
	{
		Drive();
		Input.SetAxis("Throttle_Android", -1);
		EngineHost.Step(30);
		Assert.Equal(0, car.Controls.Drivetrain.gear);
		Assert.True(ForwardSpeed < -1);
		Input.SetAxis("Throttle_Android", 1);
		EngineHost.Step(2);   // input is read after the frame's physics steps
		Assert.Equal(0, car.Controls.Drivetrain.gear);
		// Pressing forward while the car still rolls backwards gives full brake and keeps gear 0;
		// the gear only changes in the later steps.
		Assert.Equal(1, car.Controls.BrakeAmount);
		EngineHost.Step(30);
		Assert.Equal(2, car.Controls.Drivetrain.gear);
		Assert.True(ForwardSpeed > 1);
	}

	[Fact]
	public void OnlyASlidingWheelLaysSkidMarksAndParticles()
	{
		Drive();
		SyberioSkidmarks marks = (SyberioSkidmarks)Object.FindObjectOfType(typeof(SyberioSkidmarks));
		// The Mesh object is kept, not its array: each read of mesh.vertices returns a fresh copy,
		// so the later reads see what the skid marks have added since.
		Mesh mesh = marks.GetComponent<MeshFilter>().mesh;
		Input.SetAxis("Throttle_Android", 0.3f);
		EngineHost.Step(30);
		// At a throttle of 0.3 no wheel slides, so there are no skid vertices and no particles
		// yet.
		Assert.Equal(0, mesh.vertices.Length);
		Assert.Equal(0, marks.DefaultContactParticleSystem.particleEmitter.particleCount);
		car.rigidbody.velocity = car.transform.forward * 15;
		// A speed of 15 set directly, with the handbrake held, makes wheels[2] slide, and that
		// slide must produce both marks and particles.
		Input.SetAxis("Handbrake", 1);
		EngineHost.Step(10);
		Assert.True(car.Controls.wheels[2].Slide > 0);
		Assert.True(mesh.vertices.Length > 0);
		Assert.True(marks.DefaultContactParticleSystem.particleEmitter.particleCount > 0);
	}

	[Fact]
	public void SimpleWheelsPassSteeringAndTorqueToTheirWheelColliders()
	{
		EngineHost.Reset();
		Scenes.Register(new Options());
		((GameObject)Resources.Load("Prefabs/Cars/AstonMartin_Mobile")).GetComponent<SyberioCarController>().UseSimpleWheels = true;
		EngineHost.LoadFirstScene("Track01_Mobile_02");
		EngineHost.Step();
		// A start time of 0 lets the five steps below run with the race already under way.
		SyberioRace.Instance.TimeToStart = 0;
		Input.SetAxis("Throttle_Android", 1);
		Input.SetAxis("Steering", 1);
		EngineHost.Step(5);
		SyberioWheel[] wheels = SyberioRace.Instance.PlayerCar.Controls.wheels;
		WheelCollider front = wheels[0].GetComponent<SyberioSimpleWheel>().wheelCollider, rear = wheels[3].GetComponent<SyberioSimpleWheel>().wheelCollider;
		// With full steering, the front collider (wheels[0]) gets 28 degrees and the rear one
		// (wheels[3]) none, and only the rear one's motor torque is checked.
		Assert.Equal(28f, front.steerAngle);
		Assert.Equal(0f, rear.steerAngle);
		Assert.True(rear.motorTorque > 0);
		// The collider class starts at 0.1, so 0.25 shows the simple wheel wrote its own value.
		Assert.Equal(0.25f, front.suspensionDistance);
	}

	// Moving to the right of its heading while yawing: the traction helper lowers the front grip
	// only while the wheels steer towards that side.
	float FrontGripSliding(float steer)
	{
		Drive();
		Input.SetAxis("Steering", steer);
		// One frame passes first so the steering is read before the slide is forced.
		EngineHost.Step(1);
		// (forward + right) * 14 is about 19.8 units per second at 45 degrees to the heading, with
		// a yaw of 3 radians per second added.
		car.rigidbody.velocity = (car.transform.forward + car.transform.right) * 14;
		car.rigidbody.angularVelocity = new Vector3(0, 3, 0);
		EngineHost.Step(1);
		return car.Controls.wheels[0].tractionGripScale;
	}

	[Fact]
	public void TractionHelperLowersFrontGripOnlyWhenSteeringTowardsTheSlide()
	{
		Assert.True(FrontGripSliding(1) < 0.95f);
		// Exactly 1, not merely higher: steering away from the slide must leave the front grip
		// untouched.
		Assert.Equal(1f, FrontGripSliding(-1));
	}
}
