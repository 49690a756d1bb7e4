/*
 * Exercises the store panel through the Game harness: power-up meters, consumables, characters,
 * wallpapers, gear, flags, level-ups and the menu badges. Open starts from the given saved values
 * and brings in the store. Tap taps an item at a fraction across its width, and Up reads the
 * item's upgrade button label. Tests read coins, levels and objectives from the live GameState
 * through S. Some restart the game to check what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static GameState S { get { return Game.State; } }

	static void Open(params string[] saved)
	{
		Game.Start(saved);
		Game.Run("send MainMenuPanel OnStorePressed");
	}

	/// <summary>
	/// The x argument is the tap point as a fraction across the item; gear purchases depend on
	/// where along the bar it lands.
	/// </summary>
	static string Tap(string item, float x = 0.1f) { return Game.Run("tap " + item + " " + x); }

	static string Up(string item) { return Game.Text(item + "/Upgrade"); }

	static string[] Kids(string name)
	{
		Transform t = Game.Find(name).transform;
		// Returns the child names in order, used to check what the runner carries.
		return Enumerable.Range(0, t.GetChildCount()).Select(i => t.GetChild(i).name).ToArray();
	}

	[Fact]
	public void PowerUpClimbsThePriceTiersFillsTheMeterAndReportsWhenFull()
	{
		// The coins equal the first ten meter costs, so the ten taps spend them all. The other
		// three meters start full, so the last tap completes all four.
		Open("Coins=" + StoreItem.MeterCosts.Take(10).Sum(), "CoinMagnetLevel=10", "BoostLevel=10", "CoinValueLevel=10");
		for (int level = 0; level < 10; level++) {
			Assert.Equal(StoreItem.MeterCosts[level].ToString("n0"), Game.Text("MegaCoinLevel/Price"));
			int coins = S.Coins;
			string log = Tap("MegaCoinLevel");
			Assert.Equal(coins - StoreItem.MeterCosts[level], S.Coins);
			Assert.Equal(level + 1, S.MegaCoinLevel);
			for (int i = 0; i < 10; i++) {
				// Segment i sits at x 0.2·i. It is lit (z 0) up to the current level and hidden (z
				// 10) beyond it.
				Vector3 p = Game.Find("MegaCoinLevel/MeterBG/Fill" + i).transform.localPosition;
				Assert.Equal(i * 0.2f, p.x, 3);
				Assert.Equal(i <= level ? 0f : 10f, p.z);
			}
			// Both upgrade objectives are reported only on the tap that fills the last meter.
			Assert.Equal(level == 9, log.Contains("Upgrade0 1") && log.Contains("Upgrade1 1"));
			Assert.Equal(level == 9, S.GetIsObjectiveEarned(GameState.SaveKey.Upgrade1));
		}
		Assert.Equal("Fully Upgraded", Up("MegaCoinLevel"));
		// A full meter ignores taps even when there are coins to spare.
		S.Coins = 999999;
		Tap("MegaCoinLevel");
		Assert.Equal(10, S.MegaCoinLevel);
		Assert.Equal(999999, S.Coins);
	}

	[Fact]
	public void PowerUpWithTooFewCoinsAndOneMeterFullEarnsOnlyUpgrade0()
	{
		// Boost goes from 9 to 10 for 20,000 coins, leaving 249. That is too few for the next mega
		// coin level at 5,000. One full meter earns Upgrade0 but not Upgrade1.
		Open("Coins=20249", "BoostLevel=9", "MegaCoinLevel=3");
		Tap("BoostLevel");
		Tap("MegaCoinLevel");
		Assert.Equal(3, S.MegaCoinLevel);
		Assert.Equal(249, S.Coins);
		Assert.Equal("5,000", Game.Text("MegaCoinLevel/Price"));
		Assert.True(S.GetIsObjectiveEarned(GameState.SaveKey.Upgrade0));
		Assert.False(S.GetIsObjectiveEarned(GameState.SaveKey.Upgrade1));
		// At level 3, segments 0 to 2 are lit and segment 3 is hidden.
		Assert.Equal(10f, Game.Find("MegaCoinLevel/MeterBG/Fill3").transform.localPosition.z);
		Assert.Equal(0f, Game.Find("MegaCoinLevel/MeterBG/Fill2").transform.localPosition.z);
	}

	[Fact]
	public void SpiritOfAdventureCountsUpAndEarnsConsumablesAtFive()
	{
		// One purchase is already saved, so the fourth tap here is the fifth overall. It earns the
		// consumables objective, and its log is the only one carrying the report.
		Open("Coins=2500", "TotalSoAsBought=1");
		for (int i = 1; i <= 5; i++) {
			Assert.Equal(i == 4, Tap("SpiritOfAdventureCount").Contains("adventuresspirit 1"));
			Assert.Equal(System.Math.Min(i, 4).ToString(), Game.Text("SpiritOfAdventureCount/Count"));
			Assert.Equal(i >= 4, S.GetIsObjectiveEarned(GameState.SaveKey.Consumables1));
			// Dropping to 499 coins makes the fifth tap fail: the count stays at 4 and no coins
			// are taken.
			if (i == 4) S.Coins = 499;
		}
		Assert.Equal(499, S.Coins);
		Assert.Equal(4, S.GetInt(GameState.SaveKey.SpiritOfAdventureCount));
	}

	[Fact]
	public void CharacterIsBoughtSelectedAndItsMeshReplacesTheRunners()
	{
		Open("Coins=14999");
		// Character9 costs more than 14,999 and stays locked. Character2 takes 10,000, leaving
		// 4,999.
		Tap("Character9");
		Assert.Equal("Unlock", Up("Character9"));
		Tap("Character2");
		Assert.Equal(4999, S.Coins);
		Assert.Equal(2, S.CurrentCharacter);
		Assert.Equal("Active", Up("Character2"));
		Assert.Equal("Activate", Up("Character0"));
		// The mesh swap happens on a later frame. After 0.1 s the runner holds only the backpack
		// and the new clone.
		Game.Run("wait 0.1");
		Assert.Equal("AdventurerMesh-2(Clone)", Adventurer.Instance.CurrentAdventurerMesh.name);
		Assert.Equal(new[] { "Backpack", "AdventurerMesh-2(Clone)" }, Kids("Runner"));
		Assert.Null(EngineHost.Find("AdventurerMesh-0"));
		// Tapping an owned character selects it without charge, and the restart shows the
		// selection was saved.
		Tap("Character0");
		Assert.Equal(0, S.CurrentCharacter);
		Assert.Equal(4999, S.Coins);
		Assert.Equal(new[] { "Backpack", "AdventurerMesh-0(Clone)" }, Kids("Runner"));
		Game.Restart();
		Game.Run("send MainMenuPanel OnStorePressed");
		Assert.Equal("Activate", Up("Character2"));
		Assert.Equal("Active", Up("Character0"));
	}

	[Fact]
	public void WallpaperIsBoughtAndDownloadsOnlyOnNook()
	{
		Open("Coins=2999");
		// Without NOOK set, a bought wallpaper saves no file, and its button switches to Download.
		Assert.DoesNotContain("Wallpaper saved", Tap("Wallpaper0") + Game.Run("wait 0.1"));
		Assert.Equal("Download", Up("Wallpaper0"));
		GameState.NOOK = true;
		// With NOOK set, buying a wallpaper or tapping an owned one saves the file. Wallpaper3
		// costs more than the 999 left, so it is neither bought nor saved.
		Assert.Contains("Wallpaper saved: SR-wallpaper-nook-Grizzly.png", Tap("Wallpaper2") + Game.Run("wait 0.1"));
		Assert.Equal(999, S.Coins);
		Assert.Contains("Wallpaper saved: SR-wallpaper-nook-beware.png", Tap("Wallpaper0") + Game.Run("wait 0.1"));
		Assert.DoesNotContain("Wallpaper saved", Tap("Wallpaper3") + Game.Run("wait 0.1"));
		Assert.False(S.GetBool(GameState.SaveKey.Wallpaper3));
		Assert.Equal(999, S.Coins);
	}

	[Fact]
	public void GearPaysBySplitBarBandAndFillsTwoSlots()
	{
		Open("Coins=1000", "GrubCount=7");
		// Taps at 0.31 and 0.85 buy nothing, and the Toboggan and HikingBoots taps leave both
		// balances untouched. Then CoinCounter at 0.29 and ConstructionHat at 0.87 use up all 1000
		// coins and 7 grubs.
		Tap("GearCoinCounter", 0.31f);
		Tap("GearCoinCounter", 0.85f);
		Assert.False(S.GetBool(GameState.SaveKey.GearCoinCounter));
		Tap("GearToboggan", 0.29f);
		Tap("GearHikingBoots", 0.87f);
		Assert.Equal(1000, S.Coins);
		Assert.Equal(7, S.GrubCount);
		Tap("GearCoinCounter", 0.29f);
		Tap("GearConstructionHat", 0.87f);
		Assert.Equal(0, S.Coins + S.GrubCount);
		// The two purchases fill slot 0 and slot 1 in that order.
		Assert.Equal(StoreItem.Gear.CoinCounter, S.GetGearAtIndex(0));
		Assert.Equal(StoreItem.Gear.ConstructionHat, S.GetGearAtIndex(1));
		Assert.Equal("Unequip", Up("GearConstructionHat"));
		// A middle tap on equipped gear unequips it and frees its slot.
		Tap("GearCoinCounter", 0.5f);
		Assert.Equal(StoreItem.Gear.None, S.GetGearAtIndex(0));
		Assert.Equal("Equip", Up("GearCoinCounter"));
		S.Coins = 3000;
		// The new purchase takes the free slot 0. Equipping CoinCounter with both slots full then
		// puts it in slot 0 and unequips the boots.
		Tap("GearHikingBoots");
		Assert.Equal(StoreItem.Gear.HikingBoots, S.GetGearAtIndex(0));
		Tap("GearCoinCounter", 0.5f);
		Assert.Equal(StoreItem.Gear.CoinCounter, S.GetGearAtIndex(0));
		Assert.Equal(StoreItem.Gear.ConstructionHat, S.GetGearAtIndex(1));
		Assert.Equal("Equip", Up("GearHikingBoots"));
		Game.Restart();
		Game.Run("send MainMenuPanel OnStorePressed");
		Assert.Equal("Unequip", Up("GearCoinCounter"));
		Assert.Equal("Equip", Up("GearHikingBoots"));
		// Gear the player cannot pay for opens the more-coins panel instead.
		Tap("GearRib");
		Assert.True(Game.Find("MoreCoinsPanel").activeInHierarchy);
		Assert.False(S.GetBool(GameState.SaveKey.GearRib));
	}

	[Fact]
	public void GearNoteAtThirdAndSixthAndObjectivesAtSixAndTen()
	{
		// TotalGearBought starts at 1, so n counts lifetime purchases. The note appears on the 3rd
		// and 6th, GearBought1 is earned from the 6th and GearBought2 from the 10th.
		Open("Coins=100000", "TotalGearBought=1");
		string[] gear = { "Toboggan", "Flare", "GPS", "MiningCart", "Kayak", "TreasureMap", "MarathonNumber", "RocketShoes", "SquirrelSuit" };
		for (int n = 2; n <= 10; n++) {
			Tap("Gear" + gear[n - 2]);
			// A world y of 7 marks the note as shown; Escape clears it before the next purchase.
			bool note = Game.Find("InGameNotification").transform.position.y == 7;
			Assert.Equal(n == 3 || n == 6, note);
			if (note) Assert.Equal("New Gear", Game.Text("Header"));
			Game.Run("key Escape");
			Assert.Equal(n >= 6, S.GetIsObjectiveEarned(GameState.SaveKey.GearBought1));
			Assert.Equal(n >= 10, S.GetIsObjectiveEarned(GameState.SaveKey.GearBought2));
		}
	}

	[Fact]
	public void FlagIsBoughtEquippedAndReequippedByATap()
	{
		Open("Coins=8999");
		// Flag2 takes 6,000 of the 8,999 coins, and Flag3 costs more than the 2,999 left.
		Tap("Flag2");
		Assert.Equal(GameState.SaveKey.Flag2, S.CurrentFlag);
		Assert.Equal("Equipped", Up("Flag2"));
		Tap("Flag1");
		Assert.Equal("Equip", Up("Flag2"));
		Tap("Flag3");
		Assert.Equal(2999, S.Coins);
		Assert.Equal("Buy", Up("Flag3"));
		// Retapping an owned flag equips it again without charge, and the choice survives a
		// restart.
		Tap("Flag2");
		Assert.Equal(GameState.SaveKey.Flag2, S.CurrentFlag);
		Assert.Equal(2999, S.Coins);
		Game.Restart();
		Assert.Equal(GameState.SaveKey.Flag2, S.CurrentFlag);
	}

	[Fact]
	public void LevelUpAndSupplyDropArePaidInGrubsUpToLevel75()
	{
		Open("GrubCount=4", "CurrentLevel=36");
		// The price label uses the singular for one grub. The price rises to 2 at level 37.
		Assert.Equal("1 Grub", Game.Text("LevelUp/Price"));
		Tap("LevelUp");
		Assert.Equal("2 Grubs", Game.Text("LevelUp/Price"));
		Assert.Equal(37, S.CurrentLevel);
		Assert.Equal(3, S.GrubCount);
		S.CurrentLevel = 74;
		// At level 74, the supply drop and the level-up together use the 3 grubs left, reaching
		// 75.
		Tap("SupplyDrop");
		Tap("LevelUp");
		Assert.Equal(75, S.CurrentLevel);
		Assert.Equal(1, S.GetInt(GameState.SaveKey.SupplyDropCount));
		Assert.Equal(0, S.GrubCount);
		S.GrubCount = 1;
		S.CurrentLevel = 74;
		// With only 1 grub, the level-up from 74 fails.
		Tap("LevelUp");
		Assert.Equal(74, S.CurrentLevel);
		S.CurrentLevel = 75;
		S.GrubCount = 9;
		// At 75 the level-up is refused, while the supply drop still sells, taking 1 of 9 grubs.
		Tap("LevelUp");
		Tap("SupplyDrop");
		Assert.Equal(75, S.CurrentLevel);
		Assert.Equal(2, S.GetInt(GameState.SaveKey.SupplyDropCount));
		Assert.Equal(8, S.GrubCount);
		Assert.Equal("Top Level Reached", Up("LevelUp"));
	}

	[Fact]
	public void StoreBadgeCountsWhatIsAffordableAndMoreCoinsBadgeTheOffersLeft()
	{
		Game.Start("Coins=250", "GrubCount=6", "MegaCoinLevel=10", "IsLikedOnFacebook=1");
		// With 250 coins and 6 grubs, four items are affordable. The badge is shown at z -0.5 and
		// parked at z 1000 when the count is 0.
		Assert.Equal("4", Game.Text("StoreBadge/Count"));
		Assert.Equal(-0.5f, Game.Find("StoreBadge").transform.localPosition.z);
		Assert.Equal("1", Game.Text("MoreCoinsBadge/Count"));
		S.Coins = 0;
		// The test fires the coins and grubs events after each change so the badge recounts.
		StoreItem.FireEventCoinsUpdated();
		Assert.Equal("1", Game.Text("StoreBadge/Count"));
		S.GrubCount = 5;
		StoreItem.FireEventGrubsUpdated();
		Assert.Equal("0", Game.Text("StoreBadge/Count"));
		Assert.Equal(1000f, Game.Find("StoreBadge").transform.localPosition.z);
		Game.Restart();
		Assert.Equal("1", Game.Text("MoreCoinsBadge/Count"));
		S.LikedF84GamesOnFacebook = true;
		S.Coins = 1;
		VungleManager.instance.rewardsAvailable = true;
		// The more-coins badge is recounted when the main menu is brought in again.
		Game.Run("send UIPanelManager BringIn StorePanel", "send UIPanelManager BringIn MainMenuPanel");
		Assert.Equal("1", Game.Text("MoreCoinsBadge/Count"));
		VungleManager.instance.rewardsAvailable = false;
		S.Coins = 2;
		Game.Run("send UIPanelManager BringIn StorePanel", "send UIPanelManager BringIn MainMenuPanel");
		Assert.Equal(1000f, Game.Find("MoreCoinsBadge").transform.localPosition.z);
	}
}
