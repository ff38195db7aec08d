// The track scenes and the prefabs the race loads (cars, power-ups, effects, pause menu).
using UnityEngine;
using UnitySteer;

public static partial class Scenes
{
	/// <summary>
	/// The layer of the barriers. The chase camera's collisions and the cars' world avoidance test
	/// only this layer.
	/// </summary>
	public const int WallLayer = 10;

	/// <summary>A closed stadium loop: straights of Straight metres joined by half circles of Radius, run
	/// anticlockwise seen from above; distance 0 is the start of the straight at x = +Radius.</summary>
	public sealed class Loop
	{
		public float Straight, Radius;
		public float Length { get { return 2 * Straight + 2 * Mathf.PI * Radius; } }
		/// <summary>The start and finish line, in the middle of the first straight.</summary>
		public float Finish { get { return Straight / 2; } }

		/// <summary>
		/// Wraps s into [0, Length), negative values included. The loop runs: the first straight up
		/// +z at x = +Radius, a half circle centred at (0, Straight/2), the straight back down −z
		/// at x = −Radius, then the half circle centred at (0, −Straight/2). On the arcs the
		/// direction is the tangent (−sin a, 0, cos a). On track 1, s = 75 gives (70,0,0) facing
		/// +z.
		/// </summary>
		public Vector3 Pose(float s, out Vector3 dir)
		{
			s = Mathf.Repeat(s, Length);
			float arc = Mathf.PI * Radius, a;
			if (s < Straight) { dir = Vector3.forward; return new Vector3(Radius, 0, s - Straight / 2); }
			// Each subtraction leaves s measured from the start of the next segment for the tests
			// that follow.
			if ((s -= Straight) < arc) a = s / Radius;
			else if ((s -= arc) < Straight) { dir = Vector3.back; return new Vector3(-Radius, 0, Straight / 2 - s); }
			else a = Mathf.PI + (s - Straight) / Radius;
			dir = new Vector3(-Mathf.Sin(a), 0, Mathf.Cos(a));
			return new Vector3(Radius * Mathf.Cos(a), 0, (a < Mathf.PI ? Straight : -Straight) / 2 + Radius * Mathf.Sin(a));
		}

		/// <summary>The point at distance s, moved sideways (positive to the right) and up.</summary>
		public Vector3 At(float s, float side, float up, out Quaternion rot)
		{
			Vector3 dir;
			Vector3 p = Pose(s, out dir);
			rot = Quaternion.LookRotation(dir);
			return p + rot * new Vector3(side, up, 0);
		}
	}

	/// <summary>
	/// Track 1 is 150/70. Any other number gets 200/80.
	/// </summary>
	public static Loop TrackLoop(int track) { return track == 1 ? new Loop { Straight = 150, Radius = 70 } : new Loop { Straight = 200, Radius = 80 }; }

	public const int CheckPoints = 8;

	/// <summary>
	/// Sets world position and rotation, so a parent set by Obj does not shift the result.
	/// </summary>
	static GameObject Place(GameObject go, Loop loop, float s, float side, float up)
	{
		Quaternion rot;
		go.transform.position = loop.At(s, side, up, out rot);
		go.transform.rotation = rot;
		return go;
	}

