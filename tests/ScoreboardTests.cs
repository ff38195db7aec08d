using UnityEngine;
using Xunit;
using static Engine;

// The scoreboard against the score server stand-in: its debug console, and an earned achievement.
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
	public void EarnedAchievementShowsOnTheHudAndReachesTheServer()
	{
		using (ScoreScene s = new ScoreScene("Track01_Mobile_02"))
		{
			EngineHost.Step(2); // the scoreboard finds the HUD
			s.Board.addAchievement("Flawless", new Texture2D(64, 64) { name = "flawless icon" });
			EngineHost.Step();
			Assert.True(Drew("achievement"));
			Assert.True(Drew("Flawless", "Label"));
			Assert.True(Drew("flawless icon", "DrawTexture"));
			string earned = s.Read(s.Board.bufferAchievements, s.Board.getAchievements, t => t.Length > 0);
			Assert.Matches(@"^Flawless \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", earned);
		}
	}
}
