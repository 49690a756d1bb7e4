/*
 * Covers the tournament flow driven by messages to the tournament manager. It checks opening the
 * dashboard, starting a match from a rules message, reporting during play, the game-over
 * countdown, quitting mid-match and the rule-bound values. Messages go in as text commands through
 * the Game harness. Effects are read back from GameState, the manager's instance and the scene.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	/// <summary>
	/// Begin prefixes a match-start message, whose braces hold name=value rules separated by
	/// semicolons.
	/// </summary>
	const string Send = "send F84SkillzManager ", Begin = Send + "skillzTournamentWillBegin ", Over = "SkillzGameOverPanel/";
	static F84SkillzManager Skillz => F84SkillzManager.instance;
	static string Mesh => Adventurer.Instance.CurrentAdventurerMesh.name;
	/// <summary>
	/// The index i picks which AudioSource on the object is checked.
	/// </summary>
	static bool Playing(string name, int i = 0) => Game.Find(name).GetComponents<AudioSource>()[i].isPlaying;
	static void Slots(StoreItem.Gear a, StoreItem.Gear b)
	{
		Assert.Equal(a, Game.State.GetGearAtIndex(0));
		Assert.Equal(b, Game.State.GetGearAtIndex(1));
	}

	[Fact]
	public void VersusTryNowAndGameOverVersusOpenTheDashboardNoThanksOnlyDismisses()
	{
		Game.Start();
		// The dashboard log and the FromVersusButton entry source are checked on two separate
		// presses.
		Assert.Contains("Skillz: dashboard opened", Game.Run(Send + "OnVersusPressed"));
		Assert.Contains("entered FromVersusButton", Game.Run(Send + "OnVersusPressed"));
		Game.Run(Send + "OnHelpPressed");
		GameObject help = Game.Find("HelpPopup");
		Assert.Equal(new Vector3(0, 7, -13), help.transform.localPosition);
		// No Thanks only hides the popup; nothing is sent to the tournament service.
		string shown = Game.Run(Send + "OnPopupNoThanks");
		Assert.DoesNotContain("Skillz:", shown);
		Assert.NotEqual(new Vector3(0, 7, -13), help.transform.localPosition);
		Game.Run(Send + "OnHelpPressed");
		Assert.Equal(new Vector3(0, 7, -13), help.transform.localPosition);
		// Try Now hides the popup and opens the dashboard tagged with the help button source.
		shown = Game.Run(Send + "OnPopupTryNow");
		Assert.Contains("Skillz: dashboard opened", shown);
		Assert.Contains("entered FromHelpButton", shown);
		Assert.NotEqual(new Vector3(0, 7, -13), help.transform.localPosition);
		shown = Game.Run(Send + "OnGameOverVersusPressed");
		Assert.Contains("Skillz: dashboard opened", shown);
		Assert.Contains("entered FromGameOver", shown);
	}

	[Fact]
	public void TournamentMessageLoadsThenStartsTheMatchWithItsGearAndCharacter()
	{
		Game.Start("GearSlot0=8");
		int started = 0;
		GameState.StartNewGame += () => started++;
		Assert.Equal(0f, Time.timeScale);
		// The rules apply at once. The named gear fills both slots, LUCKY EAGLE maps to
		// SquirrelSuit and DESERT to character 1. Meanwhile the loading panel stays up and no game
		// starts.
		Game.Run(Begin + "{Gear Slot 1=HIKING BOOTS; Gear Slot 2=LUCKY EAGLE; Character=DESERT; SecondsToMaxAcceleration=40}");
		Assert.True(Game.Find("SkillzLoadingPanel").activeInHierarchy);
		Slots(StoreItem.Gear.HikingBoots, StoreItem.Gear.SquirrelSuit);
		Assert.Equal(1, Game.State.CurrentCharacter);
		Assert.Equal("AdventurerMesh-1(Clone)", Mesh);
		Assert.Equal(40f, Skillz.SecondsToMaxAcceleration);
		Assert.Equal(0, started);
		// The match starts on the next frame: one new game, time running, the match music on and
		// the menu audio off.
		Game.Run("wait 0");
		Assert.Equal(1, started);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Playing("Music Player"));
		Assert.False(Playing("Music Player", 1));
		Assert.False(Playing("AudioListener"));
		Assert.True(Game.Find("GameplayPanel").activeInHierarchy);
		Assert.False(Game.Find("SkillzLoadingPanel").activeInHierarchy);
	}

	[Fact]
	public void RulesNoGearNoPowerUpsEmptyUnknownAndThePluginForm()
	{
		Game.Start("GearSlot0=3", "GearSlot1=8", "GearHikingBoots=1", "GearKayak=1");
		// No Gear empties both slots even though Gear Slot 1 is named, and No Power Ups sets the
		// meters to 0.
		Game.Run(Begin + "{No Gear=1; Gear Slot 1=KAYAK; No Power Ups=1; SecondsToMaxAcceleration=30}");
		Slots(StoreItem.Gear.None, StoreItem.Gear.None);
		Assert.False(Skillz.gearAllowed);
		Assert.Equal(0, Skillz.CoinMagnetLevel);
		Assert.Equal(0, Skillz.BoostLevel);
		// An empty rule set restores the defaults: gear and power-ups on, meters at 10, and 50 s
		// to max acceleration.
		Game.Run(Begin + "{}");
		Assert.True(Skillz.gearAllowed && Skillz.powerUpsAllowed);
		Assert.Equal(10, Skillz.MegaCoinLevel);
		Assert.Equal(50f, Skillz.SecondsToMaxAcceleration);
		// Under a culture with a comma decimal mark, 40.5 must still parse as 40.5. The finally
		// block puts the culture back for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			Game.Run(Begin + "{SecondsToMaxAcceleration=40.5}");
		} finally {
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
		Assert.Equal(40.5f, Skillz.SecondsToMaxAcceleration);
		// Unknown gear leaves its slot empty, and an unknown character falls back to 0.
		Game.Run(Begin + "{Gear Slot 1=SKATEBOARD; Gear Slot 2=GPS; Character=MARS}");
		Slots(StoreItem.Gear.None, StoreItem.Gear.GPS);
		Assert.Equal(0, Game.State.CurrentCharacter);
		// The plugin form has no braces and puts & between rules. The character name is matched
		// without regard to case, and slot 2 keeps GPS from the previous message.
		Game.Run(Send + "receiveSkillzMessage Gear Slot 1=ROCKET BOOTS&Character=winter&No Power Ups=1");
		Slots(StoreItem.Gear.RocketShoes, StoreItem.Gear.GPS);
		Assert.Equal(4, Game.State.CurrentCharacter);
		Assert.Equal(0, Skillz.CoinValueLevel);
	}

	[Fact]
	public void DistanceMarkersReportOnlyDuringAMatch()
	{
		Game.Start();
		Game.Run("run 700 12 3456");
		// Outside a match, a marker hit reports nothing.
		Assert.Equal("", Game.Run("send GameWorld FireEventDistanceMarkerHit 500"));
		Game.Run(Begin + "{}", "wait 0");
		string shown = Game.Run("send GameWorld FireEventDistanceMarkerHit 500");
		// In a match, the report carries the last run's score, distance 700 and coins 12.
		Assert.Contains("Skillz: ReportStats 3456 [distance, 700], [coins, 12]", shown);
		Assert.Contains("Skillz: ReportScore [score, 3456]", shown);
	}

	[Fact]
	public void GameOverPanelCountsDownInRealTimeSubmitsAndRestoresThePlayer()
	{
		Game.Start("GearSlot0=8", "GearKayak=1", "Character2=1", "CurrentCharacter=2");
		Game.Run(Begin + "{Gear Slot 1=HIKING BOOTS; Character=DESERT}", "wait 0", "run 1234 56 7890");
		// Bringing in the panel logs the run. The distance is printed with a group separator and
		// an m suffix.
		Assert.Contains("SessionStats: Skillz run ended, distance 1234", Game.Run("send UIPanelManager BringIn SkillzGameOverPanel"));
		Assert.Equal("1,234m", Game.Text(Over + "Distance"));
		Assert.Equal("56", Game.Text(Over + "Coins"));
		Assert.Equal("7,890", Game.Text(Over + "Score"));
		// Time is frozen, so the 5-second countdown runs on real time. It shows 3 left after 2 s,
		// and the final score is sent between 4.9 s and 5.1 s.
		Time.timeScale = 0;
		Assert.Equal("Submitting score in 5...", Game.Text(Over + "AutoSubmit"));
		Game.Run("wait 2");
		Assert.Equal("Submitting score in 3...", Game.Text(Over + "AutoSubmit"));
		Assert.DoesNotContain("ReportFinalScore", Game.Run("wait 2.9"));
		string shown = Game.Run("wait 0.2");
		Assert.Contains("Skillz: ReportFinalScore [score, 7890]", shown);
		Assert.DoesNotContain("AbortGame", shown);
		// Submitting returns to level select with the menu audio on. It also puts back the saved
		// Kayak in slot 0 and character 2 with its mesh.
		Assert.True(Game.Find("LevelSelectPanel").activeInHierarchy);
		Assert.True(Playing("AudioListener"));
		Assert.False(Playing("Music Player"));
		Slots(StoreItem.Gear.Kayak, StoreItem.Gear.None);
		Assert.Equal(2, Game.State.CurrentCharacter);
		Assert.Equal("AdventurerMesh-2(Clone)", Mesh);
		// The score is sent once; further waiting and quitting send no second report.
		Assert.DoesNotContain("ReportFinalScore", Game.Run("wait 6", "quit"));
	}

	[Fact]
	public void QuitDuringAMatchAbortsAndRestores()
	{
		Game.Start("GearSlot1=8", "GearKayak=1");
		Game.Run(Begin + "{Gear Slot 2=GPS; Character=SANTA}", "wait 0");
		// Quitting mid-match aborts the match and saves the pre-match slot and character, not the
		// match ones.
		Assert.Contains("Skillz: AbortGame", Game.Run("quit"));
		string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataPath, "PlayerPrefs.txt"));
		Assert.Contains("GearSlot1=8", saved);
		Assert.Contains("CurrentCharacter=0", saved);
	}

	[Fact]
	public void StartResetsGearAndCharacterNoLongerOwned()
	{
		// Saved gear and characters that are not owned are dropped at start. Unowned HikingBoots
		// empties slot 0, the owned Kayak stays, and unowned character 4 falls back to 0.
		Game.Start("GearSlot0=3", "GearSlot1=8", "GearKayak=1", "CurrentCharacter=4");
		Slots(StoreItem.Gear.None, StoreItem.Gear.Kayak);
		Assert.Equal(0, Game.State.CurrentCharacter);
		Assert.Equal("AdventurerMesh-0(Clone)", Mesh);
		// Once they are owned, the same saved values are kept.
		Game.Start("GearSlot0=3", "GearHikingBoots=1", "Character4=1", "CurrentCharacter=4");
		Slots(StoreItem.Gear.HikingBoots, StoreItem.Gear.None);
		Assert.Equal(4, Game.State.CurrentCharacter);
		Assert.Equal("AdventurerMesh-0", Mesh);
	}

	[Fact]
	public void RuleBoundValuesInAndOutOfAMatch()
	{
		Game.Start("CurrentLevel=4", "CoinMagnetLevel=3", "MegaCoinLevel=2", "BoostLevel=1", "CoinValueLevel=5");
		// The generator field is the private static behind the match random source. Seeding it
		// with 7 lets the test predict in-match draws.
		FieldInfo seed = typeof(Skillz.Random).GetField("generator", BindingFlags.Static | BindingFlags.NonPublic);
		seed.SetValue(null, new System.Random(7));
		// Outside a match, RandomRange does not draw from that generator.
		Assert.NotEqual(new System.Random(7).Next(0, 1 << 30), Skillz.RandomRange(0, 1 << 30));
		Assert.True(Skillz.gearAllowed && Skillz.powerUpsAllowed && Skillz.consumablesAllowed);
		Assert.Equal(12, Skillz.getScoreIncrease(2.5f, 1f));
		Assert.Equal(4, Skillz.getPlayerLevel());
		Assert.Equal(new[] { 3, 2, 1, 5 }, new[] { Skillz.CoinMagnetLevel, Skillz.MegaCoinLevel, Skillz.BoostLevel, Skillz.CoinValueLevel });
		Game.Run(Begin + "{}");
		seed.SetValue(null, new System.Random(7));
		System.Random same = new System.Random(7);
		Assert.Equal(same.Next(0, 1 << 30), Skillz.RandomRange(0, 1 << 30));
		// The float range draws 2 + NextDouble × 3, so for 2 to 5 a draw of 0.5 gives 3.5.
		Assert.Equal(2f + (float)same.NextDouble() * 3f, Skillz.RandomRange(2f, 5f));
		Assert.True(Skillz.gearAllowed && Skillz.powerUpsAllowed);
		// Inside a match consumables are off and the score increase for (2.5, 1) rises from 12 to
		// 25. The player level reads 10 and every meter 10, instead of the saved 4 and 3, 2, 1, 5.
		Assert.False(Skillz.consumablesAllowed);
		Assert.Equal(25, Skillz.getScoreIncrease(2.5f, 1f));
		Assert.Equal(10, Skillz.getPlayerLevel());
		Assert.Equal(new[] { 10, 10, 10, 10 }, new[] { Skillz.CoinMagnetLevel, Skillz.MegaCoinLevel, Skillz.BoostLevel, Skillz.CoinValueLevel });
	}
}
