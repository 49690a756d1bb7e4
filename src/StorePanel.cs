using UnityEngine;

/// <summary>
/// The store. Selecting a gear equips it into the first empty slot (slot 0 when both are full) or
/// unequips it when it is already equipped.
/// </summary>
public class StorePanel : MonoBehaviour {
	
	public UIScrollList ScrollList;
	public SherpaPopup LevelUpPopup;
	
	// Set before bringing in the store to open it at the first gear item.
	public static bool IsScrollingToGear = false;
	
	private void OnEnable() {
		StoreItem.GearSelected += OnGearSelected;
		StoreItem.LevelBought += LevelUpPopup.Show;
		
		if (IsScrollingToGear) {
			IsScrollingToGear = false;
			for (int i = 0; i < ScrollList.Count; i++) {
				StoreItem item = ScrollList.GetItem(i).gameObject.GetComponent<StoreItem>();
				if (item != null && item.Type == StoreItem.ItemType.Gear) {
					ScrollList.ScrollToItem(i, 0);
					break;
				}
			}
		}
	}
	
	private void OnDisable() {
		StoreItem.GearSelected -= OnGearSelected;
		StoreItem.LevelBought -= LevelUpPopup.Show;
	}
	
	private void OnGearSelected(StoreItem.Gear gear) {
		GameState gameState = GameState.Instance;
		if (gameState.IsGearEquipped(gear)) {
			gameState.SetGearAtIndex(gameState.GetGearAtIndex(0) == gear ? 0 : 1, StoreItem.Gear.None);
		} else if (gameState.GetGearAtIndex(0) == StoreItem.Gear.None) {
			gameState.SetGearAtIndex(0, gear);
		} else if (gameState.GetGearAtIndex(1) == StoreItem.Gear.None) {
			gameState.SetGearAtIndex(1, gear);
		} else {
			gameState.SetGearAtIndex(0, gear);
		}
	}
}