	static void Track(int track)
	{
		Services();
		Loop loop = TrackLoop(track);
		// The race first: it spawns the cars in its Start, before the camera's Start looks for the player's car.
		GameObject raceObject = Obj("Race");
		GRacerRace race = Add<GRacerRace>(raceObject);
		// Three laps, with TimeToStart set to 3.
		race.NumLaps = 3;
		race.TrackNumber = track;
		race.TimeToStart = 3;
		Add<SyberioAchievementsMeasurer>(raceObject).icons = Texs("race complete", "first place", "gold trophy", "flawless", "passive", "aggressive", "platinum trophy");

		// Starts at the beginning of the first straight, 3 m up: (70,3,−75) on track 1.
		GameObject cam = MainCamera(loop.Radius, 3, -loop.Straight / 2);
		SyberioCarCamera chase = Add<SyberioCarCamera>(cam);
		chase.collisionLayers = 1 << WallLayer;
		Add<SSAOEffect>(cam);
		Add<DepthOfField>(cam);
		Add<BloomAndFlares>(cam);
		Add<MotionBlur>(cam);
		Add<Vignetting>(cam);
		// Three colour correction components are added, all disabled.
		for (int i = 0; i < 3; i++) Add<ColorCorrectionCurves>(cam).enabled = false;
		Add<SyberioCarCameraShake>(Obj("CameraShake", cam.transform));
		Hud();

		// Its top face is at y = 0. The size is the loop's footprint plus 200 m: 340 by 490 on
		// track 1.
		GameObject ground = Shape("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(2 * loop.Radius + 200, 1, loop.Straight + 2 * loop.Radius + 200));
		ground.layer = GroundLayer;
		ground.AddComponent<BoxCollider>();
		// Barriers run along the straights only, every 20 m on both sides, 10 m outside the loop,
		// 18 m long with 2 m gaps between them. Track 1 gets eight per side, starting at z = −75.
		for (float z = -loop.Straight / 2; z < loop.Straight / 2; z += 20)
			for (int side = -1; side <= 1; side += 2)
				Shape("Barrier", null, new Vector3(side * (loop.Radius + 10), 0.75f, z + 10), new Vector3(1, 1.5f, 18)).AddComponent<BoxCollider>().gameObject.layer = WallLayer;
		for (int i = 0; i < 4; i++)
			Shape("TreeHigh", null, new Vector3((i % 2 * 2 - 1) * (loop.Radius + 25), 4, (i / 2 * 2 - 1) * loop.Straight / 2), new Vector3(2, 8, 2)).tag = "GraphicsHigh";

		// Checkpoints 1..N around the loop; the finish line carries N and leads to 1.
		var cps = new SyberioCheckPoint[CheckPoints];
		for (int k = 0; k < CheckPoints; k++)
		{
			// Checkpoints are spaced Length/8 apart from the finish line, about 92.5 m on track 1.
			// Each sits 2 m up with a 60 m wide trigger.
			GameObject cp = Place(Obj(k == 0 ? "FinishLine" : "CheckPoint" + k), loop, loop.Finish + k * loop.Length / CheckPoints, 0, 2);
			cp.AddComponent<BoxCollider>().size = new Vector3(60, 6, 2);
			cp.collider.isTrigger = true;
			cps[k] = Add<SyberioCheckPoint>(cp);
			cps[k].CheckPointValue = k == 0 ? CheckPoints : k;
		}
		// The modulo closes the chain: checkpoint 7 leads back to the finish line.
		for (int k = 0; k < CheckPoints; k++) cps[k].NextCheckPoint = cps[(k + 1) % CheckPoints];

		// The AI's racing line: a node every 10 metres, boost nodes at the start of the straights.
		GameObject path = Obj("Path");
		race.Path = Add<SyberioPath>(path);
		// Track 1 gets Mathf.RoundToInt(73.98), which is 74 nodes, about 10 m apart. They start at
		// distance 0, not at the finish line.
		int nodes = Mathf.RoundToInt(loop.Length / 10);
		for (int i = 0; i < nodes; i++)
		{
			float s = i * loop.Length / nodes;
			SyberioPathNode node = Add<SyberioPathNode>(Place(Obj("Node" + i, path.transform), loop, s, 0, 0.5f));
			// Repeating over a straight plus a half circle treats both straights alike. On track
			// 1, boost nodes lie between 10 and 50 m into each straight.
			float onStraight = Mathf.Repeat(s, loop.Straight + Mathf.PI * loop.Radius);
			node.isAIBoostNode = onStraight > 10 && onStraight < loop.Straight / 3;
		}

		// Four spawn points on the grid behind the line, the player's at the back.
		for (int i = 0; i < 4; i++)
		{
			// i / 2 picks the row, 6 or 14 m behind the line, and i % 2 picks the side, −3 or +3.
			// The player's spawn, i = 3, is back row on the right.
			GameObject sp = Place(Shape("SpawnPoint" + i, null, Vector3.zero, Vector3.one), loop, loop.Finish - 6 - 8 * (i / 2), i % 2 == 0 ? -3 : 3, 0);
			SetField(Add(sp, "SyberioSpawnPoint"), "IsPlayerSpawnPoint", i == 3);
		}

		// Pickups in three rows across the track.
		GameObject pickups = Obj(track == 1 ? "Track01_Powerups" : "Track02_Powerups");
		// The first row is 30 m past the finish. The other two are on the back straight, 0.2 and
		// 0.5 of Straight into it: 30 and 75 m on track 1.
		float[] rows = { loop.Finish + 30, loop.Straight * 1.2f + Mathf.PI * loop.Radius, loop.Straight * 1.5f + Mathf.PI * loop.Radius };
		EPowerUpType[] centre = { EPowerUpType.Homing, EPowerUpType.Shield, EPowerUpType.Shockwave };
		for (int r = 0; r < rows.Length; r++)
			for (int c = -1; c <= 1; c++)
			{
				// The centre of each row gets that row's type, and the two sides 4 m out get
				// Boost, giving nine pickups.
				EPowerUpType type = c == 0 ? centre[r] : EPowerUpType.Boost;
				GameObject p = Place(Shape("PowerUp_" + type, pickups.transform, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f)), loop, rows[r], 4 * c, 1);
				p.AddComponent<BoxCollider>();
				SyberioPowerUp pu = Add<SyberioPowerUp>(p);
				pu.powerUpType = type;
				pu.pickupClip = Clip("pickup");
				pu.lightProjector = Obj("Light", p.transform, 0, 3, 0).AddComponent<Projector>();
			}

		GameObject skid = Obj("Skidmarks");
		skid.AddComponent<MeshFilter>();
		skid.AddComponent<MeshRenderer>().sharedMaterial = Mat("skidmarks");
		SyberioSkidmarks marks = Add<SyberioSkidmarks>(skid);
		GameObject dust = Obj("ContactParticles");
		// The contact particle emitter starts with emit off.
		dust.AddComponent<ParticleEmitter>().emit = false;
		dust.AddComponent<ParticleRenderer>().sharedMaterial = Mat("dust");
		dust.AddComponent<ParticleAnimator>();
		marks.DefaultContactParticleSystem = Add<SyberioContactParticleSystem>(dust);
		// The emitter is assigned explicitly to the particle system's field.
		marks.DefaultContactParticleSystem.particleEmitter = dust.particleEmitter;

		if (opts.Train) Add<SyberioCarTrainer>(Obj("Trainer"));
		if (opts.FlyCam)
		{
			GameObject fly = Obj("FlyCamera", null, 0, 20, -loop.Straight / 2 - 30);
			// The fly camera's Camera component starts disabled.
			fly.AddComponent<Camera>().enabled = false;
			Add<SyberioButtonCameraFly>(fly);
		}
	}

