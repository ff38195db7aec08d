/*
 * Tests for AI training on the first track. A race started with Train set runs the trainer for a
 * few epochs, which write score files, and a later race without training has every car drive with
 * the best saved dimensions. Each test runs in its own temporary working folder, which the
 * constructor selects and Dispose restores and deletes. A second test checks how the car AI's
 * score is worked out from checkpoint progress.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// AI training on the first track: the trainer's epochs, the files it writes, and the race that reads the best.
[Collection("engine")]
public class TrainingTests : IDisposable
{
	/// <summary>
	/// Each test instance gets a fresh temporary folder, so files from one test never show up in
	/// another.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory("training").FullName;
	readonly string before = Environment.CurrentDirectory;

	public TrainingTests()
	{
		// The trainer writes to the working folder; the race reads its resources from the same one.
		Environment.CurrentDirectory = folder;
	}

	public void Dispose()
	{
		Environment.CurrentDirectory = before;
		// The working folder is switched back first, so the deleted folder is never the current
		// directory.
		Directory.Delete(folder, true);
	}

	void Race(bool train)
	{
		Engine.Load("Track01_Mobile_02", new Options { Train = train });
		// This is set after the load but before the first Step, because the race reads it in
		// Start.
		EngineHost.ResourcesFolder = folder;   // read in the race's Start
		EngineHost.Step();
		// Setting the countdown to zero lets the cars start driving on the next frame.
		SyberioRace.Instance.TimeToStart = 0;
	}

	[Fact]
	public void EpochsWriteDifferingScoresAndTheNextRaceDrivesWithTheBest()
	{
		Race(true);
		((SyberioCarTrainer)UnityEngine.Object.FindObjectOfType(typeof(SyberioCarTrainer))).EpochInterval = 2;
		EngineHost.Step(200);   // three epochs of 60 frames

		// Files numbered 0 to 3 are expected, and their best scores must not all be equal.
		string[] particles = Enumerable.Range(0, 4).Select(i => Path.Combine(folder, "SyberioCarTrainer." + i + ".xml")).ToArray();
		Assert.All(particles, f => Assert.True(File.Exists(f)));
		float[] scores = particles.Select(f => (float)XDocument.Load(f).Root.Element("BestScore")).ToArray();
		Assert.True(scores.Distinct().Count() > 1);
		XElement best = XDocument.Load(Path.Combine(folder, "SyberioCarTrainer.best.xml")).Root;
		// The best file holds the highest of those scores.
		Assert.Equal(scores.Max(), (float)best.Element("BestScore"));

		Race(false);
		float[] dims = best.Element("Dimensions").Elements().Select(e => (float)e).ToArray();
		foreach (SyberioCar car in SyberioRace.Instance.Cars)
			for (int i = 0; i < dims.Length; i++)
				Assert.Equal(dims[i], car.AIInput.GetDimension(i));
	}

	[Fact]
	public void ScoreIsTheProgressSinceTheLastCallWithACheckpointOutweighingItsGap()
	{
		Race(false);
		EngineHost.Step(2);
		SyberioCar car = SyberioRace.Instance.PlayerCar;
		// GetScore reports progress since the previous call. The first call clears whatever has
		// built up since the start, so a call with no progress in between returns 0.
		car.AIInput.GetScore();
		Assert.Equal(0f, car.AIInput.GetScore());

		var checkPoints = (SyberioCheckPoint[])UnityEngine.Object.FindObjectsOfType(typeof(SyberioCheckPoint));
		SyberioCheckPoint first = checkPoints.First(c => c.CheckPointValue == 1);
		// DistanceToNextCheckPoint is squared, so the square root gives a real distance.
		float before = Mathf.Sqrt(car.DistanceToNextCheckPoint());
		car.PassCheckPoint(true, false, first);
		float after = Mathf.Sqrt(car.DistanceToNextCheckPoint());
		Assert.Equal(2, car.NextCheckPointValue);
		// A passed checkpoint adds 1000 plus the drop in distance to the next one. For a distance
		// of 30 before and 120 after, that gives 1000 + 30 - 120 = 910, still positive.
		Assert.Equal(1000f + before - after, car.AIInput.GetScore(), 2);
	}
}
