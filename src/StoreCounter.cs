/*
 * Shows how many store items the player can currently buy, recounting whenever the coin or grub
 * balance changes. The count, the last balances seen and the item list are static, so every
 * counter shares one result, and a counter that sees unchanged balances reuses it instead of
 * recounting. The item list is filled once, from the first caller's store panel, and stays filled.
 * Enabled counters listen to the StoreItem balance events.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreCounter : MonoBehaviour
{
    public StorePanel storePanel;
    public SpriteText countText;    
    public bool updateOnFirstRun = false;

    /// <summary>
    /// Start at -1 so the first update recounts unless a balance is also -1.
    /// </summary>
    public static long lastCoinCheckValue = -1;
    public static long lastPremiumCheckValue = -1;
    public static int affordableItems = 0;
    public static List<StoreItem> storeItems = new List<StoreItem>();

    private bool firstRun = true;

    private void OnEnable()
    {
        // The first enable skips the update unless updateOnFirstRun is set; every later enable
        // updates before subscribing.
        if ((!firstRun || updateOnFirstRun))
            updateCounter();
            
        if (firstRun)
        {   
            firstRun = false;
        }
        StoreItem.CoinsUpdated += updateCounter;
        StoreItem.GrubsUpdated += updateCounter;
    }

    private void OnDisable()
    {
        StoreItem.CoinsUpdated -= updateCounter;
        StoreItem.GrubsUpdated -= updateCounter;
    }

    public void updateCounter()
    {
        // quick out if the coin value and premium grub values are the same
        // this will be the case if this is re-entered by multiple store items
        // being bought
        if (lastCoinCheckValue == GameState.Instance.Coins && lastPremiumCheckValue == GameState.Instance.GrubCount)
        {   
            Vector3 countPos = gameObject.transform.localPosition;
            // The badge sits at z 1000 when nothing is affordable and at z -0.5 otherwise, the
            // same rule applied at the end of a full count.
            countPos.z = (affordableItems == 0 ? 1000.0f : -0.5f);
            gameObject.transform.localPosition = countPos;
            
            countText.Text = affordableItems.ToString();
            return;    
        }
        
        // capture our check values
        lastCoinCheckValue = GameState.Instance.Coins;
        lastPremiumCheckValue = GameState.Instance.GrubCount;
        affordableItems = 0;
        
        // Built only when empty; because the list is static, items from another panel's scroll
        // list are never added once it has entries.
        if (storeItems.Count == 0)
        {
            int childCount = storePanel.ScrollList.sceneItems.Length;
            for (int i = 0; i < childCount; ++i)
            {
                GameObject childGO = storePanel.ScrollList.sceneItems[i];
                if (childGO)
                {
                    StoreItem childSI = storePanel.ScrollList.sceneItems[i].GetComponent<StoreItem>();
                    if (childSI)
                        storeItems.Add(childSI);
                }
            }
        }
        
        int storeItemCount = storeItems.Count;
        for (int i = 0; i < storeItemCount; i++)
        {
            StoreItem scriptSI = storeItems[i];
            if (scriptSI && itemIsAvailable(scriptSI))
            {
                if (scriptSI.Type == StoreItem.ItemType.PowerUp)
                {
                    // Power-ups are priced by their saved meter level, used as the index into
                    // MeterCosts, and can only be bought with coins.
                    int meterUpgradeCost = StoreItem.MeterCosts[GameState.Instance.GetInt(scriptSI.SaveKey)];
                    if (lastCoinCheckValue >= meterUpgradeCost && meterUpgradeCost > 0)
                    {
                        affordableItems++;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                { 
                    // Coins are tried first, then grubs, and an item counts once either way. With
                    // 300 coins, 10 grubs, Cost 500 and GrubCost 5, it counts through grubs. A
                    // price of 0 never counts.
                    if (lastCoinCheckValue >= scriptSI.Cost && scriptSI.Cost > 0)
                    {        
                        affordableItems++;
                    }
                    else if (lastPremiumCheckValue >= scriptSI.GrubCost && scriptSI.GrubCost > 0)
                    {
                        affordableItems++;
                    }                  
                }
            }
        }

        countText.Text = affordableItems.ToString();
        // needed to make the count appear correctly on iPads
        Vector3 pos = gameObject.transform.localPosition;
        pos.z = (affordableItems == 0 ? 1000.0f : -0.5f);
        gameObject.transform.localPosition = pos;
    }

    private bool itemIsAvailable(StoreItem _item)
    {
        // An item is available while it can still be bought: power-ups until the saved level is
        // 10, utilities always, and gear, characters and flags until their saved flag is set;
        // other types never count.
        switch (_item.Type)
        {
            case StoreItem.ItemType.PowerUp:
            {
                return GameState.Instance.GetInt(_item.SaveKey) != 10;
            }
            case StoreItem.ItemType.Utility:
                return true;
            case StoreItem.ItemType.Gear:
                return !GameState.Instance.GetBool(_item.SaveKey);
            case StoreItem.ItemType.Character:
                return !GameState.Instance.GetBool(_item.SaveKey);
            case StoreItem.ItemType.Flag:
                return !GameState.Instance.GetBool(_item.SaveKey);
            default:
                return false;
        }
    }
}
