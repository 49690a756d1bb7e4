/*
 * Drives the main menu through Game, each test starting the program on its own saved values. The
 * tests run commands such as send, wait, pad and rate, then check positions, panel activity,
 * audio, printed output and the saved PlayerPrefs file. The version tests point HttpClient's
 * default proxy at a one-shot local TCP listener. The game's HTTP GET at start then reaches the
 * test, which records the request line and picks the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
	/// <summary>
	/// Captures what the action prints and restores Console.Out even if it throws. It wraps
	/// Game.Start and Game.Restart, whose output Game.Run does not capture.
	/// </summary>
	static string Log(Action a)
	{
		TextWriter o = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try { a(); } finally { Console.SetOut(o); }
		return w.ToString();
	}

	static float Y(string name) { return Game.Find(name).transform.position.y; }
	/// <summary>
	/// The file is written only by PlayerPrefs.Save, so this shows what the game last saved, not
	/// its values in memory.
	/// </summary>
	static string Saved() { return File.ReadAllText(Path.Combine(Game.DataPath, "PlayerPrefs.txt")); }

	[Fact]
	public void MenuFreezesTimePlaysMusicRunsIntroAndPlayNowStartsAGame()
	{
		Game.Start("MusicVolume=0.4");
		AudioSource menu = Game.Find<AudioSource>("AudioListener");
		AudioSource[] sets = Game.Find("Music Player").GetComponents<AudioSource>();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(menu.isPlaying);
		Assert.Equal(0.2f, menu.volume, 3);
		Assert.All(sets, s => Assert.Equal(0.4f, s.volume, 3));
		Assert.Equal(12f, Y("TopBG"));
		// timeScale is 0, which makes the stub's deltaTime 0, yet TopBG leaves 12 within 0.3 s. So
		// the intro does not move on scaled time.
		Game.Run("wait 0.3");
		Assert.InRange(Y("TopBG"), 5.01f, 11.9f);
		Assert.Equal(-20f, Y("Bear"));
		Game.Run("wait 1");
		Assert.Equal(new[] { 5f, -5f, 3f, -1f, -1f }, new[] { "TopBG", "BottomBG", "Logo", "Bear", "Grylls" }.Select(Y));
		Assert.Equal(new[] { 3f, -2f }, new[] { "Multiplayer", "Grylls" }.Select(n => Game.Find(n).transform.position.x));
		bool started = false;
		// This is a static event, and Game.Restart sets static delegate fields to null, so this
		// handler does not reach later tests.
		GameState.StartNewGame += () => started = true;
		Game.Run("send MainMenuPanel OnPlayNowPressed");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(sets[0].isPlaying && !sets[1].isPlaying && !menu.isPlaying && started);
		Assert.True(Game.Find("GameplayPanel").activeInHierarchy);
	}

	[Fact]
	public void ButtonsPadMoreGamesAndBack()
	{
		Game.Start();
		foreach (var (button, panel) in new[] { ("Play", "LevelSelectPanel"), ("Store", "StorePanel"), ("Stats", "StatsPanel"),
			("Achievements", "ObjectivesPanel"), ("Options", "OptionsPanel") }) {
			Game.Run("send MainMenuPanel On" + button + "Pressed");
			Assert.True(Game.Find(panel).activeInHierarchy && !Game.Find("MainMenuPanel").activeInHierarchy, button);
			Game.Run("send UIPanelManager BringIn MainMenuPanel");
		}
		Game.Run("pad BUTTON_A");
		Assert.True(Game.Find("MainMenuPanel").activeInHierarchy);
		Game.Run("pad D_PAD_DOWN_RIGHT");
		Assert.True(Game.Find("LevelSelectPanel").activeInHierarchy);
		Game.Run("send UIPanelManager BringIn MainMenuPanel");
		Assert.Contains("Web view: http://www.mobile-title.example/more_games.php", Game.Run("send MainMenuPanel OnMoreGamesPressed"));
		Game.Run("send MainMenuPanel OnBackPressed");
		Assert.True(EngineHost.HasQuit);

		Game.Start(RuntimePlatform.Android);
		foreach (bool soon in new[] { true, false }) {
			Assert.DoesNotContain("Web view", Game.Run("send MainMenuPanel OnMoreGamesPressed"));
			Assert.True(Game.Find("ComingSoon").activeInHierarchy == soon && Game.Find("MoreGames").activeInHierarchy != soon);
		}
	}

	[Fact]
	public void LaunchesAreCountedAndThePromptShowsAtTheTarget()
	{
		// A start at 3 saves 4 with no prompt. The restart reaches the target of 5 and shows the
		// prompt, leaving the count at 0 and the target at 3. Then rate later saves a target of 5.
		Assert.DoesNotContain("Rate prompt:", Log(() => Game.Start("LaunchCount=3", "TargetLaunchCountForRate=5")));
		Assert.Contains("LaunchCount=4", Saved());
		Assert.Contains("Rate prompt:", Log(() => Game.Restart()));
		Assert.True(Game.State.LaunchCount == 0 && Game.State.TargetLaunchCountForRate == 3);
		Game.Run("rate later");
		Assert.Contains("TargetLaunchCountForRate=5", Saved());
	}

	[Fact]
	public void YesAndNoStopThePrompt()
	{
		foreach (string answer in new[] { "yes", "no" }) {
			Game.Start("LaunchCount=4");
			string shown = Game.Run("rate " + answer);
			Assert.Equal(answer == "yes", shown.Contains("OpenURL: itms-apps://"));
			// Both answers save a target of 0, and after a restart the launch count is still 0.
			Assert.Contains("TargetLaunchCountForRate=0", Saved());
			Game.Restart();
			Assert.Equal(0, Game.State.LaunchCount);
		}
	}

	/// <summary>Starts at AppStarts with a local proxy answering body (or a closed port); returns the log and the request line.</summary>
	static (string log, string request) Check(int appStarts, string body)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task<string> request = Task.Run(() => {
			using TcpClient c = listener.AcceptTcpClient();
			NetworkStream s = c.GetStream();
			StreamReader r = new StreamReader(s);
			string first = r.ReadLine();
			while (r.ReadLine() is { Length: > 0 }) ;
			// Content-Length counts characters, which equals the byte count for an ASCII body.
			s.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
			return first;
		});
		// With no body the listener closes before the game starts, so the request fails and the
		// server task faults. The return below never reads that task's result when body is null.
		if (body == null) listener.Stop();
		IWebProxy old = HttpClient.DefaultProxy;
		// The proxy is set before Game.Start because WWW builds a new HttpClient per request, so
		// it takes the proxy current at that moment.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		try {
			string log = Log(() => Game.Start("AppStarts=" + appStarts));
			// The GET runs on a pool thread, so real time must pass: up to 100 rounds of a 30 ms
			// sleep plus 0.02 game seconds. The loop ends once the log shows an error, the body
			// followed by a newline ("Error" when there is no body), or no check at all.
			for (int i = 0; i < 100 && log.Contains("checking") && !log.Contains("Error") && !log.Contains((body ?? "Error") + "\n"); i++) {
				Thread.Sleep(30);
				log += Game.Run("wait 0.02");
			}
			// The server task gets 100 ms; a start that makes no request leaves the request line
			// null.
			return (log, body != null && request.Wait(100) ? request.Result : null);
		} finally {
			HttpClient.DefaultProxy = old;
			listener.Stop();
		}
	}

	static bool Shown() { return Game.Find("InGameNotification").transform.position.Equals(new Vector3(0, 7, -13)); }

	[Fact]
	public void TenthStartReadsTheVersionPageAndShowsTheUpdateNote()
	{
		// With AppStarts saved as 9, this start checks the version.
		string request = Check(9, "1.4.0").request;
		Assert.Contains("GET http://api.studio-site.example/endless_runner/php/survival-run-version.php", request);
		Assert.True(Shown());
		Assert.Equal(Localization.instance.Get("Notification.UpdateNote.Title"), Game.Text("Header"));
		Assert.Equal(Localization.instance.Get("Notification.UpdateNote.Description.IOS"), Game.Text("Body"));
	}

	[Fact]
	public void CurrentVersionFailedRequestAndOtherStartsShowNothing()
	{
		// At 19 a check runs, but the current version shows nothing. A refused connection logs the
		// error, and a start at 10 makes no check and no request.
		Assert.Contains("1.3.2", Check(19, "1.3.2").log);
		Assert.False(Shown());
		Assert.Contains("Error trying to get version num", Check(9, null).log);
		Assert.False(Shown());
		var (log, request) = Check(10, "1.4.0");
		Assert.True(!log.Contains("checking") && request == null && !Shown());
	}
}
