// Builds, in code, the one scene the game's scripts need: every object, component and wired field
// that the engine's editor would have saved in the scene file.
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Each store item gets these same four clip objects, so every item shares one instance of each
	/// clip.
	/// </summary>
	static readonly AudioClip Buy = Clip("Buy"), GrubBuy = Clip("GrubBuy"), Select = Clip("Select"), Sweet = Clip("Sweet");

	/// <summary>
	/// A clip carries only its name, which Show prints for any AudioSource that holds it.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so x, y and z are local to the parent. With no
		// parent the object is a root and the values are its world position.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static SpriteText Text(GameObject parent, string name, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<SpriteText>();
	}

	/// <summary>A label localized from its own name, as the scene's labels are.</summary>
	static SpriteText Label(GameObject parent, string key, float x = 0, float y = 0)
	{
		SpriteText text = Text(parent, key, x, y);
		text.gameObject.AddComponent<SpriteTextLocalization>();
		return text;
	}

	static MeshRenderer Mesh(GameObject parent, string name, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<MeshRenderer>();
	}

	static AudioSource Source(GameObject go, AudioClip clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		// With playOnAwake off, a source stays silent until a script calls Play.
		source.playOnAwake = false;
		return source;
	}

	/// <summary>
	/// The order of building matters. The store panel is built first because the main menu's store
	/// badge and the Sherpa popup are wired to it, and the gameplay panel must exist before the
	/// notification box that refers to it.
	/// </summary>
	public static void Build()
	{
		GameObject listener = Obj("AudioListener");
		// AudioMenuMusicLoop finds this object by its tag, stops its MusicManager and plays its
		// AudioSource, which is the MenuMusic source added here.
		listener.tag = "AudioListener";
		listener.AddComponent<AudioListener>();
		Source(listener, Clip("MenuMusic"));
		listener.AddComponent<MusicManager>();
		GameObject player = Obj("Music Player");
		Source(player, Clip("Set1"));
		Source(player, Clip("Set2"));
		GameObject camera = Obj("Main Camera", null, 0, 0, -10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject audio = Obj("AudioMgr");
		// AudioMgr takes this object's AudioSource in Awake, and PlayAtVolume sets the clip on
		// each call, so the source starts with no clip.
		Source(audio, null);
		audio.AddComponent<AudioMgr>();
		Obj("GameWorld").AddComponent<GameWorld>();
		Obj("Chopper").AddComponent<Chopper>();

		GameObject panels = Obj("UIPanelManager");
		panels.AddComponent<UIPanelManager>();
		GameObject menu = Obj("MainMenuPanel", panels);
		GameObject levelSelect = Obj("LevelSelectPanel", panels);
		GameObject store = Obj("StorePanel", panels);
		GameObject stats = Obj("StatsPanel", panels);
		GameObject gameplay = Obj("GameplayPanel", panels);
		GameObject loading = Obj("SkillzLoadingPanel", panels);
		GameObject gameOver = Obj("SkillzGameOverPanel", panels);
		// These three panels get nothing but a title label.
		Label(Obj("MoreCoinsPanel", panels), "MoreCoins.Title");
		Label(Obj("ObjectivesPanel", panels), "Objectives.Title");
		Label(Obj("OptionsPanel", panels), "Options.Title");

		StorePanel storePanel = BuildStore(store);
		BuildMainMenu(menu, storePanel, audio);
		BuildLevelSelect(levelSelect);
		BuildStats(stats);
		GameplayPanel gameplayPanel = BuildGameplay(gameplay);
		loading.AddComponent<LoadingPanel>();
		Label(loading, "SkillzLoading.Title");
		// The game over panel's score texts are stacked from y 2 down to -2, between a title at y
		// 4 and a versus label at y -4.
		SkillzGameOverPanel over = gameOver.AddComponent<SkillzGameOverPanel>();
		Label(gameOver, "SkillzGameOver.Title", 0, 4);
		over.distanceText = Text(gameOver, "Distance", 0, 2);
		over.coinsText = Text(gameOver, "Coins", 0, 1);
		over.scoreText = Text(gameOver, "Score", 0, 0);
		over.autoSubmitText = Text(gameOver, "AutoSubmit", 0, -2);
		// The music loop component sits on the panel's own object.
		over.MenuMusicLoop = gameOver.AddComponent<AudioMenuMusicLoop>();
		Label(gameOver, "SkillzGameOver.Versus", 0, -4);

		BuildNotification(gameplayPanel);
		storePanel.LevelUpPopup = BuildSherpa();
		BuildCredits();
		BuildSkillz();
	}

	static void BuildMainMenu(GameObject menu, StorePanel storePanel, GameObject audio)
	{
		MainMenuPanel panel = menu.AddComponent<MainMenuPanel>();
		panel.TopBG = Obj("TopBG", menu, 0, 5);
		panel.BottomBG = Obj("BottomBG", menu, 0, -5);
		panel.LogoGameObject = Obj("Logo", menu, 0, 3);
		panel.GryllsGameObject = Obj("Grylls", menu, -2, -1);
		panel.BearGameObject = Obj("Bear", menu, 2, -1);
		// When ApplyModifications runs, each of these objects has its x offset scaled by the
		// screen's aspect against 2:3. For example, on a 9:16 screen Grylls at x -2 moves to -2 ×
		// 0.5625 / 0.6667 ≈ -1.69.
		foreach (GameObject go in new[] { panel.LogoGameObject, panel.GryllsGameObject, panel.BearGameObject })
			go.AddComponent<AspectRatioScaler>();
		panel.MultiplayerGameObject = Obj("Multiplayer", menu, 3, -4);
		Label(panel.MultiplayerGameObject, "MainMenu.Versus");
		panel.MoreGames = Obj("MoreGames", menu, -3, -4);
		SpriteText moreGames = Label(panel.MoreGames, "MainMenu.MoreGames");
		// The More Games label is set up to switch to its Android key, and that new text is marked
		// as a localization key.
		ModifyTextIf modify = moreGames.gameObject.AddComponent<ModifyTextIf>();
		modify.spriteText = moreGames;
		modify.Android = true;
		modify.newText = "MainMenu.MoreGames.Android";
		modify.textIsLocKey = true;
		// Coming Soon shares the More Games position, at (-3, -4).
		panel.ComingSoon = Obj("ComingSoon", menu, -3, -4);
		string[] buttons = { "MainMenu.Play", "MainMenu.PlayNow", "MainMenu.Store", "MainMenu.Stats", "MainMenu.Objectives", "MainMenu.Options", "MainMenu.Help" };
		// The buttons are stacked one unit apart: Play sits at y 1 and Help, the seventh, at y -5.
		for (int i = 0; i < buttons.Length; i++) Label(menu, buttons[i], 0, 1 - i);
		// The lookup works because Label names each object after its key. It must come after the
		// loop above, or Find returns nothing and the next line throws.
		SpriteTextLocalization upper = EngineHost.Find("MainMenu.PlayNow").GetComponent<SpriteTextLocalization>();
		upper.capStyle = SpriteTextLocalization.CapStyles.Uppercase;
		upper.appendString = "!";
		// The Objectives label is given a maximum width of 4 units.
		EngineHost.Find("MainMenu.Objectives").AddComponent<ShrinkToFitSpriteText>().MaxWidth = 4f;
		// The menu has four music slots, and only the first two are filled here.
		panel.MusicSources = new AudioSource[4];
		// Not the menu source: MainMenuPanel keeps that one at half the music volume.
		panel.MusicSources[0] = Source(audio, null);
		// This is the AudioMgr object's first source, the one added with a null clip in Build.
		panel.MusicSources[1] = audio.GetComponent<AudioSource>();
		Obj("Sun", menu, 4, 6).AddComponent<RotateTransform>().useRealTime = true;

		StoreCounter counter = Obj("StoreBadge", menu, 1, -1).AddComponent<StoreCounter>();
		// The store badge counts from the store panel built earlier.
		counter.storePanel = storePanel;
		counter.countText = Text(counter.gameObject, "Count");
		counter.updateOnFirstRun = true;
		MoreCoinsCounter coins = Obj("MoreCoinsBadge", menu, 1, -2).AddComponent<MoreCoinsCounter>();
		coins.countText = Text(coins.gameObject, "Count");
		coins.updateOnFirstRun = true;
	}

	static void BuildLevelSelect(GameObject root)
	{
		LevelSelectPanel panel = root.AddComponent<LevelSelectPanel>();
		Label(root, "LevelSelect.Title", 0, 6);
		Label(root, "LevelSelect.HighScore", 0, 5);
		panel.HighScoreText = Text(root, "HighScore", 0, 4.5f);
		GameObject list = Obj("LevelSelectList", root);
		panel.ScrollList = list.AddComponent<UIScrollList>();
		GameObject levels = Obj("LevelsPage", list);
		// The three pages sit 10 units apart along x, in the same order they are listed in
		// sceneItems.
		GameObject rib = Obj("RibPage", list, 10);
		GameObject more = Obj("MoreGamesPage", list, 20);
		panel.RibItem = rib.AddComponent<UIListItemContainer>();
		panel.ScrollList.sceneItems = new[] { levels, rib, more };
		Label(levels, "LevelSelect.Play", 0, -3);
		panel.MoreGames = Obj("MoreGames", more);
		Label(panel.MoreGames, "MainMenu.MoreGames");
		panel.ComingSoon = Obj("ComingSoon", more);
		panel.GearTransform = Obj("GearButton", root, 0, -5, -10).transform;
		Label(panel.GearTransform.gameObject, "LevelSelect.Gear");
		panel.LeftButtonMeshRenderer = Mesh(root, "LeftArrow", -4);
		panel.RightButtonMeshRenderer = Mesh(root, "RightArrow", 4);
		panel.IconMarkers = new[] { Obj("CircleMarker", root, -1, 2).transform, Obj("RhombusMarker", root, 1, 2).transform };
		panel.QuestionIcons = new[] { Obj("QuestionCircle", root), Obj("QuestionRhombus", root) };
		panel.GearIcons = new GameObject[13];
		// Icons are made for Gear values 1 to 13 and placed at x 1000, out of view. Each is named
		// from the enum's text, for example "GearIcon." followed by that gear's name.
		for (int i = 0; i < 13; i++) panel.GearIcons[i] = Obj("GearIcon." + (StoreItem.Gear)(i + 1), root, 1000);
		Label(root, "Generic.Back", -4, -6);
	}

	static StorePanel BuildStore(GameObject root)
	{
		StorePanel panel = root.AddComponent<StorePanel>();
		Label(root, "StorePanel.Title", 0, 6);
		GameObject list = Obj("StoreList", root);
		panel.ScrollList = list.AddComponent<UIScrollList>();
		GameObject track = Obj("ScrollbarTrack", root, 4);
		Obj("Scrollbar", track).AddComponent<Scrollbar>().ScrollList = panel.ScrollList;
		// This list gathers every store item in scroll order. Its count also sets each new item's
		// height in Item.
		var items = new System.Collections.Generic.List<GameObject>();
		StoreItem.ItemType type = StoreItem.ItemType.PowerUp;
		GameState.SaveKey[] powerUps = { GameState.SaveKey.MegaCoinLevel, GameState.SaveKey.CoinMagnetLevel, GameState.SaveKey.BoostLevel, GameState.SaveKey.CoinValueLevel };
		foreach (GameState.SaveKey key in powerUps) {
			StoreItem item = Item(list, items, key.ToString(), type, key, 0, 0, false);
			item.DescriptionText = Text(item.gameObject, "Description");
			item.MeterBG = Obj("MeterBG", item.gameObject);
			item.MeterFills = new GameObject[10];
			// Each power-up gets ten meter fills spaced 0.2 apart, so Fill9 sits at x 1.8.
			for (int i = 0; i < 10; i++) item.MeterFills[i] = Obj("Fill" + i, item.MeterBG, i * 0.2f);
		}
		Item(list, items, "SpiritOfAdventureCount", StoreItem.ItemType.Utility, GameState.SaveKey.SpiritOfAdventureCount, 500, 0, false)
			.UtilityCountText = Text(items[items.Count - 1], "Count");
		for (int i = 0; i < 10; i++)
			Item(list, items, "Character" + i, StoreItem.ItemType.Character, GameState.GetCharacterSaveKey(i), 5000 * i, 0, false);
		for (int i = 0; i < 4; i++)
			Item(list, items, "Wallpaper" + i, StoreItem.ItemType.Wallpaper, GameState.SaveKey.Wallpaper0 + i, 1000, 0, false);
		for (int i = 1; i <= 13; i++) {
			GameState.SaveKey key = SaveKeyStoreItemMap.GetSaveKeyByGear((StoreItem.Gear)i);
			bool rib = key == GameState.SaveKey.GearRib;
			// Rib is free. Any other gear i costs 1000 × i coins and 5 + i grubs; gear 3, for
			// example, costs 3000 and 8. Only gear items get the split buy bar.
			Item(list, items, key.ToString(), StoreItem.ItemType.Gear, key, rib ? 0 : 1000 * i, rib ? 0 : 5 + i, true);
		}
		for (int i = 0; i < 4; i++)
			Item(list, items, "Flag" + i, StoreItem.ItemType.Flag, GameState.SaveKey.Flag0 + i, 3000, 0, false);
		// The level-up item reuses the Character0 save key.
		Item(list, items, "LevelUp", StoreItem.ItemType.LevelUp, GameState.SaveKey.Character0, 0, 0, false);
		Item(list, items, "SupplyDrop", StoreItem.ItemType.SupplyDrop, GameState.SaveKey.SupplyDropCount, 0, 0, false);
		// The array order is the order of the store list.
		panel.ScrollList.sceneItems = items.ToArray();
		Label(root, "Generic.Back", -4, -6);
		return panel;
	}

	static StoreItem Item(GameObject list, System.Collections.Generic.List<GameObject> items, string name, StoreItem.ItemType type,
		GameState.SaveKey key, int cost, int grubCost, bool splitBar)
	{
		// The y position comes from the count before this item is added, so the first item sits at
		// 0 and the fifth at -8.
		GameObject go = Obj(name, list, 0, -2 * items.Count);
		items.Add(go);
		StoreItem item = go.AddComponent<StoreItem>();
		item.ItemNameKey = "Item." + name;
		item.SaveKey = key;
		item.Type = type;
		item.Cost = cost;
		item.GrubCost = grubCost;
		SpriteText title = Text(go, "Name", -2);
		// The title's localization key is set explicitly to "Item." plus the name, unlike Label,
		// which relies on the object's name.
		title.gameObject.AddComponent<SpriteTextLocalization>().key = item.ItemNameKey;
		Obj("Button", go, 2).AddComponent<UIActionBtn>();
		item.ButtonRenderer = Mesh(go, "ButtonMesh", 2);
		item.UpgradeText = Text(go, "Upgrade", 2);
		item.PriceText = Text(go, "Price", 1);
		item.Icon = Obj("Icon", go, -3);
		item.SndBuy = Buy;
		item.SndGrubBuy = GrubBuy;
		item.SndSelect = Select;
		item.VoSweet = Sweet;
		// Only characters, gear and flags get an equipped marker.
		if (type == StoreItem.ItemType.Character || type == StoreItem.ItemType.Gear || type == StoreItem.ItemType.Flag)
			item.EquippedSprite = Obj("Equipped", go, -3, 0, 5);
		if (splitBar) {
			// The split bar sits at z -2 and the long bar at z -50; the grub price hangs under the
			// split bar.
			item.SplitBuyBar = Obj("SplitBuyBar", go, 2, 0, -2);
			item.LongBuyBar = Obj("LongBuyBar", go, 2, 0, -50);
			item.GrubPriceText = Text(item.SplitBuyBar, "GrubPrice", 1);
		}
		return item;
	}

	static void BuildStats(GameObject root)
	{
		StatsPanel panel = root.AddComponent<StatsPanel>();
		Label(root, "Stats.Title", 0, 7);
		string[] names = { "Coins", "Grubs", "Multiplier", "HighestScore", "LongestRun", "MostCoins", "TotalGames", "TotalDistance", "TotalCoins", "NextLevel" };
		SpriteText[] texts = new SpriteText[names.Length];
		for (int i = 0; i < names.Length; i++) {
			// There is one row per stat, from y 6 down to -3, with the caption at x -2 and the
			// value at x 2.
			Label(root, "Stats." + names[i], -2, 6 - i);
			texts[i] = Text(root, names[i], 2, 6 - i);
		}
		// The texts are indexed in the same order as names, so the two must be reordered together.
		panel.CurrentCoinsText = texts[0];
		panel.CurrentGrubsText = texts[1];
		panel.MultiplierText = texts[2];
		panel.HighestScoreText = texts[3];
		panel.LongestRunText = texts[4];
		panel.MostCoinsText = texts[5];
		panel.TotalGamesText = texts[6];
		panel.TotalDistanceText = texts[7];
		panel.TotalCoinsText = texts[8];
		panel.NextLevelDistanceText = texts[9];
		panel.TopBGGameObject = Obj("StatsTopBG", root, 0, -4);
		panel.GreenHillGameObject = Obj("GreenHill", panel.TopBGGameObject, -4, -1);
		Obj("Clouds", panel.TopBGGameObject);
		panel.LevelMeterMask = Obj("LevelMeterMask", root);
		// The level marker object is what the panel calls its Grylls object.
		panel.GryllsGameObject = Obj("LevelMarker", root);
		panel.GameCenterButton = Obj("GameCenterButton", root, 3, -7);
		panel.GameCenterButton.AddComponent<AspectRatioScaler>();
		Label(panel.GameCenterButton, "Stats.GameCenter");
		Label(root, "Generic.Back", -4, -7);
	}

	static GameplayPanel BuildGameplay(GameObject root)
	{
		GameplayPanel panel = root.AddComponent<GameplayPanel>();
		GameObject runner = Obj("Runner", root);
		Adventurer adventurer = runner.AddComponent<Adventurer>();
		adventurer.CurrentAdventurerMesh = Obj("AdventurerMesh-0", runner).transform;
		// The backpack hangs under the mesh, so Adventurer.DetatchObjects would move it onto the
		// runner itself.
		Obj("Backpack", adventurer.CurrentAdventurerMesh.gameObject, 0, 0.5f);
		GameObject eagle = Obj("Eagle", root, 0, 6);
		eagle.AddComponent<Eagle>().SndSfxEagle = Clip("Eagle");
		Obj("EagleMesh", eagle).AddComponent<Animation>();
		Obj("EagleTrigger", eagle).AddComponent<Collider>();
		return panel;
	}

	static void BuildNotification(GameplayPanel gameplayPanel)
	{
		// The box sits far out of view. GameState.DisplayInGameNotification looks it up by type,
		// so its presence decides whether a notification is queued or held as pending.
		GameObject box = Obj("InGameNotification", null, 1000, 1000, 1000);
		InGameNotification notification = box.AddComponent<InGameNotification>();
		notification.GameplayPanel = gameplayPanel;
		notification.headerText = Text(box, "Header", 0, 2);
		notification.bodyText = Text(box, "Body", 0, 0);
		notification.normalButtonSet = Obj("NormalButtons", box).transform;
		Label(notification.normalButtonSet.gameObject, "Notification.Okay", 0, -2);
		notification.twitterButtonSet = Obj("TwitterButtons", box).transform;
		Label(notification.twitterButtonSet.gameObject, "Notification.Tweet", -1, -2);
		Label(notification.twitterButtonSet.gameObject, "Notification.NoThanks", 1, -2);
	}

	static SherpaPopup BuildSherpa()
	{
		GameObject root = Obj("SherpaPopup", null, 0, 0, -12);
		SherpaPopup popup = root.AddComponent<SherpaPopup>();
		Label(root, "Sherpa.Title", 0, 4);
		popup.FactText = Text(root, "Fact", 0, -2);
		popup.LevelText = Text(root, "Level", 0, 2);
		popup.Sherpa = Mesh(root, "Sherpa").gameObject;
		popup.SherpaBackground = Mesh(root, "SherpaBackground").gameObject;
		popup.SherpaWhiteMat = new Material { name = "SherpaWhite" };
		popup.SherpaClip = Clip("Sherpa");
		return popup;
	}

	static void BuildCredits()
	{
		GameObject root = Obj("CreditsScreen", null, 0, 0, -14);
		CreditsScreen credits = root.AddComponent<CreditsScreen>();
		// The load is null if no Credits resource exists or if it is not a TextAsset.
		credits.creditsInfoXml = Resources.Load("Credits") as TextAsset;
		credits.titleGameObject = Text(root, "CreditsTitleTemplate", 1000).gameObject;
		credits.entryGameObject = Text(root, "CreditsEntryTemplate", 1000).gameObject;
		credits.scroller = Obj("Scroller", root);
		credits.lastCredit = Obj("LastCredit", credits.scroller, 0, -1);
		Obj("FacebookManager").AddComponent<FacebookManager>().creditsScreen = root;
		// The screen is switched off only after FacebookManager has been given it;
		// ShowCreditsScreen and HideCreditsScreen turn it back on and off.
		root.SetActiveRecursively(false);
	}

	static void BuildSkillz()
	{
		// The help popup also starts far out of view.
		GameObject help = Obj("HelpPopup", null, 1000, 1000, 1000);
		Label(help, "Skillz.Help.Title", 0, 2);
		Label(help, "Skillz.Help.Body");
		Label(help, "Skillz.Help.TryNow", -1, -2);
		Label(help, "Skillz.Help.NoThanks", 1, -2);
		F84SkillzManager skillz = Obj("F84SkillzManager").AddComponent<F84SkillzManager>();
		skillz.helpPopup = help;
		// The flag texture is a blank texture.
		skillz.flagTexture = new Texture();
	}
}
