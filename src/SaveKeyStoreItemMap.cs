using System;

/// <summary>
/// Maps each gear to its save key; the key is the gear's name with "Gear" in front.
/// </summary>
public static class SaveKeyStoreItemMap {
	
	public static GameState.SaveKey GetSaveKeyByGear(StoreItem.Gear gear) {
		return (GameState.SaveKey)Enum.Parse(typeof(GameState.SaveKey), "Gear" + gear);
	}
	
	/// <summary>
	/// Any key that is not a gear key gives Gear.None.
	/// </summary>
	public static StoreItem.Gear GetGearBySaveKey(GameState.SaveKey saveKey) {
		string name = saveKey.ToString();
		StoreItem.Gear gear;
		if (name.StartsWith("Gear") && Enum.TryParse(name.Substring(4), out gear)) {
			return gear;
		}
		return StoreItem.Gear.None;
	}
}
