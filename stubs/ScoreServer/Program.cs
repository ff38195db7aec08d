// Stand-in for the game's score server: the command that runs it (dotnet run --project stubs/ScoreServer -- <port>).
using System;
using System.Threading;

internal static class Program
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		ScoreServer server = new ScoreServer();
		server.Start(port);
		Console.WriteLine("Score server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
		stop.WaitOne();
		server.Stop();
	}
}
