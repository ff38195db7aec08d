using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Engine;

[Collection("engine")]
public class MenuTests
{
	static string[] Texts(string kind)
	{
		return GUI.Drawn.Where(d => d.kind == kind).Select(d => d.text).ToArray();
	}

	[Fact]
	public void LeaderboardShowsTheServersRowsWithWholeNamesAndSwitchesBoards()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.addToLeaderBoard(1, 80.5f);
			s.As("bob");
			s.Board.addToLeaderBoard(1, 75.25f);
			s.Read(() => s.Board.bufferLeaderBoard(1), s.Board.getLeaderBoard, t => t.Contains("ann"));
			SyberioMenuLeaderboard menu = new GameObject("leaderboard").AddComponent<SyberioMenuLeaderboard>();
			EngineHost.Step();
			menu.enable();
			Assert.True(Until(() => Texts("Label").Contains("ann")));
			Assert.Equal(new[] { "1)", "bob", "01:15:25", "2)", "ann", "01:20:50" }, Texts("Label"));
			Assert.True(Drew("10 BEST TIMES - CITY", "Button"));

			EngineHost.Step(16); // past the half-second guard between board changes
			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Step();
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(Drew("10 TOP RACERS", "Button"));
			Assert.Empty(Texts("Label"));
		}
	}

	[Fact]
	public void AchievementsScreenListsEveryPossibleAchievementAndMarksTheEarned()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.addAchievement("Race Gold Trophy (Track 1)");
			s.Read(s.Board.bufferAchievements, s.Board.getAchievements, t => t.StartsWith("Race Gold"));
			SyberioMenuAchievements menu = new GameObject("achievements").AddComponent<SyberioMenuAchievements>();
			menu.colourIcons = new List<Texture> { new Texture2D(1, 1) { name = "colour" } };
			menu.grayIcons = new List<Texture> { new Texture2D(1, 1) { name = "gray" } };
			EngineHost.Step();
			menu.enable();
			Assert.True(Until(() => Texts("Label").Contains("Race Platinum Trophy") && Drew("colour", "DrawTexture")));
			string[] names = { "Race Complete", "Race 1st Place", "Race Gold Trophy (Track 1)", "Race Gold Trophy (Track 2)", "Flawless", "Passive", "Aggressive", "Race Platinum Trophy" };
			Assert.Equal(names, Texts("Label").Where((t, i) => i % 2 == 0));
			Assert.Contains("beat the gold time on track 1", Texts("Label"));
			string[] icons = Texts("DrawTexture");
			Assert.Equal(new[] { "gray", "gray", "colour", "gray", "gray", "gray", "gray", "gray" }, icons);
		}
	}

	static void Press(string button)
	{
		EngineHost.MouseTarget = GameObject.Find(button);
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		EngineHost.Step(2);
	}

	[Fact]
	public void LeaderboardsAndAchievementsButtonsOpenTheirScreensUntilBack()
	{
		using (ScoreScene s = new ScoreScene("iOS_Menu_08"))
		{
			SyberioMenu2D.Menu2DInt = 0;
			EngineHost.Step(2);
			Press("buttonLeaderboards");
			Assert.True(Drew("LEADERBOARDS", "Box"));
			Press("btnBack");
			Assert.False(Drew("LEADERBOARDS", "Box"));
			Press("buttonAchievements");
			Assert.True(Drew("ACHIEVEMENTS", "Button"));
			Press("btnBack");
			Assert.False(Drew("ACHIEVEMENTS", "Button"));
		}
	}
}
