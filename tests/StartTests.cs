/*
 * Starts the game, checks that the main menu and store show English labels and that leaving the
 * menu hides it, then quits and expects the saved prefs to record one app start.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartOpensTheMainMenuWithEnglishLabelsAndQuitSavesTheData()
	{
		Game.Start();
		string shown = Game.Run("show MainMenuPanel", "send MainMenuPanel OnStorePressed", "show StorePanel");
		Assert.Contains("MainMenu.Store: Store", shown);
		Assert.Contains("StoreList/GearHikingBoots/Upgrade: Buy", shown);
		Assert.False(Game.Find("MainMenuPanel").activeInHierarchy);
		Game.Run("quit");
		Assert.True(EngineHost.HasQuit);
		Assert.Contains("AppStarts=1", System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataPath, "PlayerPrefs.txt")));
	}
}
