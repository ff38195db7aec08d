using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Engine;

// The scoreboard against the score server stand-in: its debug console, and a finished race's results.
[Collection("engine")]
public class ScoreboardTests
{
	[Fact]
	public void DebugConsoleButtonsAddBufferAndGet()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.showDebugConsole = true;
			GUI.Click(new Vector2(85, 215)); // "Add value to leaderboard": board 1, 100
			EngineHost.Step();
			Assert.True(Until(() =>
			{
				GUI.Click(new Vector2(150, 25)); // "Buffer Leaderboard number :1"
				EngineHost.Step();
				Until(() => s.Board.LeaderboardDataReady());
				GUI.Click(new Vector2(150, 65)); // "Get Leaderboard data1"
				EngineHost.Step(2);
				return Drew("1 ann 100", "Box");
			}));
		}
	}

	[Fact]
	public void AchievementsWaitWithoutFailingWhileThereIsNoRaceYet()
	{
		using (ScoreScene s = new ScoreScene())
		{
			SyberioRace.Instance = null;
			new GameObject("Race").AddComponent<SyberioAchievementsMeasurer>();
			var log = new List<string>();
			EngineHost.Log += log.Add;
			EngineHost.Step(3);
			EngineHost.Log -= log.Add;
			Assert.DoesNotContain(log, line => line.Contains("Exception"));
		}
	}

	[Fact]
	public void AFinishedRaceShowsAndSendsItsAchievementsTimeAndPowerUpsUsed()
	{
		using (ScoreScene s = new ScoreScene("Track01_Mobile_02"))
		{
			EngineHost.Step();
			SyberioRace race = SyberioRace.Instance;
			race.TimeToStart = 0;
			race.NumLaps = 1;
			EngineHost.Step(2);
			Cross(race.PlayerCar, 8, 1, 2, 3, 4, 5, 6, 7, 8);
			EngineHost.Step(100);   // the results, 3 s after the finish, send the time
			Assert.True(Drew("you unlocked the following achievements"));
			Assert.True(Drew("race complete", "DrawTexture"));
			Assert.True(Until(() => s.Ask("action=getAchievements").Contains("Race Complete")));
			Assert.Matches(@"(?m)^Race Complete \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", s.Ask("action=getAchievements"));   // the requests go out together, in any order
			Assert.True(Until(() => s.Ask("action=getLeaderBoard&leaderboardNumber=1").StartsWith("1 ann ")));
			Assert.Equal("1 ann 0", s.Ask("action=getLeaderBoard&leaderboardNumber=3"));
		}
	}
}
