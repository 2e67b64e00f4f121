/*
 * Runs the leaderboard menu against a local LeaderboardServer, reached through
 * HttpClient.DefaultProxy, and reads what is shown from GUI.Drawn. The constructor finds a free
 * loopback port by opening a TcpListener on port 0 and closing it again, then starts the server on
 * that port and loads the menu level. Show sets the profile's kill count and opens the board;
 * Register queues a name, a password and a Register click on the login form; WaitFor steps frames
 * until a given text is drawn. Dispose puts the earlier proxy back and stops the server before the
 * base checks run.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class LeaderboardTests : EngineTest
{
	/// <summary>
	/// DefaultProxy applies to the whole process, so the value at construction is kept for Dispose
	/// to restore.
	/// </summary>
	readonly IWebProxy proxy = HttpClient.DefaultProxy;
	readonly HttpListener server;
	readonly int port;

	public LeaderboardTests()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		LeaderboardServer.Reset();
		server = LeaderboardServer.Start(port);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
	}

	public override void Dispose()
	{
		HttpClient.DefaultProxy = proxy;
		server.Stop();
		base.Dispose();
	}

	static bool Drawn(string text)
	{
		return GUI.Drawn.Exists(d => d.text == text);
	}

	static bool WaitFor(string text)
	{
		return Engine.RunUntil(() =>
		{
			// The short sleep gives the request and the local server time to progress between
			// frames; WaitFor gives up after 1500 frames.
			Thread.Sleep(2);
			return Drawn(text);
		}, 1500);
	}

	static void Show(int kills)
	{
		GlobalManager.Instance.profile.TotalKills = kills;
		((LeaderboardManager)Object.FindObjectOfType(typeof(LeaderboardManager))).ShowLeaderboard();
		Engine.Frame();
	}

	static void Register(string name, string password)
	{
		Assert.True(Drawn("Username"));
		GUI.QueueText(name);
		GUI.QueuePassword(password);
		GUI.QueueClick("Register");
		Engine.Frames(2);
		Assert.True(Drawn("Loading"));
	}

	[Fact]
	public void RegisteringShowsTheRanksWithTheProfileKills()
	{
		Show(7);
		Register("Alice", "secret");
		Assert.True(WaitFor("Rank: 1"));
		Assert.True(Drawn("User: Alice") && Drawn("Score: 7") && Drawn("Alice") && Drawn("7"));
	}

	[Fact]
	public void ATakenNameShowsTheServerErrorUntilRegisterComesBackAndASavedLoginSubmits()
	{
		Show(7);
		Register("Alice", "secret");
		Assert.True(WaitFor("Rank: 1"));
		// The stored password is kept for restoring the saved login later; deleting only the
		// username brings back the login form for a second registration.
		string hash = PlayerPrefs.GetString("LeaderboardsPassword");
		PlayerPrefs.DeleteKey("LeaderboardsUsername");
		Show(3);
		Register("Alice", "other");
		Assert.True(WaitFor("Error: username already taken"));
		// The server error stays on screen for between 290 and 310 frames before the login form
		// returns.
		Engine.Frames(290);
		Assert.False(Drawn("Username"));
		Engine.Frames(20);
		Assert.True(Drawn("Username"));
		// With both keys restored, Show submits the saved login without the form, and the board
		// shows the new kill count of 12.
		PlayerPrefs.SetString("LeaderboardsUsername", "Alice");
		PlayerPrefs.SetString("LeaderboardsPassword", hash);
		Show(12);
		Assert.True(WaitFor("Rank: 1"));
		Assert.True(Drawn("12"));
	}

	[Fact]
	public void AFailedFetchShowsItsErrorAfterTheLogin()
	{
		server.Stop();
		HttpListener fetchFails = new HttpListener();
		fetchFails.Prefixes.Add("http://*:" + port + "/");
		fetchFails.Start();
		// This listener answers exactly two requests: 500 with an empty body for the leaderboard
		// fetch, and 200 with Correct for anything else, so the saved login succeeds and the fetch
		// then fails.
		new Thread(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				HttpListenerContext context = fetchFails.GetContext();
				bool fetch = context.Request.Url.AbsolutePath.EndsWith("getleaderboard_ms2.php");
				context.Response.StatusCode = fetch ? 500 : 200;
				byte[] body = System.Text.Encoding.UTF8.GetBytes(fetch ? "" : "Correct");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		PlayerPrefs.SetString("LeaderboardsUsername", "Alice");
		PlayerPrefs.SetString("LeaderboardsPassword", "hash");
		Show(5);
		Assert.True(WaitFor("500 Internal Server Error"));
		Assert.True(Drawn("User: Alice") && Drawn("Score: 5"));
		fetchFails.Stop();
	}
}
