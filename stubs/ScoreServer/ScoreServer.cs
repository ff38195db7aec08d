// Stand-in for the game's score server (SyberioSQLScoreboard.baseUrl): keeps what it is sent while it runs and answers the reads as text.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Answers GET requests on http://127.0.0.1:port/ (any path). The query's action is one of the
/// client's calls: getLeaderBoard, addToLeaderBoard, accumulateInLeaderBoard, getAchievements,
/// addAchievement, getPossibleAchievements; every request carries playerName and OAuthKey.
/// </summary>
public class ScoreServer
{
	/// <summary>The board that holds a running total per player, highest first; the others hold race times, lowest first.</summary>
	public const int RunningTotalBoard = 3;
	public const int RowsPerBoard = 10;

	/// <summary>Every achievement SyberioAchievementsMeasurer awards, with its description.</summary>
	static readonly string[][] possibleAchievements =
	{
		new[] { "Race Complete", "finish a race" },
		new[] { "Race 1st Place", "finish a race in first place" },
		new[] { "Race Gold Trophy (Track 1)", "beat the gold time on track 1" },
		new[] { "Race Gold Trophy (Track 2)", "beat the gold time on track 2" },
		new[] { "Flawless", "finish a race without crashing" },
		new[] { "Passive", "finish a race without using a power-up" },
		new[] { "Aggressive", "finish a race having used every power-up picked up" },
		new[] { "Race Platinum Trophy", "win the gold trophy on both tracks" },
	};

	class Row
	{
		public string Name;
		public double Value;
	}

	readonly object gate = new object();
	readonly Dictionary<int, List<Row>> boards = new Dictionary<int, List<Row>>();
	readonly Dictionary<string, List<KeyValuePair<string, DateTime>>> earned = new Dictionary<string, List<KeyValuePair<string, DateTime>>>();
	HttpListener listener;

	public void Start(int port)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop()
	{
		listener.Stop();
		listener.Close();
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return; // stopped
			}
			int status = 200;
			string body;
			try
			{
				body = Answer(context.Request.QueryString);
			}
			catch (ArgumentException e)
			{
				status = 400;
				body = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	string Answer(NameValueCollection query)
	{
		string player = query["playerName"] ?? string.Empty;
		lock (gate)
		{
			switch (query["action"])
			{
			case "getLeaderBoard":
				return LeaderBoard(Number(query, "leaderboardNumber"));
			case "addToLeaderBoard":
				BoardRows(Number(query, "leaderboardNumber")).Add(new Row { Name = player, Value = Value(query, "scoreValue") });
				return "ok";
			case "accumulateInLeaderBoard":
				List<Row> rows = BoardRows(Number(query, "leaderboardNumber"));
				Row total = rows.FirstOrDefault(r => r.Name == player);
				if (total == null)
				{
					total = new Row { Name = player };
					rows.Add(total);
				}
				total.Value += Value(query, "additiveValue");
				return "ok";
			case "getAchievements":
				return string.Join("\n", Earned(player).Select(a => a.Key + " " + a.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
			case "addAchievement":
				string name = query["achievementName"];
				if (string.IsNullOrEmpty(name))
				{
					throw new ArgumentException("achievementName missing");
				}
				if (!Earned(player).Any(a => a.Key == name))
				{
					Earned(player).Add(new KeyValuePair<string, DateTime>(name, DateTime.Now));
				}
				return "ok";
			case "getPossibleAchievements":
				return string.Join("\n", possibleAchievements.Select(a => a[0] + "### - " + a[1]));
			default:
				throw new ArgumentException("unknown action: " + query["action"]);
			}
		}
	}

	/// <summary>Rows "position name value", ten at most, in the board's order.</summary>
	string LeaderBoard(int number)
	{
		IEnumerable<Row> rows = BoardRows(number);
		rows = number == RunningTotalBoard ? rows.OrderByDescending(r => r.Value) : rows.OrderBy(r => r.Value);
		return string.Join("\n", rows.Take(RowsPerBoard).Select((r, i) => (i + 1) + " " + r.Name + " " + r.Value.ToString(CultureInfo.InvariantCulture)));
	}

	List<Row> BoardRows(int number)
	{
		if (!boards.TryGetValue(number, out List<Row> rows))
		{
			rows = new List<Row>();
			boards[number] = rows;
		}
		return rows;
	}

	List<KeyValuePair<string, DateTime>> Earned(string player)
	{
		if (!earned.TryGetValue(player, out List<KeyValuePair<string, DateTime>> list))
		{
			list = new List<KeyValuePair<string, DateTime>>();
			earned[player] = list;
		}
		return list;
	}

	static int Number(NameValueCollection query, string key)
	{
		if (!int.TryParse(query[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
		{
			throw new ArgumentException(key + " is not a number: " + query[key]);
		}
		return n;
	}

	static double Value(NameValueCollection query, string key)
	{
		if (!double.TryParse(query[key], NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
		{
			throw new ArgumentException(key + " is not a number: " + query[key]);
		}
		return v;
	}
}
