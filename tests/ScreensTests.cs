/*
 * Checks the menu screens through the Game harness: level select paging and gear markers, the
 * level-select buttons and the store scrollbar, the stats panel with its level marker, the
 * scrolling credits, localized labels and the rotating transform. The static helpers compare
 * positions with a small tolerance and read an arrow's state from the red channel of its material.
 * They also require a label to fill a 4-unit width and measure a turn about one axis. Parked
 * elements are recognized by large coordinates, 1000 or 10000.
 */
using System;
using UnityEngine;
using Xunit;

public class ScreensTests
{
	static Vector3 Pos(string name) { return Game.Find(name).transform.localPosition; }
	static Vector3 World(string name) { return Game.Find(name).transform.position; }
	/// <summary>
	/// Near adds the three absolute differences. A miss of (0.003, 0.003, 0.003) sums to 0.009 and
	/// passes, while a 0.01 miss on one axis fails.
	/// </summary>
	static void Near(Vector3 a, Vector3 b) { Assert.True(Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) + Math.Abs(a.z - b.z) < 0.01f, a + " != " + b); }
	static bool Dark(string arrow) { return Math.Abs(Game.Find<MeshRenderer>(arrow).material.color.r - 0.117647f) < 1e-4; }
	static bool Lit(string arrow) { return Game.Find<MeshRenderer>(arrow).material.color.r == 1f; }
	/// <summary>
	/// The allowed slack grows with the text length: a 20-character label must measure between
	/// 3.899 and 4.
	/// </summary>
	static void Fits(SpriteText t) { Assert.InRange(t.GetWidth(t.Text), 3.999f - t.Text.Length * 0.005f, 4f); }
	// signed angle of a turn about one axis (the cross product lies on that axis)
	static float Angle(Vector3 a, Vector3 b) { return (float)(Math.Atan2(a.x * b.y - a.y * b.x + a.z * b.x - a.x * b.z + a.y * b.z - a.z * b.y, a.x * b.x + a.y * b.y + a.z * b.z) * 180 / Math.PI); }

	[Fact]
	public void LevelSelectShowsScoreGearOnMarkersAndPagesWithTheArrows()
	{
		Game.Start("HighestScore=1234567", "GearSlot0=2", "GearConstructionHat=1");
		Game.Run("send MainMenuPanel OnPlayPressed");
		Assert.Equal("1,234,567", Game.Text("HighScore"));
		// Slot 0 holds the hat, so its icon sits on the circle marker. Empty slot 1 shows the
		// question rhombus, and unused icons are parked at x 1000.
		Near(Pos("CircleMarker"), Pos("GearIcon.ConstructionHat"));
		Near(Pos("RhombusMarker"), Pos("QuestionRhombus"));
		Assert.Equal(1000, Pos("QuestionCircle").x);
		Assert.Equal(1000, Pos("GearIcon.Rib").x);
		UIScrollList list = Game.Find<UIScrollList>("LevelSelectList");
		Assert.Equal(2, list.Count);
		Assert.Equal("MoreGamesPage", list.GetItem(1).gameObject.name);
		// The left arrow is dark on the first page and lit once the list can scroll back; the
		// right arrow does the reverse.
		Assert.True(Dark("LeftArrow") && Lit("RightArrow"));
		Game.Run("send LevelSelectPanel OnRightArrowTapped");
		Assert.True(Lit("LeftArrow") && Dark("RightArrow"));
		// A second right tap on the last page keeps the list on page 1.
		Game.Run("wait 1.1", "send LevelSelectPanel OnRightArrowTapped", "wait 1.1");
		Assert.Equal(1, list.ScrollPosition);
		Assert.Equal(1, list.SnappedItem.Index);
		Game.Run("send LevelSelectPanel OnLeftArrowTapped", "wait 1.1");
		Assert.True(Dark("LeftArrow") && Lit("RightArrow"));
		Assert.Equal(0, list.ScrollPosition);

		Game.State.SetBool(GameState.SaveKey.GearRib, true);
		Game.State.SetGearAtIndex(1, StoreItem.Gear.Rib);
		// Reopening level select rebuilds the markers from the new slot contents and adds no page.
		Game.Run("send LevelSelectPanel OnBackPressed", "send MainMenuPanel OnPlayPressed");
		Near(Pos("RhombusMarker"), Pos("GearIcon.Rib"));
		Assert.Equal(1000, Pos("QuestionRhombus").x);
		Assert.Equal(2, list.Count);
	}

	[Fact]
	public void LevelSelectButtonsPlayGoBackOpenTheStoreAtTheGearAndMoreGames()
	{
		Game.Start();
		int games = 0;
		// Counting StartNewGame shows that the play button and the gamepad shortcut each start
		// exactly one game.
		GameState.StartNewGame += () => games++;
		Game.Run("send MainMenuPanel OnPlayPressed", "send LevelSelectPanel OnPlayPressed");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Game.Find("Music Player").GetComponents<AudioSource>()[0].isPlaying);
		Assert.False(Game.Find<AudioSource>("AudioListener").isPlaying);
		Assert.True(Game.Find("GameplayPanel").activeInHierarchy);
		Assert.Equal(1, games);
		Game.Run("send UIPanelManager BringIn LevelSelectPanel", "pad D_PAD_DOWN_RIGHT");
		Assert.Equal(2, games);
		Assert.True(Game.Find("GameplayPanel").activeInHierarchy);
		Game.Run("send UIPanelManager BringIn LevelSelectPanel", "send LevelSelectPanel OnBackPressed");
		Assert.True(Game.Find("MainMenuPanel").activeInHierarchy);
		Game.Run("send MainMenuPanel OnPlayPressed");
		// More Games opens a web view.
		Assert.Contains("Web view", Game.Run("send LevelSelectPanel OnMoreGamesPressed"));
		Game.Run("send LevelSelectPanel OnGearPressed");
		UIScrollList store = Game.Find<UIScrollList>("StoreList");
		Assert.Equal("GearCoinCounter", store.SnappedItem.gameObject.name);
		// Opening the store from the gear button snaps to the coin counter. The scroll position is
		// its index over the last index, so item 5 of 11 gives 0.5.
		Assert.Equal(store.SnappedItem.Index / (store.Count - 1f), store.ScrollPosition);
		Assert.False(StorePanel.IsScrollingToGear);
		// the scrollbar's thumb follows the list, and parks/restores its parent
		Near(new Vector3(0, 3.67f + store.ScrollPosition * -7.77f, 0), Pos("Scrollbar"));
		// Scrolling to the last item gives position 1, so after one frame the thumb y is 3.67 -
		// 7.77 = -4.1.
		store.ScrollToItem(store.Count - 1, 0);
		Game.Run("wait 0");
		Assert.Equal(-4.1f, Pos("Scrollbar").y, 3);
		Scrollbar bar = Game.Find<Scrollbar>("Scrollbar");
		// Disabling the bar parks the track at x 1000; enabling it puts the track back at x 4.
		bar.SetIsEnabled(false);
		Near(new Vector3(1000, 0, 0), Pos("ScrollbarTrack"));
		bar.SetIsEnabled(true);
		Near(new Vector3(4, 0, 0), Pos("ScrollbarTrack"));
	}

	[Fact]
	public void StatsShowEveryValueTheLevelMarkerAndGameCenterOnceSignedIn()
	{
		Game.Start("Coins=1234567", "GrubCount=1200", "CurrentLevel=3", "HighestScore=98765", "LongestRun=4321", "MostCoins=2345",
			"TotalGames=1234", "TotalDistance=123456", "TotalCoins=54321", "DistanceInCurrentLevel=700");
		Game.Run("send MainMenuPanel OnStatsPressed");
		string shown = Game.Run("show StatsPanel");
		// Grubs print without group separators and distances carry a meter suffix. NextLevel is
		// the level length 1527 minus the 700 already run, 827 m.
		foreach (string line in new[] { "Coins: 1,234,567", "Grubs: 1200", "Multiplier: 3", "HighestScore: 98,765", "LongestRun: 4,321 m",
			"MostCoins: 2,345", "TotalGames: 1,234", "TotalDistance: 123,456 m", "TotalCoins: 54,321", "NextLevel: 827 m" })
			Assert.Contains("  " + line + "\n", shown);
		// The marker is the point 700/1527 along the path in the hill's local space, taken to
		// world space and shifted by -30 in x and +0.05 in y.
		Vector3 at = Game.Find("GreenHill").transform.localToWorldMatrix.MultiplyPoint3x4(iTween.PointOnPath(GameOverPanel.LocalPathPoints, 700 / 1527f));
		Near(new Vector3(at.x - 30, at.y + 0.05f, at.z), World("LevelMarker"));
		// The Game Center button is parked until sign-in and then placed at (3, -7, 0).
		Near(new Vector3(10000, 10000, 10000), Pos("GameCenterButton"));
		Game.Run("signin");
		Near(new Vector3(3, -7, 0), Pos("GameCenterButton"));
		Assert.Contains("leaderboard", Game.Run("send StatsPanel OnGameCenterPressed"));
		Game.Run("send StatsPanel OnBackPressed");
		// Back from stats returns to level select, not to the main menu.
		Assert.True(Game.Find("LevelSelectPanel").activeInHierarchy);

		// At level 75 the multiplier reads as max, no next-level distance is shown, and the marker
		// sits on the path's last point.
		Game.State.CurrentLevel = 75;
		Game.Run("send UIPanelManager BringIn StatsPanel");
		Assert.Equal("75 " + Localization.instance.Get("Generic.Max"), Game.Text("Multiplier"));
		Assert.Equal("", Game.Text("NextLevel"));
		at = Game.Find("GreenHill").transform.localToWorldMatrix.MultiplyPoint3x4(GameOverPanel.LocalPathPoints[GameOverPanel.LocalPathPoints.Length - 1]);
		Near(new Vector3(at.x - 30, at.y + 0.05f, at.z), World("LevelMarker"));
		// The signed-in placement holds when the panel is opened again.
		Near(new Vector3(3, -7, 0), Pos("GameCenterButton"));
	}

	[Fact]
	public void CreditsBuildAColumnFromTheFileScrollLoopAndHideOnClick()
	{
		Game.Start();
		// The credits file is swapped for a test resource before the screen builds its column.
		Game.Find<CreditsScreen>("CreditsScreen").creditsInfoXml = Resources.Load("TestCredits") as TextAsset;
		Game.Run("send FacebookManager ShowCreditsScreen");
		Transform scroller = Game.Find("Scroller").transform;
		string[] texts = { "Thanks", "Crew", "Ann", "Bo" };
		float[] ys = { 0, -2.5f, -3.5f, -4.5f };
		for (int i = 0; i < 4; i++) {
			// Lines start at child 1. The heading sits at y 0, and the names follow 2.5 units
			// below it and then 1 unit apart.
			Transform line = scroller.GetChild(i + 1);
			Assert.Equal(texts[i], line.GetComponent<SpriteText>().Text);
			Assert.Equal(ys[i], line.localPosition.y);
		}
		// The column starts at -10 and rises 2 units a second, reaching 14 after 12 s. One second
		// later it has looped back below 0.
		Assert.Equal(-10, scroller.localPosition.y, 1);
		Game.Run("wait 12");
		Assert.Equal(14, scroller.localPosition.y, 0);
		Game.Run("wait 1");
		Assert.True(scroller.localPosition.y < 0);
		Game.Run("send CreditsScreen OnCreditsScreenClicked");
		Assert.False(Game.Find("CreditsScreen").activeInHierarchy);
	}

	[Fact]
	public void LabelsLocalizeStyleShrinkAndReplaceOnTheFlaggedPlatformOnly()
	{
		Game.Start();
		Assert.Equal("More Games", Game.Text("MainMenu.MoreGames"));
		// Restarting on Android swaps in the replacement text flagged for that platform, while the
		// label keeps its normal text on the default start.
		Game.Start(RuntimePlatform.Android);
		Assert.Equal("Coming soon on Android", Game.Text("MainMenu.MoreGames"));
		Assert.Equal("PLAY NOW!", Game.Text("MainMenu.PlayNow"));
		SpriteText objectives = Game.Find<SpriteText>("MainMenu.Objectives");
		Fits(objectives);
		// Setting currentLanguage relocalizes labels already shown, refits the objectives label to
		// the width and carries over to panels brought in later.
		Localization.instance.currentLanguage = "Pirate";
		Assert.Equal("Plunder soon", Game.Text("MainMenu.MoreGames"));
		Assert.Equal("SET SAIL!", Game.Text("MainMenu.PlayNow"));
		Fits(objectives);
		Game.Run("send MainMenuPanel OnPlayPressed", "send LevelSelectPanel OnBackPressed");
		Assert.Equal("Plunder soon", Game.Text("MainMenu.MoreGames"));

		SpriteTextLocalization help = Game.Find<SpriteTextLocalization>("MainMenu.Help");
		help.key = "Words";
		help.prependString = "a ";
		// The prepended text is cased together with the key's text. PascalCase raises the first
		// letter of each space-separated word and lowers the rest, so hello-world keeps its
		// lowercase w.
		foreach (var style in new[] { ("Default", "a hello-world SEA dog"), ("PascalCase", "A Hello-world Sea Dog"), ("Lowercase", "a hello-world sea dog") }) {
			help.capStyle = Enum.Parse<SpriteTextLocalization.CapStyles>(style.Item1);
			// Localize is called by hand after each style change so the label is redrawn.
			help.Localize();
			Assert.Equal(style.Item2, Game.Text("MainMenu.Help"));
		}
	}

	[Fact]
	public void RotateTransformTurnsBySpeedInItsDirectionOnGameOrRealTime()
	{
		Game.Start();
		GameObject wheel = new GameObject("Wheel");
		RotateTransform turn = wheel.AddComponent<RotateTransform>();
		turn.axis = RotateTransform.RotationAxis.Z;
		turn.direction = RotateTransform.RotationDirection.Right;
		turn.Speed = 30;
		// In the menu timeScale is 0, so after a second of waiting the wheel has not turned. The
		// sun turns 50 degrees per second of real time regardless.
		Game.Run("wait 1");
		Vector3 right = new Vector3(1, 0, 0), up = new Vector3(0, 1, 0);
		Assert.Equal(0, Angle(right, wheel.transform.rotation * right), 2);
		float sun = 50 * Time.realtimeSinceStartup;
		Assert.Equal(sun, Angle(up, Game.Find("Sun").transform.rotation * up), 1);
		float time = Time.time;
		Game.Run("send MainMenuPanel OnPlayNowPressed", "wait 2");
		// Once play runs, Right turns negative about Z: 30 degrees a second over 2 s of game time
		// gives about -60.
		Assert.Equal(-30 * (Time.time - time), Angle(right, wheel.transform.rotation * right), 1);
	}
}
