/*
 * Every saved value is read from and written to PlayerPrefs on each access, under a SaveKey
 * member's name or a fixed string, so nothing is cached in the object. The single instance is
 * created on first use of Instance, and its constructor marks the first character owned and raises
 * the start count. The static events are raised through Fire methods only when they have
 * subscribers. A notification goes to the scene's InGameNotification through PopupQueue; with no
 * such object it is held as the one pending notification until CheckForNotification retries it.
 */
using UnityEngine;

/// <summary>
/// The player's saved values, kept in PlayerPrefs under their own names, the current run's values
/// and the game's global events.
/// </summary>
public class GameState {
	
	/// <summary>
	/// Member names are the PlayerPrefs keys, so renaming a member loses its saved value. Their
	/// order matters too: Character0 + i, Wallpaper0 + i and Flag0 + i rely on consecutive members,
	/// and CurrentFlag stores the numeric value, so inserting members shifts what stored flags
	/// mean.
	/// </summary>
	public enum SaveKey {
		Character0, Character1, Character2, Character3, Character4,
		Character5, Character6, Character7, Character8, Character9,
		GearCoinCounter, GearConstructionHat, GearHikingBoots, GearToboggan, GearFlare, GearGPS, GearMiningCart,
		GearKayak, GearTreasureMap, GearMarathonNumber, GearRocketShoes, GearSquirrelSuit, GearRib,
		MegaCoinLevel, CoinMagnetLevel, BoostLevel, CoinValueLevel,
		Upgrade0, Upgrade1, GearBought1, GearBought2, SpiritOfAdventureCount, Consumables1,
		Wallpaper0, Wallpaper1, Wallpaper2, Wallpaper3,
		Flag0, Flag1, Flag2, Flag3,
		SupplyDropCount,
	}
	
	public enum GameNotification {
		None,
		CharacterNote,
		FacebookNote,
		GearNote,
		SherpaNote,
		SupplyDropNote,
		TwitterNote,
		UpdateNote,
		IAPErrorNote,
		IAPPurchaseSuccessNote,
		IAPPurchaseFailNote,
		MaxVideosWatchedNote,
		VideoUnavailableNote,
		MogaControllerDisconnected,
	}
	
	// Store build flags.
	public static bool NOOK = false;
	/// <summary>
	/// The --build argument sets both store flags; any value other than nook or amazon clears both.
	/// </summary>
	public static bool AMAZON = false;
	
	public delegate void GameStateEventHandler();
	public static event GameStateEventHandler StartNewGame;
	public static event GameStateEventHandler GameOver;
	public static event GameStateEventHandler MenuEntered;
	
	/// <summary>
	/// Both Fire methods raise their event only when it has subscribers.
	/// </summary>
	public static void FireEventStartNewGame() {
		if (StartNewGame != null) {
			StartNewGame();
		}
	}
	
	public static void FireEventMenuEntered() {
		if (MenuEntered != null) {
			MenuEntered();
		}
	}
	
