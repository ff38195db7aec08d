using System.Linq;
using UnityEngine;
using Xunit;
using static Engine;

// The race on the first track: setup, countdown, checkpoints and laps, positions, the AI's racing line,
// the chase camera and the results.
[Collection("engine")]
public class RaceTests
{
	SyberioRace race;
	SyberioCheckPoint[] cps;   // by value: cps[0] is checkpoint 1, the last one the finish line

	void Track(float timeToStart = 100)
	{
		race = Race(timeToStart);
		cps = ((SyberioCheckPoint[])Object.FindObjectsOfType(typeof(SyberioCheckPoint))).OrderBy(c => c.CheckPointValue).ToArray();
	}

	[Fact]
	public void RaceSpawnsTheChosenCarAndSkinAndGivesEachCarItsInput()
	{
		Load("Track01_Mobile_02");
		GRacerGamePlaySession.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.GT40;
		GRacerGamePlaySession.Instance.CarSkin = 5;
		EngineHost.Step(2);
		race = SyberioRace.Instance;
		SyberioCar player = race.PlayerCar;
		Assert.Equal(4, race.Cars.Length);
		Assert.StartsWith("GT40_Mobile", player.name);
		Assert.Equal(5, player.GetComponent<SyberioSkinHelper>().currentSkinIndex);
		Assert.True(player.HumanInput.enabled && !player.AIInput.enabled);
		Assert.All(race.Cars.Where(c => c != player), c => Assert.True(c.AIInput.enabled && !c.HumanInput.enabled));
	}

	[Fact]
	public void RaceCountsDownStartsAndCountsLapsAtTheCheckPointsToTheFinish()
	{
		Track(3);
		SyberioCar car = race.PlayerCar;
		Assert.True(Drew("3") && !race.RaceStarted);
		EngineHost.Step(29);
		Assert.True(Drew("2") && !race.RaceStarted);
		EngineHost.Step(60);
		Assert.True(race.RaceStarted);
		Assert.True(Drew("GO"));
		EngineHost.Step();
		Assert.All(race.Cars, c => Assert.InRange(c.CurrentRaceTime, 0f, 0.1f));   // every car's clock starts with the race
		EngineHost.Step(40);
		Assert.Equal(race.RaceTimeElapsed, car.CurrentRaceTime, 3);   // the player's too, past the GO banner
		Cross(car, 8);   // the grid stands behind the line: crossing it first counts no lap
		Assert.Equal(1, car.CurrentLap);
		Cross(car, 1, 2, 3, 4, 5, 6, 7, 8);
		Assert.Equal(2, car.CurrentLap);
		Cross(car, 2, 1, 3, 8);   // checkpoints skipped or taken out of order count nothing
		Assert.Equal(2, car.CurrentLap);
		Assert.Equal(2, car.NextCheckPointValue);
		Cross(car, 2, 3, 4, 5, 6, 7, 8, 1, 2, 3, 4, 5, 6, 7, 8);
		Assert.True(car.HasFinished);
		Assert.Equal(1, car.CurrentPosition);
		Assert.True(car.AIInput.enabled);   // the finished player's car drives itself
	}

