/*
 * Tests the power-ups on the first track. Each test loads the track and starts the race, places
 * cars or missiles along the track loop with Put, and fires power-ups with Use. It then steps the
 * engine a fixed number of frames and checks speeds, slots, components and settings. The tests
 * share the engine's static state through EngineHost, so they sit in one xUnit collection, which
 * runs them one at a time. Each test reloads the track, so cars is refilled and no state carries
 * over between tests.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Power-ups on the first track: pickups, the shockwave and its use by the AI, the homing missile.
[Collection("engine")]
public class PowerUpTests
{
	/// <summary>
	/// The race's cars in the race's order, filled by Race; tests that load the track another way
	/// leave it stale.
	/// </summary>
	GRacerCar[] cars;

	// Loads the track with the race already started.
	void Race()
	{
		cars = Array.ConvertAll(Engine.Race().Cars, c => (GRacerCar)c);
	}

	/// <summary>
	/// Puts the power-up into a slot and then fires it. The slot is found with IndexOf, so this
	/// fires the first slot holding that type.
	/// </summary>
	static void Use(GRacerCar car, EPowerUpType type)
	{
		car.UseCollectable(type);
		car.UsePowerUp(Array.IndexOf(car.powerUps, type));
	}

	/// <summary>
	/// The first track's loop: positions and headings by distance along it, plus Finish, the
	/// distance of the finish line.
	/// </summary>
	static readonly Scenes.Loop loop = Scenes.TrackLoop(1);

	// At rest on the track at distance s along it and side metres to its right, heading along it.
	static void Put(Component thing, float s, float side)
	{
		Quaternion rot;
		// At also gives the track's heading there. Zeroing both velocities below stops any earlier
		// motion from carrying into the test.
		thing.transform.position = loop.At(s, side, 0.5f, out rot);
		thing.transform.rotation = rot;
		thing.rigidbody.velocity = Vector3.zero;
		thing.rigidbody.angularVelocity = Vector3.zero;
	}

	static Vector3 Flat(Vector3 v) { v.y = 0; return v; }

	/// <summary>
	/// The car's horizontal speed away from from: its velocity projected on the flat direction from
	/// there to the car. For example, a velocity of (0,0,5) at (0,0,10) away from the origin gives
	/// 5, and moving towards it gives a negative value.
	/// </summary>
	static float Away(GRacerCar car, Vector3 from)
	{
		return Vector3.Dot(car.rigidbody.velocity, Flat(car.transform.position - from).normalized);
	}

	[Fact]
	public void ShockwavePushesCarsAwaySparingItsOwnerAndAShieldedCarJustHit()
	{
		Race();
		GRacerCar owner = cars[0], plain = cars[1], shieldedHit = cars[2], shieldedFresh = cars[3];
		// i/2 picks the row and i%2 the side: owner at (20, -4), plain at (20, 4), shieldedHit at
		// (28, -4), shieldedFresh at (28, 4).
		for (int i = 0; i < 4; i++) Put(cars[i], 20 + (i / 2) * 8, (i % 2) * 8 - 4);
		Use(shieldedHit, EPowerUpType.Shield);
		Use(shieldedFresh, EPowerUpType.Shield);
		// A timer set as if shieldedHit had just been hit. The check on shieldedFresh's timer
		// below shows the blast raises it on the cars it pushes.
		shieldedHit.powerupForceLastHitTimer = 1;
		Assert.True(shieldedHit.IsShielded && shieldedFresh.IsShielded);
		Vector3 centre = owner.transform.position;

		Use(owner, EPowerUpType.Shockwave);
		EngineHost.Step(2);   // the blast in its Start, the change of speed at the next fixed step

		Assert.Equal(EPowerUpType.None, owner.PowerUp1);
		Assert.Equal(1, owner.NumberPowerupsUsed);
		Assert.True(Away(plain, centre) > 3);
		Assert.True(Away(shieldedFresh, centre) > 3);   // a shield without a recent hit does not protect
		Assert.True(shieldedFresh.powerupForceLastHitTimer > 1);
		Assert.True(Flat(owner.rigidbody.velocity).magnitude < 1);
		Assert.True(Flat(shieldedHit.rigidbody.velocity).magnitude < 1);
	}

	[Fact]
	public void HomingMissileTurnsToItsTargetAndFliesStraightWithoutOne()
	{
		Race();
		GRacerCar target = cars[1];
		Put(target, 120, 0);
		UnityEngine.Object prefab = Resources.Load("Prefabs/Powerups/MissileMobile", typeof(GameObject));
		var homing = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<SyberioHomingMissile>();
		// Both missiles come from the same prefab and differ only in their target.
		var straight = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<SyberioHomingMissile>();
		Quaternion along;
		// along is the track's heading at distance 20, which the missile with no target must keep.
		loop.At(20, 0, 0, out along);
		// The missiles start 40 m to either side of the track, 100 m behind the target.
		Put(homing, 20, -40);
		Put(straight, 20, 40);
		homing.SetTargetAndPath(target, null);
		straight.SetTargetAndPath(null, null);
		Assert.Equal(1, target.TargetingMissileCount);
		Assert.True(straight.GetComponent<SyberioSteerForward>().enabled);
		Assert.False(homing.GetComponent<SyberioSteerForward>().enabled);

		EngineHost.Step(10);

		Vector3 toTarget = target.transform.position - homing.transform.position;
		Assert.True(Vector3.Angle(Flat(homing.transform.forward), Flat(toTarget)) < 5);
		Assert.True(Vector3.Angle(Flat(straight.transform.forward), along * Vector3.forward) < 1);
	}

	[Fact]
	public void FirstMissileSpawnsNoExplosionAndItsBlastSoundsAtTheEffectsVolume()
	{
		Race();
		// As at the first missile of a session: the explosion is not loaded yet.
		typeof(SyberioHomingMissile).GetField("explosionPrefab", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		UnityEngine.Object prefab = Resources.Load("Prefabs/Powerups/MissileMobile", typeof(GameObject));
		var missile = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<SyberioHomingMissile>();
		Put(missile, 20, 0);
		EngineHost.Step();
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(MissileExplodeAudio)));

		missile.Explode();
		EngineHost.Step();
		var boom = (MissileExplodeAudio)UnityEngine.Object.FindObjectOfType(typeof(MissileExplodeAudio));
		// Compared to four decimal places.
		Assert.Equal(SyberioAudioManager.Instance.EffectVolume, boom.GetComponent<SyberioAudioSource>().AudioSource.volume, 4);
	}

	// The boost attached to the car (SyberioBoost, internal to the game).
	static Component Boost(GRacerCar car)
	{
		// Returns the SyberioBoost of the first child of BoostOffset, or null if BoostOffset has
		// no children.
		foreach (Transform t in car.BoostOffset) return t.GetComponent("SyberioBoost");
		return null;
	}

	[Fact]
	public void BoostPushesAGroundedCarOnHoldsItDownAndKeepsItsGripUntilItEnds()
	{
		Race();
		GRacerCar car = (GRacerCar)SyberioRace.Instance.PlayerCar;
		Component boost = Boost(car);
		Scenes.SetField(boost, "boostDownforcePower", -10000f);   // the boost's own downforce
		Scenes.SetField(boost, "gripWheels", car.Controls.wheels);
		Scenes.SetField(boost, "wheelGripScale", 1.5f);
		float y = car.transform.position.y;

		Use(car, EPowerUpType.Boost);
		EngineHost.Step(15);
		Assert.True(car.IsBoosting);
		Assert.InRange(car.rigidbody.velocity.magnitude, 1f, 10f);   // 9000 N on 1200 kg for half a second
		Assert.Equal(1.5f, car.Controls.wheels[0].GripScale);
		car.transform.position += Vector3.up * 5;   // off a jump, the downforce brings it down
		EngineHost.Step(10);
		Assert.True(car.transform.position.y < y + 5);
		EngineHost.Step(70);
		Assert.False(car.IsBoosting);
		Assert.Equal(1f, car.Controls.wheels[0].GripScale);
	}

	[Fact]
	public void BoostWithPostEffectsAddsTheMissingBlurAndLeavesItOffWhenTheCameraFollowsNoCar()
	{
		Engine.Load("Track01_Mobile_02");
		// With no player spawn point, every car spawns as AI.
		Scenes.SetField(GameObject.Find("SpawnPoint3").GetComponent("SyberioSpawnPoint"), "IsPlayerSpawnPoint", false);
		// Removes the camera's blur, so any MotionBlur found later was added by the start with
		// post effects on.
		UnityEngine.Object.Destroy(Camera.main.GetComponent<MotionBlur>());
		EngineHost.Step();   // the race spawns its cars, all AI: the camera has no car to follow
		SyberioGameSession.Instance.enablePostFX = true;
		SyberioRace.Instance.TimeToStart = 0;
		EngineHost.Step(2);   // the boosts start
		MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
		Assert.NotNull(blur);
		Assert.Null(Camera.main.GetComponent<SyberioCarCamera>().TargetCar);

		Use((GRacerCar)SyberioRace.Instance.Cars[0], EPowerUpType.Boost);
		EngineHost.Step();
		Assert.False(blur.enabled);
	}

	[Fact]
	public void DrivingThroughTwoPickupsFillsBothSlots()
	{
		Race();
		GRacerCar car = (GRacerCar)SyberioRace.Instance.PlayerCar;
		foreach (string name in new[] { "PowerUp_Homing", "PowerUp_Shield" })
		{
			GameObject pickup = GameObject.Find(name);
			car.transform.position = pickup.transform.position;
			EngineHost.Step();
			// The pickup hides its renderer once the car drives through it.
			Assert.False(pickup.renderer.enabled);
		}
		// The slots fill in pickup order: the first pickup fills slot one.
		Assert.Equal(new[] { EPowerUpType.Homing, EPowerUpType.Shield }, car.powerUps);
	}

	[Fact]
	public void AnAICarFiresItsShockwaveOnlyWithACarClose()
	{
		Race();
		GRacerCar ai = Array.Find(cars, c => !c.IsPlayerCar);
		foreach (GRacerCar other in cars)
			if (other != ai) Put(other, loop.Finish + 60, 0);   // far ahead
		ai.UseCollectable(EPowerUpType.Shockwave);
		EngineHost.Step(3);
		Assert.Equal(EPowerUpType.Shockwave, ai.powerUps[0]);
		// Picks a car other than the AI (cars[0], or cars[1] if the AI is cars[0]) and places it
		// 10 m ahead of the AI on the same side.
		Put(cars[Array.IndexOf(cars, ai) == 0 ? 1 : 0], loop.Finish - 30, 3);
		Put(ai, loop.Finish - 40, 3);
		EngineHost.Step(3);
		Assert.Equal(EPowerUpType.None, ai.powerUps[0]);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(SyberioShockwave)));
	}
}
