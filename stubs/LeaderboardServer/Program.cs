// Stand-in for the game's leaderboard server: the PHP scripts at http://leaderboard.example/games/MaskedShooters/
// (register.php, submit_ms2.php, getleaderboard_ms2.php) that LeaderboardManager posts its forms to. It keeps the
// accounts and their scores in memory and answers as the client expects. The client reaches it through an HTTP proxy
// setting (http_proxy=http://127.0.0.1:PORT), so requests arrive with absolute URLs and Host: leaderboard.example;
// hence the wildcard prefix http://*:PORT/ and routing by the last path segment only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class LeaderboardServer
{
	class Entry
	{
		public string Name;
		public string Password;
		public int Score;
		public int GamesWon;
		public int Kills;
	}

	static readonly object sync = new object();
	static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);

	public static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
		{
			Console.Error.WriteLine("usage: LeaderboardServer PORT");
			return 1;
		}
		Start(port);
		Console.WriteLine("Leaderboard server stand-in listening on port " + port);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	// Starts listening on the port (any host name, so proxied requests are accepted) and serves on a background loop.
	public static HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://*:" + port + "/");
		listener.Start();
		Thread thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "LeaderboardServer" };
		thread.Start();
		return listener;
	}

	// Forgets every account and score (for tests).
	public static void Reset()
	{
		lock (sync)
			entries.Clear();
	}

	static void Serve(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { if (listener.IsListening) continue; return; }
			Task.Run(() => Handle(context));
		}
	}

	static void Handle(HttpListenerContext context)
	{
		try
		{
			Dictionary<string, string> form = ReadForm(context.Request);
			string path = context.Request.Url.AbsolutePath;
			string page = path.Substring(path.LastIndexOf('/') + 1);
			string body;
			int status = 200;
			switch (page)
			{
				case "register.php": body = Register(form); break;
				case "submit_ms2.php": body = Submit(form); break;
				case "getleaderboard_ms2.php": body = GetLeaderboard(); break;
				default: status = 404; body = "Error: not found"; break;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("LeaderboardServer: " + e.Message);
			try { context.Response.Abort(); } catch (Exception) { }
		}
	}

	// Fields of an application/x-www-form-urlencoded body, plus those of the query string (the body wins).
	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.Ordinal);
		Parse(request.Url.Query.TrimStart('?'), form);
		if (request.HasEntityBody)
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				Parse(reader.ReadToEnd(), form);
		return form;
	}

	static void Parse(string text, Dictionary<string, string> form)
	{
		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
		}
	}

	static string Field(Dictionary<string, string> form, string key)
	{
		string value;
		return form.TryGetValue(key, out value) ? value : "";
	}

	static bool TryInt(string text, out int value)
	{
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
	}

	static string Register(Dictionary<string, string> form)
	{
		string name = Field(form, "username"), password = Field(form, "password");
		if (name.Length == 0 || password.Length == 0)
			return "Error: username and password are required";
		// The leaderboard reply separates fields by spaces, so a name must not contain white space.
		if (name.Any(char.IsWhiteSpace))
			return "Error: username must not contain spaces";
		lock (sync)
		{
			Entry entry;
			if (entries.TryGetValue(name, out entry))
				return entry.Password == password ? "Done" : "Error: username already taken";
			entries[name] = new Entry { Name = name, Password = password };
			return "Done";
		}
	}

	static string Submit(Dictionary<string, string> form)
	{
		string name = Field(form, "username"), password = Field(form, "password");
		int score, gamesWon, kills;
		if (!TryInt(Field(form, "score"), out score) || !TryInt(Field(form, "games_won"), out gamesWon)
			|| !TryInt(Field(form, "kills"), out kills))
			return "Error: score, games_won and kills must be integers";
		lock (sync)
		{
			Entry entry;
			if (name.Length == 0 || !entries.TryGetValue(name, out entry) || entry.Password != password)
				return "Error: wrong username or password";
			entry.Score = score;
			entry.GamesWon = gamesWon;
			entry.Kills = kills;
			return "Correct";
		}
	}

	static string Str(int value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}

	static string GetLeaderboard()
	{
		StringBuilder text = new StringBuilder();
		lock (sync)
		{
			foreach (Entry e in entries.Values.OrderByDescending(x => x.Score).ThenBy(x => x.Name, StringComparer.Ordinal))
				text.Append(e.Name).Append(' ').Append(Str(e.Score)).Append(' ').Append(Str(e.GamesWon)).Append(' ')
					.Append(Str(e.Kills)).Append(' ');
		}
		return text.ToString();
	}
}
