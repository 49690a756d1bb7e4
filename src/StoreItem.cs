/*
 * Runs one entry in the in-game store. It shows an item's price, level meter and action label from
 * saved game state, and turns taps on its button into purchases, upgrades or select/equip actions
 * paid in coins or grubs. Start hooks OnInput to the child button and does the first refresh.
 * After that, UpdateButtonState re-reads GameState and rewrites the texts, and moves sprites along
 * z to show or hide them. The private counter holds the per-type state read there, and OnInput
 * branches on it. Purchases raise static events, and ItemChanged makes every enabled StoreItem
 * refresh, so one purchase redraws the whole panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each instance is set up in the inspector with a Type, a SaveKey naming where its state is
/// stored, prices, and the text and sprite objects it rewrites. Most of its behaviour is a switch
/// on Type in UpdateButtonState and OnInput.
/// </summary>
public class StoreItem : MonoBehaviour
{
    /// <summary>
    /// FireEventGearSelected and the Gear branch of UpdateButtonState get a value of this enum from
    /// a save key through SaveKeyStoreItemMap. None is the starting value of LastGearSelected.
    /// </summary>
    public enum Gear
    {
        None            = 0,
        CoinCounter     = 1,
        ConstructionHat = 2,
        HikingBoots     = 3,
        Toboggan        = 4,
        Flare           = 5,
        GPS             = 6,
        MiningCart      = 7,
        Kayak           = 8,
        TreasureMap     = 9,
        MarathonNumber  = 10,
        RocketShoes     = 11,
        SquirrelSuit    = 12,
        Rib = 13,
    }
    
    public enum Utility
    {
        None                = 0,
        Chopper             = 1,
        SuperChopper        = 2,
        Paraglider          = 3,
        SuperParaglider     = 4,
        SpiritOfAdventure   = 5,
        Hercules            = 6,
        Hatchet             = 7,
    }

    /// <summary>
    /// Type picks the branch run by UpdateButtonState and OnInput. Coins, Grubs and the two values
    /// after them have no case there, so such items get no label update or tap action here, and
    /// isOwned reports false for them.
    /// </summary>
    public enum ItemType
    {
        PowerUp         = 0,
        Utility         = 1,
        Character       = 2,
        Wallpaper       = 3,
        Gear            = 4,
        Flag            = 5,
        LevelUp         = 6,
        SupplyDrop      = 7,
        
        // For in app store
        Coins           = 8,
        Grubs           = 9,
        
        FBCreditItemPurchase    = 10,
        FBCreditGearPurchase    = 11,
    }
    

    public string ItemNameKey;
    /// <summary>
    /// For Character, Wallpaper, Gear and Flag this key holds a bool ownership flag. For PowerUp it
    /// holds an int level, and for Utility and SupplyDrop an int count. LevelUp items do not use
    /// it.
    /// </summary>
    public GameState.SaveKey SaveKey;
    public ItemType Type;
    /// <summary>
    /// Coin price for most types, but a grub price for LevelUp and SupplyDrop. PowerUp, LevelUp and
    /// SupplyDrop replace the inspector value at runtime: from MeterCosts, from the level formula,
    /// and with the constant 1.
    /// </summary>
    public int Cost;
    /// <summary>
    /// Price charged by buyItem when the grub side of the split bar is used. Zero leaves
    /// GrubPriceText as it is.
    /// </summary>
    public int GrubCost;
    
    public SpriteText DescriptionText;
    public SpriteText PriceText;
    public SpriteText GrubPriceText;
    public SpriteText UpgradeText;
    public SpriteText UtilityCountText;

    public GameObject   MeterBG;
    /// <summary>
    /// One segment per power-up level, so its length is the maximum level. MeterCosts and each
    /// PowerUpDescriptions array have 11 entries indexed by level, so this array must have at most
    /// 10 entries for a maxed level to stay in range.
    /// </summary>
    public GameObject[] MeterFills;

    public MeshRenderer ButtonRenderer;

    public AudioClip SndBuy;
    public AudioClip SndGrubBuy;
    public AudioClip SndSelect;
    public AudioClip VoSweet;

    //If it has an equip status (character, gear, flag), this object is
    //moved forward when equipped and pushed back otherwise
    public GameObject EquippedSprite;
    public GameObject Icon;
    /// <summary>
    /// Added to Cost to give SupplyDropWeight.
    /// </summary>
    public int SupplyDropWeightOffset;
    
    public GameObject SplitBuyBar;
    public GameObject LongBuyBar;
    

    /// <summary>
    /// Shared by all instances. FireEventGearSelected sets it, but only while GearSelected has at
    /// least one handler.
    /// </summary>
    public static Gear LastGearSelected = Gear.None;
    /// <summary>
    /// Localized name of the gear last selected in OnInput or bought in buyItem.
    /// </summary>
    public static string NameOfLastGearSelected = string.Empty;
    

    /// <summary>
    /// Looked up through Localization on each read rather than cached.
    /// </summary>
    public string ItemName { get { return Localization.instance.Get(ItemNameKey); } }
    /// <summary>
    /// Example: Cost 300 with an offset of -100 gives 200. For PowerUp, LevelUp and SupplyDrop
    /// items Cost changes at runtime, so the weight changes too.
    /// </summary>
    public int SupplyDropWeight { get { return (Cost + SupplyDropWeightOffset) ; } }
    
    /// <summary>
    /// Only Character, Wallpaper, Gear and Flag have a stored ownership flag. Every other type
    /// reports false.
    /// </summary>
    public bool isOwned
    {
        get
        { 
            switch(Type)
            { 
                case ItemType.Character:
                case ItemType.Wallpaper:
                case ItemType.Gear:
                case ItemType.Flag:
                    return GameState.Instance.GetBool(SaveKey);
                
                case ItemType.PowerUp:
                    return false;
                    
				case ItemType.Utility:
					return false;
                    
				case ItemType.LevelUp:
					return false;
                    
                case ItemType.SupplyDrop:
                    return false;
                    
                case ItemType.Coins:
                    return false;
                    
                case ItemType.Grubs:
                    return false;
                    
                default:
                    return false;
            } 
        }
    } 
    
    /// <summary>
    /// Coin price of the next power-up level, indexed by the current saved level. At level 0 the
    /// next upgrade costs 250, at level 1 it costs 1000, and so on. Start and OnInput both index it
    /// with the level.
    /// </summary>
    public static int[] MeterCosts = new int[] { 250, 1000, 2500, 5000, 7500, 10000, 12500, 15000, 17500, 20000, 999999 };

    /// <summary>
    /// Localization keys for the description at each power-up level, indexed by the same saved
    /// level as MeterCosts. UpdateButtonState throws KeyNotFoundException for a PowerUp item whose
    /// SaveKey is not one of these four keys.
    /// </summary>
    public static Dictionary<GameState.SaveKey, string[]> PowerUpDescriptions = new Dictionary<GameState.SaveKey, string[]> 
    {
        { GameState.SaveKey.MegaCoinLevel, new string[] 
        { 
            "StorePanel.MegaCoin.01", 
            "StorePanel.MegaCoin.02", 
            "StorePanel.MegaCoin.03", 
            "StorePanel.MegaCoin.04", 
            "StorePanel.MegaCoin.05", 
            "StorePanel.MegaCoin.06",
            "StorePanel.MegaCoin.07",
            "StorePanel.MegaCoin.08",
            "StorePanel.MegaCoin.09",
            "StorePanel.MegaCoin.10",
            "StorePanel.MegaCoin.11"
        } },
        { GameState.SaveKey.CoinMagnetLevel, new string[] 
        { 
            "StorePanel.CoinMagnet.01", 
            "StorePanel.CoinMagnet.02", 
            "StorePanel.CoinMagnet.02", 
            "StorePanel.CoinMagnet.02", 
            "StorePanel.CoinMagnet.03", 
            "StorePanel.CoinMagnet.02",
            "StorePanel.CoinMagnet.02",
            "StorePanel.CoinMagnet.02",
            "StorePanel.CoinMagnet.02",
            "StorePanel.CoinMagnet.04",
            "StorePanel.CoinMagnet.05"
        } },
        { GameState.SaveKey.BoostLevel, new string[] 
        { 
            "StorePanel.BoostLevel.01", 
            "StorePanel.BoostLevel.02", 
            "StorePanel.BoostLevel.03", 
            "StorePanel.BoostLevel.04", 
            "StorePanel.BoostLevel.05", 
            "StorePanel.BoostLevel.06",
            "StorePanel.BoostLevel.07",
            "StorePanel.BoostLevel.08",
            "StorePanel.BoostLevel.09",
            "StorePanel.BoostLevel.10",
            "StorePanel.BoostLevel.11"
        } },
        { GameState.SaveKey.CoinValueLevel, new string[] 
        { 
            "StorePanel.CoinLevel.01", 
            "StorePanel.CoinLevel.02", 
            "StorePanel.CoinLevel.03", 
            "StorePanel.CoinLevel.04", 
            "StorePanel.CoinLevel.05", 
            "StorePanel.CoinLevel.06",
            "StorePanel.CoinLevel.07",
            "StorePanel.CoinLevel.08",
            "StorePanel.CoinLevel.09",
            "StorePanel.CoinLevel.10",
            "StorePanel.CoinLevel.11"
        } }
    };

    private static string[,] WallpaperURLS = new string[3,4] 
        {  {    "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-beware.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-BG.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-Grizzly.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-logo.png"     }, 

            {   "http://www.download-site.example/wallpapers/SR-wallpaper-ipad-beware.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-ipad-BG.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-ipad-Grizzly.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-ipad-logo.png"       },

            {   "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-5-beware.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-5-BG.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-5-Grizzly.png", 
                "http://www.download-site.example/wallpapers/SR-wallpaper-iphone-5-logo.png"   }  };


    /// <summary>
    /// Per-type state refreshed by UpdateButtonState: the level for PowerUp, the owned count for
    /// Utility, and 0 or 1 ownership for Character, Wallpaper, Gear and Flag. OnInput and
    /// ShowCorrectButtons read it, so it is only valid once Start has run the first refresh.
    /// </summary>
    private int counter;
    /// <summary>
    /// Local positions of MeterFills recorded in Start, and only for PowerUp items. For other types
    /// it stays null.
    /// </summary>
    private Vector3[] fillPositions;

    //so we don't do INIT stuff on first wake for ENABLE
    private bool hasBeenInitialized = false;

    //EVENTS
    public delegate void ItemEventHandler();
    /// <summary>
    /// The events are static, so handlers hear about every StoreItem, not one instance. Each
    /// FireEvent helper below skips the call when nobody is subscribed.
    /// </summary>
    public static event ItemEventHandler CoinsUpdated;
    public static event ItemEventHandler GrubsUpdated;
    /// <summary>
    /// Every enabled StoreItem subscribes in OnEnable, so raising this refreshes all of them.
    /// </summary>
    public static event ItemEventHandler ItemChanged;
    public static event ItemEventHandler NotEnoughCoins;
    public static event ItemEventHandler NotEnoughGrubs;
    public delegate void GearEventHandler(Gear gear);
    public static event GearEventHandler GearSelected;
	public static event ItemEventHandler SupplyDropBought;
    public static event ItemEventHandler LevelBought;
    public static event ItemEventHandler DownloadingWallpaper;

    //
    //  FireEvent()
    //
    public static void FireEventCoinsUpdated()
    {
        // The null check avoids a NullReferenceException when no handler is attached. The same
        // pattern repeats in each FireEvent method.
        if (CoinsUpdated != null)
        {
            CoinsUpdated();
        }
    }
    
    //
    //  FireEvent()
    //
    public static void FireEventGrubsUpdated()
    {
        if (GrubsUpdated != null)
        {
            GrubsUpdated();
        }
    }
    
    //
    //  FireEvent()
    //
    public static void FireEventItemChanged()
    {
        if (ItemChanged != null)
        {
            ItemChanged();
        }
    }
    
    //
    //  FireEvent()
    //
    public static void FireEventNotEnoughCoins()
    {
        if (NotEnoughCoins != null)
        {
            NotEnoughCoins();
        }
    }
    
    //
    //  FireEvent()
    //
    public static void FireEventNotEnoughGrubs()
    {
        if (NotEnoughGrubs != null)
        {
            NotEnoughGrubs();
        }
    }

    //
    //  FireEvent()
    //
    public static void FireEventGearSelected(GameState.SaveKey saveKey)
    {
        if (GearSelected != null)
        {
            // The mapping and the LastGearSelected update sit inside the check, so with no
            // subscribers LastGearSelected keeps its old value.
            Gear gear = SaveKeyStoreItemMap.GetGearBySaveKey(saveKey);
            LastGearSelected = gear;
            GearSelected(gear);
        }
    }

    //
    //  FireEvent()
    //
    public static void FireEventSupplyDropBought()
    {
        if (SupplyDropBought != null) {
            SupplyDropBought();
        }
    }
    
    //
    //  FireEvent()
    //
    public static void FireEventLevelBought()
    {
        if (LevelBought != null) {
            LevelBought();
        }
    }
    
    
    //
    //  FireEvent()
    //
    public static void FireEventDownloadingWallpaper()
    {
        if (DownloadingWallpaper != null)
        {
            DownloadingWallpaper();
        }
    }
    
    //
    //  OnEnable()
    //
    private void OnEnable()
    {
        // Subscribing here and removing the handler in OnDisable keeps disabled or destroyed items
        // off the static event's invocation list.
        ItemChanged += OnItemChanged;
        // On first activation OnEnable runs before Start, and a refresh then would read
        // fillPositions before Start builds it. So the first refresh is left to Start, and only
        // later re-enables refresh here.
        if (hasBeenInitialized)
        {
            UpdateButtonState();
        }
    }

    //
    //  OnDisable()
    //
    private void OnDisable()
    {
        ItemChanged -= OnItemChanged;
    }

    //
    //  Start()
    //
    void Start()
    {
        // Needs a UIActionBtn among the children, or the next line throws. Taps on that button
        // arrive in OnInput.
        var btn = GetComponentInChildren<UIActionBtn>();
        btn.AddInputDelegate(OnInput);

        if (Type == ItemType.PowerUp)
        {
            // Price of the next level from the saved level; for example, saved level 2 gives 2500.
            Cost = MeterCosts[GameState.Instance.GetInt(SaveKey)];
        
            // The segment positions are captured once so UpdateButtonState can put a segment back
            // after pushing it to z 10.
            fillPositions = new Vector3[MeterFills.Length];
            for (int i = 0; i < fillPositions.Length; i++)
            {
                fillPositions[i] = MeterFills[i].transform.localPosition;
            }
        }
        // Set before the first refresh so that later OnEnable calls refresh as well.
        hasBeenInitialized = true;
        UpdateButtonState();
     }
     

    //
    //  ShowCorrectButtons()
    //
    private void ShowCorrectButtons()
    {
        // Power-up and utility items keep their bars as placed in the scene, and types not listed
        // do nothing here. This runs only when both bars exist.
        switch(Type)
        {
            case ItemType.PowerUp: break;
            case ItemType.Utility: break;
            case ItemType.Character:
            case ItemType.Gear:
            case ItemType.Flag:
                float splitBarZ = 0;
                float longBarZ = 0;
            
                // An owned item (counter 1) brings the long bar forward to z -1 and pushes the
                // split coin/grub bar to -50. An unowned item shows the split bar at -2 and hides
                // the long bar at -50. OnInput compares the split bar's z with -45 to tell which
                // layout is showing.
                if (counter == 1)
                {
                    longBarZ = -1;
                    splitBarZ = -50;
                }
                else
                {
                    longBarZ = -50;
                    splitBarZ = -2;
                }
                
                LongBuyBar.transform.localPosition = new Vector3(LongBuyBar.transform.localPosition.x,
                                                                    LongBuyBar.transform.localPosition.y,
                                                                    longBarZ);
                                                                    
                SplitBuyBar.transform.localPosition = new Vector3(SplitBuyBar.transform.localPosition.x,
                                                                    SplitBuyBar.transform.localPosition.y,
                                                                    splitBarZ);
            break;
        }
        
    }
    //
    //	UpdateButtonState()
    //
    private void UpdateButtonState()
    {
        //  Power up
        switch(Type)
        {
            case ItemType.PowerUp:
            {
                // The saved level is the index into both the description table and MeterCosts.
                counter = GameState.Instance.GetInt(SaveKey);
                DescriptionText.Text = Localization.instance.Get(PowerUpDescriptions[SaveKey][counter]);
                // Below the maximum, the next level's price is shown. At the maximum the price
                // text is pushed back to z 10, and if all four power-ups have reached the meter
                // length, the all-upgrades achievement is reported again on every refresh.
                if (counter < fillPositions.Length)
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.Upgrade");
                    // The n0 format adds group separators and no decimals, so 2500 shows as 2,500
                    // under an English culture.
                    PriceText.Text = MeterCosts[counter].ToString("n0");
                }
                else
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.FullyUpgraded");
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                    if (GameState.Instance.MegaCoinLevel == fillPositions.Length && 
                        GameState.Instance.CoinMagnetLevel == fillPositions.Length && 
                        GameState.Instance.BoostLevel == fillPositions.Length &&
                        GameState.Instance.CoinValueLevel == fillPositions.Length)
                    {
                        F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.Upgrade1", 1.0f);
                    }
                }

                // Show the value bars
                for (int i = 0; i < fillPositions.Length; i++)
                {
                    // Segments below the level go back to their recorded place and the rest are
                    // pushed back. For example, level 3 shows segments 0, 1 and 2.
                    if (i < counter)
                    {
                        MeterFills[i].transform.localPosition = fillPositions[i];
                    }
                    else
                    {
                        Vector3 pos = fillPositions[i];
                        pos.z = 10;
                        MeterFills[i].transform.localPosition = pos;
                    }
                }
            }
            break;
            
            case ItemType.Utility:
            {
                // For utilities the counter is the number owned, shown in UtilityCountText.
                counter = GameState.Instance.GetInt(SaveKey);
                 // The single-use label is written only when there is no split bar. Otherwise
                 // UpgradeText keeps its scene text.
                 if (SplitBuyBar == null)
                 {
				UpgradeText.Text = Localization.instance.Get("StorePanel.SingleUse");
                 }
                PriceText.Text = Cost.ToString("n0");
                UtilityCountText.Text = counter.ToString();
            }
            break;
            
            case ItemType.Character:
            {
                // Ownership as 0 or 1, which ShowCorrectButtons and OnInput branch on.
                counter = GameState.Instance.GetBool(SaveKey) ? 1 : 0;
                // equipPos stays zero when there is no EquippedSprite, and is then never applied.
                Vector3 equipPos = Vector3.zero;
                if (EquippedSprite != null)
                    equipPos = EquippedSprite.transform.localPosition;
                    
                // When owned, the price is hidden and the sprite comes forward to z -2 for the
                // current character, or goes back to z 5 for the others.
                if (counter == 1)
                {
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                
                    // Selected character
                    int index = GameState.GetCharacterIndex(SaveKey);
                    if (GameState.Instance.CurrentCharacter == index)
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Active");
                        equipPos.z = -2;
                    }
                    else
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Activate");
                        equipPos.z = 5;
                    }

                }
                else
                {
                    // Unowned characters show the unlock label and their coin price, with the
                    // sprite pushed back.
                    UpgradeText.Text = Localization.instance.Get("StorePanel.Unlock");
                    PriceText.Text = Cost.ToString("n0");
                    equipPos.z = 5;
                }
                
                if (EquippedSprite != null)
                    EquippedSprite.transform.localPosition = equipPos ;
          }
            break;
            
            case ItemType.Wallpaper:
            {
                // An owned wallpaper offers a download in place of a price.
                counter = GameState.Instance.GetBool(SaveKey) ? 1 : 0;

                if (counter == 1)
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.Download");
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                }
                else
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.Unlock");
                    PriceText.Text = Cost.ToString("n0");
                }
            }
            break;
            
            case ItemType.Gear:
            {
                counter = GameState.Instance.GetBool(SaveKey) ? 1 : 0;
                 Vector3 equipPos = Vector3.zero;
                if (EquippedSprite != null)
                    equipPos = EquippedSprite.transform.localPosition;
                    
                if (counter == 1)
                {
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                
                    // Gear owned
                    Gear index = SaveKeyStoreItemMap.GetGearBySaveKey(SaveKey);
                    // The equip state is looked up with the Gear value mapped from this item's
                    // SaveKey.
                    if (GameState.Instance.IsGearEquipped(index))
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Unequip");
                        equipPos.z = -2;
                    }
                    else                    
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Equip");
                        equipPos.z = 5;
                    }
                }
                else
                {
                    equipPos.z = 5;
                    // The GearRib item gets its own label and no price. OnInput opens
                    // MoreCoinsPanel for it instead of buying.
                    if (SaveKey != GameState.SaveKey.GearRib)
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Purchase");
                        PriceText.Text = Cost.ToString("n0");
                    }
                    else
                    {
                          UpgradeText.Text = Localization.instance.Get("StorePanel.PurchaseRib");
                    }
                }
                
                if (EquippedSprite != null)
                    EquippedSprite.transform.localPosition = equipPos ;
            }
            break;
            
            case ItemType.Flag:
            {
                counter = GameState.Instance.GetBool(SaveKey) ? 1 : 0;
                 Vector3 equipPos = Vector3.zero;
                if (EquippedSprite != null)
                    equipPos = EquippedSprite.transform.localPosition;
                
                // Only the flag whose SaveKey equals CurrentFlag is shown as equipped, so at most
                // one flag sprite is forward at a time.
                if (counter == 1)
                {
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                
                    // Flag owned
                    if (GameState.Instance.CurrentFlag == SaveKey)
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Equipped");
                        equipPos.z = -2;
                    }
                    else
                    {
                        UpgradeText.Text = Localization.instance.Get("StorePanel.Equip");
                        equipPos.z = 5;
                    }
                }
                else
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.Purchase");
                    equipPos.z = 5;
                    PriceText.Text = Cost.ToString("n0");
                }
                
                if (EquippedSprite != null)
                    EquippedSprite.transform.localPosition = equipPos ;
            }
            break;
            
            case ItemType.LevelUp:
            {
                // 75 is the level cap. At the cap the price is pushed back and the max label is
                // shown.
                if (GameState.Instance.CurrentLevel < 75)
                {
                    // The grub price is 1 plus the rounded fraction of 75. CurrentLevel 36 gives
                    // 37/75 ≈ 0.49, so the cost is 1. CurrentLevel 37 gives 38/75 ≈ 0.51, so the
                    // cost is 2. Level 74 gives 75/75 = 1, so the cost is 2.
                    float pct = (GameState.Instance.CurrentLevel + 1) / 75.0f;
                    Cost = 1 + Mathf.RoundToInt(pct);
                    UpgradeText.Text = Localization.instance.Get("StorePanel.PurchaseLevel");
                    // Singular label only when the cost is 1.
                    string grubPlural = (Cost <= 1) ? Localization.instance.Get("Generic.Grub") : Localization.instance.Get("Generic.Grubs");
                    PriceText.Text = Cost.ToString("n0") + " " + grubPlural; 
                }
                else
                {
                    UpgradeText.Text = Localization.instance.Get("StorePanel.PurchaseLevelMax");
                    Vector3 pos = PriceText.transform.localPosition;
                    pos.z = 10;
                    PriceText.transform.localPosition = pos;
                }
            }
            break;

			case ItemType.SupplyDrop:
	            {
                    // Supply drops always cost one grub. Cost is reset on every refresh, and
                    // OnInput charges it against GrubCount.
                    Cost = 1;
	            	UpgradeText.Text = Localization.instance.Get("StorePanel.PurchaseSupplyDrop");
	                PriceText.Text = Cost.ToString("n0") + " " + Localization.instance.Get("Generic.Grub");  
	            }
	        break;
        }
        
        // new splits for cost and buttons on some items
        if (SplitBuyBar && LongBuyBar)
            ShowCorrectButtons();
        
        // After the switch, the grub price is written for any type whenever GrubCost is non-zero.
        if (GrubPriceText != null && GrubCost != 0)
        {
            GrubPriceText.Text = GrubCost.ToString("n0");
        }
    }
    
    //
    //  OnInput()
    //
    public void OnInput(ref POINTER_INFO ptr)
    {
        // Only taps act. After any tap, whether it succeeds or not, UpdateButtonState at the end
        // redraws this item.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            //determine if we have two buttons and if we used the left or Right button
            bool payWithCoins = true;
            
            // The x of the input ray origin picks the button. At or below 0.3 pays with coins.
            // Between 0.3 and 0.86 the tap is ignored while the split bar is showing (z -2, above
            // -45). Example: x 0.5 on unowned gear returns here without doing anything.
            if (ptr.ray.origin.x > 0.3)
            {
                if (ptr.ray.origin.x < 0.86 && SplitBuyBar != null)
                {
                    if (SplitBuyBar.transform.localPosition.z > -45)
                    {
                        return;
                    }
                }
            }
            
            // Past 0.86, the grub side is used, but only when a split bar exists. Without one,
            // every tap pays with coins.
            if (ptr.ray.origin.x > 0.86 && SplitBuyBar != null)
            {
                payWithCoins = false;
            }
            
            switch (Type)
            {
                case ItemType.PowerUp:
                    
					// A maxed power-up ignores taps. Otherwise the level goes up and is saved
					// before the coins are taken.
					if (counter < fillPositions.Length){
						if (GameState.Instance.Coins >= Cost)
						{
							counter++;
							GameState.Instance.SetInt(SaveKey, counter);
							
							AudioMgr.Instance.PlayAtVolume( SndBuy, 1.0f );
							
							// The level is also copied into the matching GameState field, which
							// the all-four check below reads. A SaveKey outside these four is
							// saved but not copied.
							switch (SaveKey)
							{
								case GameState.SaveKey.MegaCoinLevel: GameState.Instance.MegaCoinLevel = counter; break;
								case GameState.SaveKey.CoinMagnetLevel: GameState.Instance.CoinMagnetLevel = counter; break;
								case GameState.SaveKey.BoostLevel: GameState.Instance.BoostLevel = counter; break;
								case GameState.SaveKey.CoinValueLevel: GameState.Instance.CoinValueLevel = counter; break;
							}
							
		                    int maxLevel = fillPositions.Length;
				            // Reaching the meter length reports the single-upgrade achievement and
				            // objective. If this purchase completes all four, the combined
				            // achievement and objective are recorded as well.
				            if (counter == maxLevel)
				            {
								F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.Upgrade0", 1.0f);
								GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Upgrade0, true);
	  
	                            if (GameState.Instance.MegaCoinLevel == maxLevel && 
	                                GameState.Instance.CoinMagnetLevel == maxLevel && 
	                                GameState.Instance.BoostLevel == maxLevel &&
	                                GameState.Instance.CoinValueLevel == maxLevel)
	                            {
				                    F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.Upgrade1", 1.0f);
								    GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Upgrade1, true);
	                            }
				            }
				            
							// Cost still holds the price of the level just bought, and is then
							// moved to the next level's price. For example, buying level 1 for 250
							// sets Cost to 1000.
							GameState.Instance.Coins -= Cost;
							
							Cost = MeterCosts[counter];
							
							FireEventCoinsUpdated();
						}
						else
						{
							FireEventNotEnoughCoins();
						}
					}
					
				break;

                
                case ItemType.Utility:
                    buyItem(payWithCoins);
                break;
                
                case ItemType.Character:
                    // counter 0 means not owned, so the item is bought. Otherwise this character
                    // becomes current, its mesh is reloaded and the select sound plays.
                    if (counter == 0){
                        buyItem(payWithCoins);
                    }
                    else
                    {
                        Debug.Log("Character already purchased");
                     
                        // Select character
                        int index = GameState.GetCharacterIndex(SaveKey);
                        GameState.Instance.CurrentCharacter = index;
                        StartCoroutine(LoadCharacter());
                        
                        // Character index 6 also plays the VoSweet voice clip.
                        if (GameState.Instance.CurrentCharacter == 6)
                            AudioMgr.Instance.PlayAtVolume( VoSweet, 1.0f );
                            
                        AudioMgr.Instance.PlayAtVolume( SndSelect, 1.0f );
                        
                        FireEventItemChanged();
                    }
                break;
                
                
                case ItemType.Wallpaper:
                    // Wallpapers are bought with coins whichever side was tapped, and a successful
                    // purchase starts the download at once.
                    if (counter == 0)
                    {
                        if (GameState.Instance.Coins >= Cost)
                        {
                            counter = 1;
                            GameState.Instance.SetBool(SaveKey, true);
                            GameState.Instance.Coins -= Cost;
                            
                            FireEventCoinsUpdated();
                            
                            AudioMgr.Instance.PlayAtVolume( SndBuy, 1.0f );
                            
                            DownloadWallpaper();
                        }
                        else
                        {
                            FireEventNotEnoughCoins();
                        }
                    }
                    else
                    {
                        DownloadWallpaper();
                    }
                break;
                
                 
                case ItemType.Gear:
                    if (counter == 0)
                    {
                        // GearRib is never bought here; the tap opens MoreCoinsPanel.
                        if (SaveKey == GameState.SaveKey.GearRib)
                        {
                            UIPanelManager.instance.BringIn("MoreCoinsPanel");
                        }
                        else
                        {
                            buyItem(payWithCoins);
                        }
                    }
                    else
                    {
                        // This branch does not change equip state itself. It records the name,
                        // raises GearSelected with the mapped Gear, then raises ItemChanged so all
                        // items redraw.
                        NameOfLastGearSelected = ItemName;
                        FireEventGearSelected(SaveKey);
                        FireEventItemChanged();
                    }
                break;
                
                
                case ItemType.Flag:
                    if (counter == 0)
                    {
                        buyItem(payWithCoins);
                    }
                    else
                    {
                        // Selecting an owned flag makes it current. ItemChanged then pushes the
                        // previous flag's sprite back.
                        GameState.Instance.CurrentFlag = SaveKey;
                        FireEventItemChanged();
                    }
                break;

                
                case ItemType.LevelUp:
                    if (GameState.Instance.CurrentLevel < 75)
                    {
                        // The price is the Cost set by the last refresh, so 1 or 2 grubs. The
                        // level goes up before the grubs are taken, and ItemChanged and
                        // LevelBought follow the grub update.
                        if (GameState.Instance.GrubCount >= Cost)
                        {
                            GameState.Instance.CurrentLevel++;
                            GameState.Instance.GrubCount -= Cost;
                            
                            AudioMgr.Instance.PlayAtVolume( SndGrubBuy, 1.0f );
                            
                            FireEventGrubsUpdated();
                            FireEventItemChanged();

                            FireEventLevelBought();
                        }
                        else if (GameState.Instance.CurrentLevel < 75)
                        {
                            FireEventNotEnoughGrubs();
                        }
                    }
                break;

                
                
                case ItemType.SupplyDrop:
                    if (GameState.Instance.GrubCount >= Cost)
                    {
                        // The count is saved and SupplyDropBought is raised before the grub is
                        // taken, so handlers of that event see the new count with the old
                        // GrubCount.
                        int count = GameState.Instance.GetInt(SaveKey) + 1;
                        GameState.Instance.SetInt(SaveKey, count);
                        FireEventSupplyDropBought();
                        GameState.Instance.GrubCount -= Cost;
                        FireEventGrubsUpdated();
                        AudioMgr.Instance.PlayAtVolume( SndGrubBuy, 1.0f );
                    }
                    else
                    {
                        FireEventNotEnoughGrubs();
                    }
                break;
            }
            
            UpdateButtonState();
        }
    }
    
    public void buyItemWithCoins()
    {
           // Fakes a tap at x 0, which OnInput handles as the coin button.
           POINTER_INFO dummyTap = new POINTER_INFO();
           dummyTap.evt = POINTER_INFO.INPUT_EVENT.TAP;
           dummyTap.ray.origin = new Vector3(0, 0, 0);
           OnInput(ref dummyTap);
    }
    
    public void buyItemWithGrubs()
    {
           // Fakes a tap at x 1, past the 0.86 threshold, so OnInput pays with grubs when a split
           // bar exists and with coins otherwise.
           POINTER_INFO dummyTap = new POINTER_INFO();
           dummyTap.evt = POINTER_INFO.INPUT_EVENT.TAP;
           dummyTap.ray.origin = new Vector3(1, 0, 0);
           OnInput(ref dummyTap);
    }
    
    public bool buyItem(bool _withCoins)
    {
        // Picks the price for the currency: Cost for coins, GrubCost for grubs.
        return buyItem(_withCoins, (_withCoins) ? Cost : GrubCost);
    }
    
    public bool buyItem(bool _withCoins, int _forPrice)
    {
      // Charges _forPrice in the chosen currency, records ownership, then runs follow-ups for the
      // type. On failure it raises the matching NotEnough event, changes nothing else, and returns
      // false.
      bool bought = false;
        if (_withCoins == false)
        {
            if (GameState.Instance.GrubCount >= _forPrice)
            {
                // Most types set their ownership flag. Utility counts up from the counter loaded
                // by UpdateButtonState; for example, 2 owned becomes 3 and is saved.
                if (Type != ItemType.Utility)
                {
                    counter = 1;
                    GameState.Instance.SetBool(SaveKey, true);
                }
                else
                {
                    counter += 1;
                    GameState.Instance.SetInt(SaveKey, counter);
                }
                
               GameState.Instance.GrubCount -= _forPrice;
                
                FireEventGrubsUpdated();
                
                AudioMgr.Instance.PlayAtVolume( SndGrubBuy, 1.0f );
                
                bought = true;
            }
            else
            {
                FireEventNotEnoughGrubs();
            }
        }
        else
        {
        
            // Same steps as the grub path, with Coins and the coin sound. The count for Utility is
            // read from the same counter.
            if (GameState.Instance.Coins >= _forPrice)
            {
                if (Type != ItemType.Utility)
                {
                    counter = 1;
                    GameState.Instance.SetBool(SaveKey, true);
                }
                else
                {
                    counter += 1;
                    GameState.Instance.SetInt(SaveKey, counter);
                }
            
                GameState.Instance.Coins -= _forPrice;
                
                FireEventCoinsUpdated();
                    
                AudioMgr.Instance.PlayAtVolume( SndBuy, 1.0f );
                
                bought = true;
            }
            else
            {
                FireEventNotEnoughCoins();
            }
        }
        
        // Follow-ups run only after a completed purchase. ItemChanged is raised last so every item
        // redraws with the new state.
        if (bought)
        {
            switch(Type)
            {
                case ItemType.Gear:
                
                    NameOfLastGearSelected = ItemName;

                    // The lifetime gear count triggers an in-game notification at 3 and 6
                    // purchases and feeds two progress achievements.
                    ++GameState.Instance.TotalGearBought;

                    if (GameState.Instance.TotalGearBought == 3 || GameState.Instance.TotalGearBought == 6)
                    {
                        GameState.Instance.DisplayInGameNotification(GameState.GameNotification.GearNote);
                    }
            
                    // Progress is the fraction of 6 purchases, capped at 1; for example, 3 bought
                    // reports 0.5.
                    float pct = GameState.Instance.TotalGearBought / 6.0f;
                    if (pct > 1.0f) { pct = 1.0f; }
                     F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.huntergatherer", pct);
            
                    if (GameState.Instance.TotalGearBought == 6)
                    {
                        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.GearBought1, true);
                    }

                     // The second achievement uses a fraction of 10; for example, 4 bought reports
                     // 0.4.
                     pct = GameState.Instance.TotalGearBought / 10.0f;
                     F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.superhuntergatherer", pct);
            
                    // The objective is set only once, on the first purchase that brings the total
                    // to 10 or more.
                    if (GameState.Instance.TotalGearBought >= 10 && !GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.GearBought2))
                    {
                        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.GearBought2, true);
                    }
                    
                    // A newly bought gear is announced through GearSelected in the same way as an
                    // owned gear that is selected.
                    FireEventGearSelected(SaveKey);
                    
                break;
                
                case ItemType.Flag:
                    // A newly bought flag becomes current at once.
                    GameState.Instance.CurrentFlag = SaveKey;
                break;
                
                case ItemType.Character:
                
                    // A newly bought character becomes current and its mesh is loaded, as when an
                    // owned one is selected.
                    int index = GameState.GetCharacterIndex(SaveKey);
                    GameState.Instance.CurrentCharacter = index;
                    StartCoroutine(LoadCharacter());
                    if (GameState.Instance.CurrentCharacter == 6) AudioMgr.Instance.PlayAtVolume( VoSweet, 1.0f );
                    
                break;
                
                case ItemType.Utility:
                
                    // Only SpiritOfAdventureCount purchases count toward this five-purchase
                    // progress. 2 bought reports 0.4, values are capped at 1, and the objective is
                    // earned on the fifth.
                    if (SaveKey == GameState.SaveKey.SpiritOfAdventureCount)
                    {
                        ++GameState.Instance.TotalSoAsBought;

                        float spiritPct = GameState.Instance.TotalSoAsBought / 5.0f;
                        if (spiritPct > 1.0f) { spiritPct = 1.0f; }
                        F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.adventuresspirit", spiritPct);
    
                        if (GameState.Instance.TotalSoAsBought == 5)
                        {
                            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Consumables1, true);
                        }
                    }
                    
                break;
            }
            
            FireEventItemChanged();
        }
        
        return bought;
    } 
    
    //
    //  LoadCharacter()
    //
    private IEnumerator LoadCharacter()
    {
        // The previous mesh is detached and destroyed before the new prefab is assigned. This
        // method only sets AdventurerMeshPrefab and creates no instance.
        if (Adventurer.Instance.CurrentAdventurerMesh != null)
        {
            Adventurer.Instance.DetatchObjects(); 
            Destroy(Adventurer.Instance.CurrentAdventurerMesh.gameObject);
        }
        
        // The prefab name comes from the current character index; for example, index 2 loads the
        // Resources path AdventurerMesh-2. If no such asset exists, the as-cast gives null.
        string prefabName = "AdventurerMesh-" + GameState.Instance.CurrentCharacter;
        Adventurer.Instance.AdventurerMeshPrefab = Resources.Load(prefabName) as GameObject;
        
        // Destroy takes effect at the end of the frame, so one frame passes before
        // UnloadUnusedAssets can release the old mesh's assets. Another frame passes before the
        // forced garbage collection.
        yield return null;
        
        Resources.UnloadUnusedAssets();
        
        yield return null;
       
        System.GC.Collect();
    }
    
    //
    //  DownloadWallpaper()
    //
    private void DownloadWallpaper()
    {
		// Does something only when GameState.NOOK is true. Otherwise a purchase or tap ends
		// without any download.
		if (GameState.NOOK){
			string id = "SR-wallpaper-nook-beware";
			// Maps the four wallpaper save keys to image ids. Any other key keeps the first id.
			switch (SaveKey)
			{
				case GameState.SaveKey.Wallpaper0: 
					id = "SR-wallpaper-nook-beware";
				break;
				case GameState.SaveKey.Wallpaper1: 
					id = "SR-wallpaper-nook-BG";
				break;
				case GameState.SaveKey.Wallpaper2: 
					id = "SR-wallpaper-nook-Grizzly";
				break;
				case GameState.SaveKey.Wallpaper3: 
					id = "SR-wallpaper-nook-logo";
				break;
			}
			// Raised before the save coroutine is started on this component.
			FireEventDownloadingWallpaper();
			
			Debug.Log("Going to download: " + id);
			
			StartCoroutine(F84Wallpaper.SaveTextureToAndroid(id));
		
		}
    }
    
    //
    //  OnItemChanged()
    //
    void OnItemChanged()
    {
        // Handler for the static ItemChanged event, so a change to any item redraws this one.
        UpdateButtonState();
    }
}