	static void Hud()
	{
		HUD hud = Add<HUD>(Obj("HUD"));
		hud.PowerupBoost = Tex("boost icon");
		hud.PowerupShield = Tex("shield icon");
		hud.PowerupShock = Tex("shockwave icon");
		hud.PowerupHoming = Tex("homing icon");
		// All four of these HUD textures share one texture.
		hud.CashHang = hud.CashTex = hud.HangTex = hud.DriftTex = Tex("cash");
		hud.ThreeTex = Tex("3");
		hud.TwoTex = Tex("2");
		hud.OneTex = Tex("1");
		hud.StartTex = Tex("GO");
		hud.FinishTex = Tex("FINISH");
		foreach (string s in new[] { "start", "three", "two", "one", "finalLap", "raceOver", "missileLock" })
			SetField(hud, s + "Sound", Clip(s, 1.5f));
	}

	// ---- prefabs ----

	static GameObject Prefab(string path, bool renderer = true)
	{
		// The prefab comes from the host under its path. The material takes the prefab's name.
		GameObject go = EngineHost.CreatePrefab(path);
		if (renderer)
		{
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = Mat(go.name);
		}
		return go;
	}

	/// <summary>
	/// Runs once from Register, before the first scene loads.
	/// </summary>
	static void Prefabs()
	{
		Car("Prefabs/Cars/AstonMartin_Mobile", AstonSkins);
		Car("Prefabs/Cars/GT40_Mobile", GT40Skins);

		GameObject missile = Prefab("Prefabs/Powerups/MissileMobile");
		missile.AddComponent<Rigidbody>();
		missile.AddComponent<SphereCollider>().radius = 0.3f;
		Add<SyberioSteerForTarget>(missile);
		Add<SyberioSteerForward>(missile);
		Add<SyberioSteerToFollowPath>(missile);
		Add<SyberioHomingMissile>(missile).boomClip = Clip("missile", 3);

		GameObject explosion = Prefab("Prefabs/Powerups/MissileExplosion");
		explosion.AddComponent<ParticleEmitter>();
		Add<MissileExplodeAudio>(explosion).boomClip = Clip("explosion", 2);

		GameObject shock = Prefab("Prefabs/Powerups/ShockWaveAndroid");
		Add<SyberioShockwave>(shock);

		// Sets the shield's private shieldClip field.
		SetField(Add(Prefab("Prefabs/Powerups/Shield"), "SyberioShield"), "shieldClip", Clip("shield", 2));
		// The boost's push is a force at the height of the car's centre of mass: 9000 N, 7.5 m/s each second on a car of 1200 kg.
		Component boost = Add(Prefab("Prefabs/Powerups/Boost"), "SyberioBoost");
		SetField(boost, "boostClip", Clip("boost", 2));
		SetField(boost, "boostForwardPower", 9000f);
		// Zero downforce, so the boost only pushes forward.
		SetField(boost, "boostDownforcePower", 0f);

		// The sparks render through a particle renderer rather than a mesh.
		GameObject sparks = Prefab("Prefabs/Effects/CollisionSparks_Mobile", false);
		sparks.AddComponent<ParticleEmitter>();
		sparks.AddComponent<ParticleRenderer>().sharedMaterial = Mat("sparks");
		sparks.AddComponent<ParticleAnimator>();

		PowerUpIcons(Add<PauseMenu>(Prefab("Prefabs/GUI/PauseMenu", false)));
	}