	[Fact]
	public void PlayerCarHeadedMoreThan90DegreesFromTheNextCheckPointIsGoingTheWrongWay()
	{
		Track();
		SyberioCar car = race.PlayerCar;
		Vector3 toNext = cps[0].transform.position - car.transform.position;
		toNext.y = 0;
		car.transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(100, Vector3.up) * toNext);
		EngineHost.Step(70);   // held for more than 2 s
		Assert.True(car.IsWrongWay);
	}

	[Fact]
	public void PositionsRankFinishedCarsThenNextCheckPointThenDistanceToIt()
	{
		Track();
		race.NumLaps = 1;
		SyberioCar[] c = race.Cars.OrderBy(x => x.IsPlayerCar).ToArray();
		Cross(c[3], 8, 1, 2, 3, 4, 5, 6, 7, 8);
		Cross(c[0], 8, 1);
		Cross(c[1], 8, 1);
		Vector3 cp1 = cps[0].transform.position, cp2 = cps[1].transform.position;
		c[0].transform.position = cp2 + new Vector3(30, 40, 0);
		c[1].transform.position = cp2 + new Vector3(5, 40, 0);
		c[2].transform.position = cp1 + new Vector3(0, 40, -2);
		race.SetCarPositions();
		Assert.Equal(new[] { 3, 2, 4, 1 }, c.Select(x => x.CurrentPosition));
		Assert.Null(race.GetCarInFrontOfCar(c[3]));
		Assert.Same(c[3], race.GetCarInFrontOfCar(c[1]));
		Assert.Same(c[0], race.GetCarInFrontOfCar(c[2]));
	}

	[Fact]
	public void PathTargetIsTheFirstNodeThePredictedPositionHasNotPassed()
	{
		Track();
		SyberioPathNode[] n = race.Path.CheckAndGetPathway();
		SyberioPathNode node = null;
		Vector3 at = Vector3.Lerp(n[2].transform.position, n[3].transform.position, 0.5f);
		race.Path.GetTarget(at, at, ref node);
		Assert.Same(n[3], node);
		race.Path.GetTarget(at, Vector3.Lerp(n[5].transform.position, n[6].transform.position, 0.5f), ref node);
		Assert.Same(n[6], node);
		node = null;
		race.Path.GetTarget(new Vector3(900, 0, 0), new Vector3(900, 0, 0), ref node);   // far off the track: still a node
		Assert.NotNull(node);
	}

	[Fact]
	public void AISteersTowardsTheRacingLineOnEitherSide()
	{
		Track(0);
		SyberioCar car = race.PlayerCar;
		foreach (SyberioCar other in race.Cars)
			if (other != car) other.gameObject.active = false;
		car.SetAiEnabled(true);
		Assert.True(Roll(car, Vector3.left) > 0.5f);   // the line ahead (+z) lies to its right
		Assert.True(Roll(car, Vector3.right) < -0.5f);
	}

	[Fact]
	public void AICarFarFromTheCameraRidesTheRacingLineUntilItComesBackIntoRange()
	{
		Track(0);
		SyberioCar car = race.Cars.First(c => !c.IsPlayerCar);
		GRacerCarInputAI ai = car.GetComponent<GRacerCarInputAI>();
		ai.ClampToPathCamDistSquared = -20000;   // every distance counts as far past the range
		EngineHost.Step(5);
		Vector3 before = car.transform.position;
		EngineHost.Step(15);
		Assert.True(car.rigidbody.isKinematic);
		Assert.Equal(70, car.transform.position.x, 1);   // on the racing line, the first straight's middle
		Assert.True(car.transform.position.z - before.z > 3);
		ai.ClampToPathCamDistSquared = 60000;
		EngineHost.Step(2);
		Assert.False(car.rigidbody.isKinematic);
		Assert.True(car.rigidbody.velocity.z > 15);   // it keeps the rail speed, at least 80 km/h
	}

	[Fact]
	public void AICarHeldAtAWallIsFoundStuckThenBacksUpTurnsToTheClearSideAndDrivesOn()
	{
		Track(0);
		SyberioCar car = race.Cars.First(c => !c.IsPlayerCar);
		SyberioCarInputAI ai = car.AIInput;
		// A wall across the racing line, reaching far to the car's left and 3 m to its right.
		GameObject wall = new GameObject("Wall");
		wall.layer = Scenes.WallLayer;
		wall.transform.position = new Vector3(66, 1, 26.5f);
		wall.AddComponent<BoxCollider>().size = new Vector3(14, 2, 1);
		Vector3 at = new Vector3(70, car.transform.position.y, 20);
		// The stand-in has no collision response: the car is held in front of the wall as the wall would.
		for (int f = 0; f < 300 && !ai.IsStuck; f++)
		{
			car.transform.position = at;
			car.transform.rotation = Quaternion.identity;
			car.rigidbody.velocity = car.rigidbody.angularVelocity = Vector3.zero;
			EngineHost.Step();
		}
		Assert.True(ai.IsStuck);
		Assert.InRange(race.RaceTimeElapsed, ai.StuckIgnoreTime, ai.StuckIgnoreTime + 3);   // never in the grace time
		EngineHost.Step(20);
		Assert.True(ai.IsStuck && ai.LastThrottle == -1 && ai.LastSteering == 0);   // both sides blocked: straight back
		Assert.True(car.transform.position.z < at.z - 0.5f);
		for (int f = 0; f < 150 && ai.IsStuck; f++) EngineHost.Step();
		Assert.False(ai.IsStuck);
		Assert.True(car.transform.forward.x > 0.3f);   // it returned towards its right, the side clear of the wall
		for (int f = 0; f < 300 && car.transform.position.z < 27; f++) EngineHost.Step();
		Assert.True(car.transform.position.z >= 27 && car.transform.position.x > 73.5f);   // past the wall on that side
		Assert.False(ai.IsStuck);
	}

	// The car rolling slowly across the first straight, heading this way: the AI's steering.
	static float Roll(SyberioCar car, Vector3 heading)
	{
		car.transform.rotation = Quaternion.LookRotation(heading);
		car.rigidbody.velocity = heading;
		EngineHost.Step(2);
		return car.Controls.SteerInput;
	}

	[Fact]
	public void ChaseCameraFollowsThePlayersCarFromBehindAndSwitchesCars()
	{
		Track(0);
		SyberioCar car = race.PlayerCar;
		SyberioCarCamera cam = Camera.main.GetComponent<SyberioCarCamera>();
		Assert.Same(car, cam.TargetCar);
		car.transform.position += car.transform.forward * 40;
		EngineHost.Step(60);
		Vector3 back = cam.transform.position - car.transform.position;
		Assert.True(Vector3.Dot(back, car.transform.forward) < -3);
		Assert.True(back.magnitude < 12);
		Input.SetKey(KeyCode.C, true);
		EngineHost.Step();
		Assert.NotSame(car, cam.TargetCar);
	}

	[Fact]
	public void ChaseCameraTurnsMotionBlurOffOnlyWithoutPostEffectsAndKeepsTheSetting()
	{
		Track(0);
		Assert.False(Camera.main.GetComponent<MotionBlur>().enabled);
		Load("Track01_Mobile_02");
		SyberioGameSession.Instance.enablePostFX = true;
		EngineHost.Step(2);
		Assert.True(SyberioGameSession.Instance.EnablePostFX);
		Assert.True(Camera.main.GetComponent<MotionBlur>().enabled);
	}

	[Fact]
	public void ChaseCameraFindsThePlayersCarPastAnEmptySlot()
	{
		Track(0);
		SyberioCarCamera cam = Camera.main.GetComponent<SyberioCarCamera>();
		race.Cars[System.Array.IndexOf(race.Cars, race.PlayerCar) == 0 ? 1 : 0] = null;
		cam.TargetNextCar();
		cam.TargetPlayerCar();
		Assert.Same(race.PlayerCar, cam.TargetCar);
	}

	[Fact]
	public void FinishShowsTheResultsAndGoldTimeThenNextRaceLoadsTheNextTrack()
	{
		Track(125);
		EngineHost.FrameDeltaTime = 5;   // a countdown longer than the gold time, which the race time leaves out
		EngineHost.Step(25);
		EngineHost.FrameDeltaTime = 1 / 30f;
		race.NumLaps = 1;
		Cross(race.PlayerCar, 8, 1, 2, 3, 4, 5, 6, 7, 8);
		Assert.True(Drew("FINISH"));
		EngineHost.Step(95);
		Assert.True(Drew("1st") && Drew("race time:"));
		Assert.True(Drew(HUD.ToTime(GRacerGamePlaySession.getGoldTime(GRacerRace.ETracks.Track01))));
		Assert.True(Drew("you beat the gold time"));
		EngineHost.Step(60);
		Click("next race");
		EngineHost.Step(2);
		Assert.Equal(GRacerRace.ETracks.Track02, GRacerGamePlaySession.Instance.Track);
		Assert.Equal("Track02_Mobile_02", Application.loadedLevelName);   // through the loading scene
	}
}
