// Stand-in for the engine's WWW: a real HTTP GET on a background task; done when the reply has arrived.
// Frames here run faster than the clock, so a coroutine waiting on it holds its frame until the reply (Wait).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly string address;
		byte[] data = new byte[0];
		string failure;
		volatile bool finished;
		readonly Task fetching;

		public WWW(string url)
		{
			address = url;
			fetching = Task.Run(Fetch);
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage reply = await client.GetAsync(address))
				{
					data = await reply.Content.ReadAsByteArrayAsync();
					if (!reply.IsSuccessStatusCode) failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.Message; }
			finally { finished = true; }
		}

		internal void Wait() { fetching.Wait(TimeSpan.FromSeconds(10)); }

		public bool isDone { get { return finished; } }
		public string error { get { return finished ? failure : null; } }
		public string text { get { return finished ? System.Text.Encoding.UTF8.GetString(data) : ""; } }
	}
}
