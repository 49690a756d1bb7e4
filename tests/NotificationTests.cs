/*
 * Drives the in-game notification box through the Game harness and checks where it sits, which
 * localized title and body it shows, and how it queues, dismisses and pauses play. Shows is the
 * shared check. A shown box sits at On and an idle one is parked at Off. One of the two button
 * rows is parked, depending on the note type. The last tests cover the sherpa popup opened from
 * the store and its random hints.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	/// <summary>
	/// On is the local position of a shown box or popup. Off is the parking spot that hides the box
	/// and the unused button row.
	/// </summary>
	static readonly Vector3 On = new Vector3(0, 7, -13), Off = new Vector3(1000, 1000, 1000);
	static Transform Box { get { return Game.Find("InGameNotification").transform; } }
	static string L(string key) { return Localization.instance.Get(key); }

	/// <summary>
	/// Titles and bodies are looked up as Notification.&lt;type&gt;.Title and .Description, so the
	/// check follows the current language. The twitter flag chooses which button row must sit at
	/// zero and which must be parked.
	/// </summary>
	static void Shows(string type, bool twitter = false)
	{
		Assert.Equal(On, Box.localPosition);
		Assert.Equal(L("Notification." + type + ".Title"), Game.Text("Header"));
		Assert.Equal(L("Notification." + type + ".Description"), Game.Text("Body"));
		Assert.Equal(twitter ? Off : Vector3.zero, Game.Find("NormalButtons").transform.localPosition);
		Assert.Equal(twitter ? Vector3.zero : Off, Game.Find("TwitterButtons").transform.localPosition);
	}

	[Fact]
	public void NotificationsShowOneAtATimeAndTweetDismissesWithTheScore()
	{
		Game.Start();
		// Two requests in a row: the second waits until the first is dismissed.
		Game.State.DisplayInGameNotification(GameState.GameNotification.GearNote);
		Game.State.DisplayInGameNotification(GameState.GameNotification.TwitterNote);
		Shows("GearNote");
		Game.Run("send InGameNotification DismissNotification");
		Shows("TwitterNote", true);
		// The run command takes distance, coins and score, so the tweet carries the score 1234567
		// written with group separators.
		string log = Game.Run("run 10 2 1234567", "send InGameNotification OnTweetPressed");
		Assert.Contains("Tweet sheet: I just scored 1,234,567 points", log);
		Assert.Equal(Off, Box.position);
	}

	[Fact]
	public void EscapeAndANewGameDismissOnlyAShowingNotification()
	{
		Game.Start();
		Game.Run("send F84SkillzManager OnHelpPressed");
		Game.State.DisplayInGameNotification(GameState.GameNotification.GearNote);
		// Escape while the help popup is up must not drop the gear note, which has not been shown
		// yet. The note appears once the popup is closed.
		Game.Run("key Escape");
		Assert.Equal(Off, Box.position);
		Game.Run("send F84SkillzManager OnPopupNoThanks");
		Shows("GearNote");
		Game.State.DisplayInGameNotification(GameState.GameNotification.FacebookNote);
		// Escape dismisses the showing gear note, and the queued Facebook note takes its place.
		Game.Run("key Escape");
		Shows("FacebookNote");
		Game.State.DisplayInGameNotification(GameState.GameNotification.SupplyDropNote);
		// Starting a new game dismisses the shown note in the same way and brings up the queued
		// supply drop note.
		GameState.FireEventStartNewGame();
		Shows("SupplyDropNote");
		Game.Run("send MainMenuPanel OnPlayNowPressed");
		Assert.Equal(Off, Box.position);
	}

	[Fact]
	public void AskedWhileNoBoxIsInTheSceneItShowsAtTheNextCheck()
	{
		Game.Start();
		GameObject box = Game.Find("InGameNotification");
		// A request made while the box is inactive is kept. Reactivating the box alone does not
		// show it; the next CheckForNotification does.
		box.SetActiveRecursively(false);
		Game.State.DisplayInGameNotification(GameState.GameNotification.GearNote);
		box.SetActiveRecursively(true);
		Assert.Equal(Off, Box.position);
		Game.State.CheckForNotification();
		Shows("GearNote");
		Game.Run("send InGameNotification DismissNotification");
		// Once the note is dismissed, a further check finds nothing to show.
		Game.State.CheckForNotification();
		Assert.Equal(Off, Box.position);
	}

	[Fact]
	public void UpdateNoteBodyFollowsBuildThenPlatform()
	{
		Game.Start();
		foreach (var (platform, nook, amazon, store) in new[] {
			(RuntimePlatform.Android, true, false, "Nook"), (RuntimePlatform.Android, false, true, "Amazon"),
			(RuntimePlatform.Android, false, false, "Google"), (RuntimePlatform.IPhonePlayer, false, false, "IOS") }) {
			// The flags are set before every show. NOOK wins over AMAZON, and only with both off
			// does the platform pick Google or IOS.
			EngineHost.SetPlatform(platform);
			GameState.NOOK = nook;
			GameState.AMAZON = amazon;
			Game.Run("send InGameNotification ShowNotification UpdateNote");
			Assert.Equal(L("Notification.UpdateNote.Description." + store), Game.Text("Body"));
		}
	}

	[Fact]
	public void ControllerNoticePausesAndResumesOnlyRunningPlay()
	{
		Game.Start();
		Assert.Equal(0, Time.timeScale);
		// In the menu time is already frozen, so showing and closing the note there must not set
		// timeScale to 1, even after 4 seconds.
		Game.Run("send InGameNotification ShowNotification MogaControllerDisconnected", "key Escape", "wait 4");
		Assert.Equal(0, Time.timeScale);
		Game.Run("send MainMenuPanel OnPlayNowPressed");
		Assert.Equal(1, Time.timeScale);
		Game.Run("send InGameNotification ShowNotification MogaControllerDisconnected");
		Assert.Equal(0, Time.timeScale);
		// With timeScale at 0, the resume delay must run on real time. Play is still frozen 2.9 s
		// after dismissal and running again by 3.1 s.
		Game.Run("send InGameNotification DismissNotification", "wait 2.9");
		Assert.Equal(0, Time.timeScale);
		Game.Run("wait 0.2");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void LanguageChangeRereadsTheShownText()
	{
		Game.Start();
		Game.Run("send InGameNotification ShowNotification GearNote");
		// Switching language while a note is shown must refresh the header and body at once.
		Localization.instance.currentLanguage = "NotificationTest";
		Assert.Equal("Neue Ausrüstung", Game.Text("Header"));
		Assert.Equal("Im Laden wartet neue Ausrüstung.", Game.Text("Body"));
	}

	[Fact]
	public void BuyingALevelPopsInTheSherpaWithAHintAndLevelsUpWhileTimeIsFrozen()
	{
		Game.Start("CurrentLevel=5", "GrubCount=2");
		Game.Run("send MainMenuPanel OnStorePressed");
		Assert.Equal(0, Time.timeScale);
		Transform sherpa = Game.Find("Sherpa").transform;
		Renderer background = Game.Find<MeshRenderer>("SherpaBackground");
		Material own = background.material;
		// The store keeps timeScale at 0, so these waits run on real time. The sherpa pops in
		// scaled down with a white material swapped in. The level text turns from 5 to 6 between
		// 0.65 s and 0.75 s, and then the sherpa sound plays.
		Game.Run("tap LevelUp 0.5");
		Assert.True(sherpa.localScale.x < 1);
		Assert.Equal("SherpaWhite", background.material.name);
		Assert.Equal("5", Game.Text("Level"));
		Assert.StartsWith("Survival tip", Game.Text("Fact"));
		Game.Run("wait 0.2");
		Assert.Equal(1, sherpa.localScale.x, 3);
		// Assert.Same checks that the original material instance is put back, not an equal one.
		Assert.Same(own, background.material);
		Game.Run("wait 0.45");
		Assert.Equal("5", Game.Text("Level"));
		Game.Run("wait 0.1");
		Assert.Equal("6", Game.Text("Level"));
		AudioSource sound = Game.Find<AudioSource>("AudioMgr");
		Assert.Equal("Sherpa", sound.clip.name);
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void HintsAreTheThirtyOneKeysWithTheBuildsRateHint()
	{
		foreach (bool nook in new[] { false, true }) {
			Game.Start();
			GameState.NOOK = nook;
			// A fresh component is added and given the Fact label before any draw.
			SherpaPopup popup = Game.Find("SherpaPopup").AddComponent<SherpaPopup>();
			popup.FactText = Game.Find<SpriteText>("Fact");
			// With 1000 draws, the chance that any of 31 hints never appears is about 31 ×
			// (30/31)^1000, near 10^-13. A count of 31 therefore means exactly 31 hints can
			// appear.
			var shown = Enumerable.Range(0, 1000).Select(_ => { popup.displayRandomFact(); return popup.FactText.Text; }).Distinct().ToList();
			Assert.Equal(31, shown.Count);
			// The build flag decides whether hint 21 or hint 22 is among them; hint 31 is present
			// in both.
			Assert.Contains(L("Sherpa.Hint." + (nook ? 21 : 22)), shown);
			Assert.Contains(L("Sherpa.Hint.31"), shown);
		}
	}
}