	/// <summary>
	/// One car prefab. Every car gets both input kinds, and the race picks which one each car uses.
	/// </summary>
	static void Car(string path, string[] skins)
	{
		GameObject car = EngineHost.CreatePrefab(path);
		car.layer = CarLayer;
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1200;
		BoxCollider box = car.AddComponent<BoxCollider>();
		// The 1.9 × 1 × 4.4 m box is centred 0.7 m up, so its underside is 0.2 m above the car's
		// origin.
		box.center = new Vector3(0, 0.7f, 0);
		box.size = new Vector3(1.9f, 1.0f, 4.4f);
		Transform t = car.transform;
		GameObject lod0 = Shape("Body_LOD0", t, new Vector3(0, 0.7f, 0), new Vector3(1.9f, 1, 4.4f));
		GameObject lod1 = Shape("Body_LOD1", t, new Vector3(0, 0.7f, 0), new Vector3(1.9f, 1, 4.4f));
		GameObject brake = Shape("BrakeLights", t, new Vector3(0, 0.8f, -2.2f), new Vector3(1.6f, 0.2f, 0.1f));
		// Two materials. Index 1 is the glow, matching BrakeLightsGlowMaterialIndex below.
		brake.renderer.sharedMaterials = new[] { Mat("lights"), Mat("glow") };

		GRacerCar g = Add<GRacerCar>(car);
		g.cameraEyeOffset = Obj("CameraEye", t, 0, 2.2f, -6).transform;
		g.cameraTargetOffset = Obj("CameraTarget", t, 0, 1, 2).transform;
		g.MissileOffset = Obj("MissileOffset", t, 0, 1, 3).transform;
		g.ShieldOffset = Obj("ShieldOffset", t, 0, 0.7f, 0).transform;
		g.BoostOffset = Obj("BoostOffset", t, 0, 0.5f, -2.3f).transform;
		g.BrakeLightsMesh = brake.renderer;
		g.BrakeLightsGlowMaterialIndex = 1;
		// Reset raycasts look at the ground only. Sparks and camera shake react to every layer
		// except the ground.
		g.ResetRaycastLayersToCheck = 1 << GroundLayer;
		g.SparkLayers = ~(1 << GroundLayer);
		g.CameraShakeCollisionMask = ~(1 << GroundLayer);
		g.ResetClip = Clip("reset");

		SyberioSkinHelper skin = Add<SyberioSkinHelper>(car);
		skin.Renderers = new[] { lod0.renderer, lod1.renderer };
		skin.Skins = new Material[skins.Length * 2];
		// The skin array holds the list twice, so index i and i + n use the same material. The 8
		// Aston skins make 16 entries, and 0 and 8 are both WHITE.
		for (int i = 0; i < skins.Length; i++) skin.Skins[i] = skin.Skins[i + skins.Length] = Mat(skins[i]);

		SyberioLODHandler lod = Add<SyberioLODHandler>(car);
		lod.LODs = new[] { lod0, lod1 };
		// One distance serves the two levels of detail.
		lod.ActiveDistances = new[] { 40f };

		// Four wheels: the car's own (SyberioWheel) with the simple wheel's settings beside it, each with
		// its own level of detail; the front ones steer, the rear ones drive.
		SyberioCarController controls = Add<SyberioCarController>(car);
		controls.centerOfMass = Obj("CenterOfMass", t, 0, 0.5f, 0.1f).transform;
		controls.wheels = new SyberioWheel[4];
		for (int i = 0; i < 4; i++)
		{
			bool front = i < 2;
			// i = 0 to 3 gives FL, FR, RL, RR. Left wheels sit at x −0.8 and right at +0.8, front
			// at z +1.3 and rear at −1.3.
			GameObject w = Obj("Wheel" + (front ? "F" : "R") + (i % 2 == 0 ? "L" : "R"), t, i % 2 == 0 ? -0.8f : 0.8f, 0.35f, front ? 1.3f : -1.3f);
			SyberioWheel wheel = controls.wheels[i] = Add<SyberioWheel>(w);
			wheel.steerWheel = front;
			wheel.driveWheel = !front;
			Obj("WheelCollider", w.transform).AddComponent<WheelCollider>();
			// The chain runs Pivot, then Brake, then Spin. The brake graphic is the middle
			// transform and the spinning graphic the innermost one.
			GameObject pivot = Obj("Pivot", w.transform), brakeDisc = Obj("Brake", pivot.transform), spin = Obj("Spin", brakeDisc.transform);
			SyberioSimpleWheel simple = Add<SyberioSimpleWheel>(w);
			simple.brakeGraphic = brakeDisc.transform;
			simple.wheelGraphic = spin.transform;
			simple.steerWheel = front;
			simple.driveWheel = !front;
			SyberioLODHandler wlod = Add<SyberioLODHandler>(w);
			// The wheel's LOD shapes sit under Spin, so they turn with it.
			wlod.LODs = new[] { Shape("Wheel_LOD0", spin.transform, Vector3.zero, new Vector3(0.3f, 0.7f, 0.7f)), Shape("Wheel_LOD1", spin.transform, Vector3.zero, new Vector3(0.3f, 0.7f, 0.7f)) };
			wlod.ActiveDistances = new[] { 25f };
		}
		// The traction helper gets the two front wheels.
		Add<SyberioTractionHelper>(car).front = new[] { controls.wheels[0], controls.wheels[1] };
		Add<SyberioCarSoundController>(car).crashClip = Clip("crash");
		GameObject blob = Obj("BlobShadow", t, 0, 3, 0);
		blob.AddComponent<Projector>();
		Add<BlobShadowController>(blob);

		// Both inputs: the race gives each car the one it should have.
		Add<GRacerInputHuman>(car);
		Add<SteerForSphericalObstacleAvoidance>(car);
		Add<SyberioSteerToFollowPath>(car);
		Add<SyberioSteerWorldAvoidance>(car).LayersToCollide = 1 << WallLayer;
		// The radar checks the car layer only.
		Add<Radar>(car).LayersChecked = 1 << CarLayer;
		// Cars 100 m past this distance from the camera ride the racing line (on rails).
		Add<GRacerCarInputAI>(car).ClampToPathCamDistSquared = 100 * 100;
		Add<SyberioCarDebugInfo>(car);
		// A wing with a negative lift coefficient.
		Add<SyberioWing>(Shape("Wing", t, new Vector3(0, 1.3f, -2), new Vector3(1.6f, 0.1f, 0.4f))).liftCoefficient = -0.02f;
		// Every part, inactive ones included, is moved to the car layer, the layer that the
		// radar's 1 << CarLayer mask selects.
		foreach (Transform part in car.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = CarLayer;
	}
}