	private static GameState instance;
	public static GameState Instance {
		get {
			// The instance is created on first access, and only then does the constructor's write
			// and count run.
			if (instance == null) {
				instance = new GameState();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Only one notification is held. A second one that arrives while there is still no box
	/// replaces the first.
	/// </summary>
	private GameNotification pendingNotification = GameNotification.None;
	
	// The current run's values, set by the runner and not saved.
	public long CurrentScore;
	public int CurrentDistance;
	public int CurrentCoins;
	
	private GameState() {
		// A new player owns the first character; every start of the program is counted.
		SetBool(SaveKey.Character0, true);
		AppStarts++;
	}
	
	#region Saved values
	
	/// <summary>
	/// A key that was never saved reads as 0, which means false here.
	/// </summary>
	public bool GetBool(SaveKey key) { return PlayerPrefs.GetInt(key.ToString()) == 1; }
	public void SetBool(SaveKey key, bool value) { PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0); }
	public int GetInt(SaveKey key) { return PlayerPrefs.GetInt(key.ToString()); }
	public void SetInt(SaveKey key, int value) { PlayerPrefs.SetInt(key.ToString(), value); }
	
	public int Coins { get { return PlayerPrefs.GetInt("Coins"); } set { PlayerPrefs.SetInt("Coins", value); } }
	public int GrubCount { get { return PlayerPrefs.GetInt("GrubCount"); } set { PlayerPrefs.SetInt("GrubCount", value); } }
	/// <summary>
	/// The current level defaults to 1, while most other counters here default to 0.
	/// </summary>
	public int CurrentLevel { get { return PlayerPrefs.GetInt("CurrentLevel", 1); } set { PlayerPrefs.SetInt("CurrentLevel", value); } }
	public int MegaCoinLevel { get { return GetInt(SaveKey.MegaCoinLevel); } set { SetInt(SaveKey.MegaCoinLevel, value); } }
	public int CoinMagnetLevel { get { return GetInt(SaveKey.CoinMagnetLevel); } set { SetInt(SaveKey.CoinMagnetLevel, value); } }
	public int BoostLevel { get { return GetInt(SaveKey.BoostLevel); } set { SetInt(SaveKey.BoostLevel, value); } }
	public int CoinValueLevel { get { return GetInt(SaveKey.CoinValueLevel); } set { SetInt(SaveKey.CoinValueLevel, value); } }
	public int HighestScore { get { return PlayerPrefs.GetInt("HighestScore"); } set { PlayerPrefs.SetInt("HighestScore", value); } }
	public int LongestRun { get { return PlayerPrefs.GetInt("LongestRun"); } set { PlayerPrefs.SetInt("LongestRun", value); } }
	public int MostCoins { get { return PlayerPrefs.GetInt("MostCoins"); } set { PlayerPrefs.SetInt("MostCoins", value); } }
	public int TotalGames { get { return PlayerPrefs.GetInt("TotalGames"); } set { PlayerPrefs.SetInt("TotalGames", value); } }
	public int TotalDistance { get { return PlayerPrefs.GetInt("TotalDistance"); } set { PlayerPrefs.SetInt("TotalDistance", value); } }
	public int TotalCoins { get { return PlayerPrefs.GetInt("TotalCoins"); } set { PlayerPrefs.SetInt("TotalCoins", value); } }
	public int DistanceInCurrentLevel { get { return PlayerPrefs.GetInt("DistanceInCurrentLevel"); } set { PlayerPrefs.SetInt("DistanceInCurrentLevel", value); } }
	public int TotalGearBought { get { return PlayerPrefs.GetInt("TotalGearBought"); } set { PlayerPrefs.SetInt("TotalGearBought", value); } }
	public int TotalSoAsBought { get { return PlayerPrefs.GetInt("TotalSoAsBought"); } set { PlayerPrefs.SetInt("TotalSoAsBought", value); } }
	public int CurrentCharacter { get { return PlayerPrefs.GetInt("CurrentCharacter"); } set { PlayerPrefs.SetInt("CurrentCharacter", value); } }
	/// <summary>
	/// The flag is stored as its SaveKey number and defaults to Flag0.
	/// </summary>
	public SaveKey CurrentFlag { get { return (SaveKey)PlayerPrefs.GetInt("CurrentFlag", (int)SaveKey.Flag0); } set { PlayerPrefs.SetInt("CurrentFlag", (int)value); } }
	public bool IsLikedOnFacebook { get { return PlayerPrefs.GetInt("IsLikedOnFacebook") == 1; } set { PlayerPrefs.SetInt("IsLikedOnFacebook", value ? 1 : 0); } }
	public bool LikedF84GamesOnFacebook { get { return PlayerPrefs.GetInt("LikedF84GamesOnFacebook") == 1; } set { PlayerPrefs.SetInt("LikedF84GamesOnFacebook", value ? 1 : 0); } }
	/// <summary>
	/// Both volumes default to 1 when unset.
	/// </summary>
	public float MusicVolume { get { return PlayerPrefs.GetFloat("MusicVolume", 1f); } set { PlayerPrefs.SetFloat("MusicVolume", value); } }
	public float SoundVolume { get { return PlayerPrefs.GetFloat("SoundVolume", 1f); } set { PlayerPrefs.SetFloat("SoundVolume", value); } }
	public int AppStarts { get { return PlayerPrefs.GetInt("AppStarts"); } set { PlayerPrefs.SetInt("AppStarts", value); } }
	public int LaunchCount { get { return PlayerPrefs.GetInt("LaunchCount"); } set { PlayerPrefs.SetInt("LaunchCount", value); } }
	/// <summary>
	/// The target defaults to 5 launches.
	/// </summary>
	public int TargetLaunchCountForRate { get { return PlayerPrefs.GetInt("TargetLaunchCountForRate", 5); } set { PlayerPrefs.SetInt("TargetLaunchCountForRate", value); } }
	
	#endregion
	
	#region Gear and characters
	
	public StoreItem.Gear GetGearAtIndex(int index) {
		// Each slot is stored under "GearSlot" plus its index, and an unset slot reads as the Gear
		// value 0.
		return (StoreItem.Gear)PlayerPrefs.GetInt("GearSlot" + index);
	}
	
	public void SetGearAtIndex(int index, StoreItem.Gear gear) {
		PlayerPrefs.SetInt("GearSlot" + index, (int)gear);
	}
	
	public bool IsGearEquipped(StoreItem.Gear gear) {
		// Gear.None is never reported as equipped, and only slots 0 and 1 are checked.
		return gear != StoreItem.Gear.None && (GetGearAtIndex(0) == gear || GetGearAtIndex(1) == gear);
	}
	
	public static SaveKey GetCharacterSaveKey(int index) {
		// No range check is made: index 3 gives Character3, and index 10 gives the next member,
		// GearCoinCounter.
		return SaveKey.Character0 + index;
	}
	
	public static int GetCharacterIndex(SaveKey key) {
		return key - SaveKey.Character0;
	}
	
	public void SetIsObjectiveEarned(SaveKey key, bool earned) {
		// Objectives are kept under "Objective." followed by the key's name, separate from the
		// key's own PlayerPrefs entry.
		PlayerPrefs.SetInt("Objective." + key, earned ? 1 : 0);
	}
	
	public bool GetIsObjectiveEarned(SaveKey key) {
		return PlayerPrefs.GetInt("Objective." + key) == 1;
	}
	
	public void WriteSaveDataToMemCard() {
		PlayerPrefs.Save();
	}
	
	#endregion
	
	#region Notifications
	
	/// <summary>
	/// Queues the scene's notification box; with no box in the scene the notification waits for
	/// CheckForNotification.
	/// </summary>
	public void DisplayInGameNotification(GameNotification type) {
		// The box is found by type in the scene at the moment of the call.
		InGameNotification box = Object.FindObjectOfType<InGameNotification>();
		if (box == null) {
			pendingNotification = type;
			return;
		}
		// The box, the method name ShowNotification and the type are handed to PopupQueue.
		PopupQueue.addToQueue(box, "ShowNotification", type);
	}
	
	public void CheckForNotification() {
		if (pendingNotification != GameNotification.None) {
			GameNotification type = pendingNotification;
			// Pending is cleared before the retry, so if there is still no box the retry simply
			// stores the type again.
			pendingNotification = GameNotification.None;
			DisplayInGameNotification(type);
		}
	}
	
	#endregion
}
