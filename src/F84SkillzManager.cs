/*
 * Runs Skillz tournament matches on top of the normal game. A plugin message or tournament
 * callback supplies match rules. OnStartGame applies them after saving the player's gear and
 * character, and startMatch then starts gameplay and creates the report dictionaries. During a
 * match, the allow flags, levels and random numbers come from fixed values or Skillz.Random
 * instead of saved progress, and distance markers send interim score and stats. finishMatch or
 * abortMatch restores the saved equipment and sends the last report; outside a match each property
 * falls back to GameState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class F84SkillzManager : MonoBehaviour {

	private const float DefaultsSecondsToMaxAcceleration = 50f;
	public static F84SkillzManager instance;
	
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
	/// <summary>
	/// _inGame switches every property and helper below between match values and saved progress.
	/// </summary>
	private bool _inGame = false;
	/// <summary>
	/// This stays -1 until the first match records a character, and revertSkillzChanges skips the
	/// character while it is still -1.
	/// </summary>
	private int _prevCharacter = -1;
	
	private Dictionary<string,string> _metrics;
	private Dictionary<string,string> _stats;
	
	private bool _gearAllowed = false;
	private bool _powerUpsAllowed = false;
	private bool _consumablesAllowed = false;
	
	/// <summary>
	/// This fixed level is used for scoring and power-ups in every match, so saved upgrades don't
	/// count.
	/// </summary>
	private static int SKILLS_LEVEL = 10;
	private static int POWER_UP_LEVEL = 10;
	
	public float SecondsToMaxAcceleration = DefaultsSecondsToMaxAcceleration;
	
	private GameState gameState;

	private StoreItem.Gear _prevSlot1Gear;
	private StoreItem.Gear _prevSlot2Gear;
	
	public GameObject helpPopup;
	public Texture flagTexture;
	
	public bool inGame {
		get {
			return _inGame;
		}
	}

	public static string SCORE_METRIC {
		get {
			return "score";
		}
	}
	
	public static string DISTANCE_METRIC {
		get {
			return "distance";
		}
	}
	
	public static string COINS_METRIC {
		get {
			return "coins";
		}
	}
	
	public static string GRUBS_METRIC {
		get {
			return "grubs";
		}
	}
	
	public static string LEVEL_METRIC {
		get {
			return "playerLevel";
		}
	}
	
	/// <summary>
	/// Outside a match these always allow; inside one they report the rules set by OnStartGame.
	/// </summary>
	public bool gearAllowed {
		get {
			return _inGame ? _gearAllowed : true;
		}
	}
	
	public bool powerUpsAllowed {
		get {
			return _inGame ? _powerUpsAllowed : true;
		}
	}
	
	public bool consumablesAllowed {
		get {
			return _inGame ? _consumablesAllowed : true;
		}
	}
	
	public bool IsDeviceCompatible() {
		return true;
	}
	
	//Called by Plugin
	public void receiveSkillzMessage(string message) {
		// This parses with the plugin's own format, unlike skillzTournamentWillBegin, which uses
		// parseGameRulesStringInToDictionary.
		OnStartGame(Skillz.stringToDictionary(message));
	}

	IEnumerator StartGameDelayed(Dictionary<string, string> matchRules)
	{
		Debug.Log("StartGameDelayed");
		yield return new WaitForSeconds(1f);
		OnStartGame(matchRules);
	}
	
	public void skillzTournamentWillBegin(string param) {
		Debug.Log("Rules:####" + param + "####EndRules");
		OnStartGame(parseGameRulesStringInToDictionary(param));
	}
	
	public void skillzWillExit(string param) {
		// Turns F84iCadeManager back on after the Versus buttons turned it off to open Skillz.
		F84iCadeManager.SetIsActive(true);
	}
	
	//Formatted Params "{Gear Slot 1=HIKING BOOTS; Gear Slot 2=NONE; Character= ZOOM SUIT }"
	private Dictionary<string, string> parseGameRulesStringInToDictionary(string gameRules) {
		// Leading '{' and trailing '}' characters are trimmed, pairs are split on ';', then each
		// key and value is split on '=' and trimmed. Each non-blank pair needs an '=' and keys
		// must differ, or the indexing or Add throws; text after a second '=' is dropped.
		Dictionary <string, string> gameRulesDictionary = new Dictionary<string, string>();

		// TrimStart if string starts with '{'
		// TrimEnd if string ends with '}'
		string gameRulesTrimmed = gameRules.TrimStart('{').TrimEnd('}');
		
		if (gameRulesTrimmed.Trim().Equals (string.Empty)) {
			return gameRulesDictionary;
		}
		
		// Split up pairs by ';'
		char[] outerSplitter = {';'};
		string[] pairs = gameRulesTrimmed.Split (outerSplitter);
		
		foreach (string keyValuePairString in pairs) {
			if (!keyValuePairString.Trim().Equals(string.Empty)) {
				// Split up key from value by '='
				char[] innerSplitter = {'='};
				string[] keyAndValue = keyValuePairString.Split(innerSplitter);
				// The sample above yields Gear Slot 1 mapped to HIKING BOOTS, Gear Slot 2 to NONE
				// and Character to ZOOM SUIT, with the space before the closing brace trimmed
				// away.
				string key = keyAndValue[0].Trim();
				string value = keyAndValue[1].Trim();
				
				gameRulesDictionary.Add(key, value);
			}
		}
		
		return gameRulesDictionary;
	}
	
	private void Awake() {
		// The first instance is kept; a later one destroys only this component, not its
		// GameObject.
		if (instance == null) {
			instance = this;
		} else {
			Destroy(this);
		}
	}
	
	private void Start() {
		// Both audio components come from the object tagged AudioListener. startMatch uses them to
		// switch from menu audio to gameplay music.
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		gameState = GameState.Instance;
		
		// This runs after GameState.Instance is cached, because the checks read saved ownership
		// from it.
		VerifyEquipment();
	}
	
	private void OnEnable() {
		GameState.GameOver		+= OnGameStateGameOver;
		GameWorld.DistanceMarkerHit	+= OnDistanceMarkerHit;
	}
	
	private void OnDisable() {
		GameState.GameOver		-= OnGameStateGameOver;
		GameWorld.DistanceMarkerHit	-= OnDistanceMarkerHit;
	}
	
	private void VerifyEquipment(){
		VerifyGearAtIndex(0);
		VerifyGearAtIndex(1);
		
		VerifyCharacter();
	}
	//user may have changed this so verify that it's still there
	private void VerifyGearAtIndex(int index){
		StoreItem.Gear gearType = gameState.GetGearAtIndex(index);
		if(gearType != StoreItem.Gear.None){
			GameState.SaveKey gearKey = SaveKeyStoreItemMap.GetSaveKeyByGear(gearType);	
		
			if(!gameState.GetBool(gearKey)){	
				gameState.SetGearAtIndex(index, StoreItem.Gear.None);
			}
		}
	}
	
	private void VerifyCharacter(){
		GameState.SaveKey characterKey = GameState.GetCharacterSaveKey(gameState.CurrentCharacter);
		
		// A character not marked as owned falls back to index 0, and its mesh is reloaded.
		if(!gameState.GetBool(characterKey)){
			GameState.Instance.CurrentCharacter = 0;
			StartCoroutine(LoadCharacter());
		}
	}
	
	private void OnApplicationPause(bool pause) {
	}
	
	private void OnApplicationFocus(bool focus) {
	}
	
	private void OnApplicationQuit() {
		// Aborting on quit reports score and stats and tells Skillz the match ended.
		if (_inGame) {
			abortMatch();
		}
	}
	
	public void OnVersusPressed() {
		Debug.Log("F84SkillzManager::OnVersusPressed");
		if (IsDeviceCompatible()) {
			F84iCadeManager.SetIsActive(false);
			Skillz.StartSkillzActivity();
			SessionStats.Instance.OnSkillzDashboardEntered("FromVersusButton");
		} else {
			F84Utilities.ShowAlertView("iOS 7+ Required", "Skillz Multiplayer requires iOS 7 or above.", "Okay");
		}
	}
	
	public void OnHelpPressed() {
		Debug.Log("F84SkillzManager::OnHelpPressed");
		// PopupQueue calls ShowHelpPopup by name when its turn comes, so the method name must stay
		// in sync with this string.
		PopupQueue.addToQueue(this, "ShowHelpPopup", null);
	}
	
	private void ShowHelpPopup() {
		helpPopup.SetActiveRecursively(true);
		helpPopup.transform.localPosition = new Vector3(0, 7f, -13);
	}
	
	private void OnPopupTryNow() {
		DismissHelpPopup();
		if (IsDeviceCompatible()) {
			F84iCadeManager.SetIsActive(false);
			Skillz.StartSkillzActivity();
			SessionStats.Instance.OnSkillzDashboardEntered("FromHelpButton");
		} else {
			F84Utilities.ShowAlertView("iOS 7+ Required", "Skillz Multiplayer requires iOS 7 or above.", "Okay");
		}
	}
	
	private void OnPopupNoThanks() {
		DismissHelpPopup();
	}
	
	private void DismissHelpPopup() {
		// The popup is hidden by moving it far off-screen. PopupQueue is then told it is gone so
		// the next queued popup can show.
		helpPopup.transform.position = new Vector3(1000, 1000, 1000);
		PopupQueue.FireEventPopupRemoved();
		helpPopup.SetActiveRecursively(true);
	}

	public void OnGameOverVersusPressed() {
		if (IsDeviceCompatible()) {
			F84iCadeManager.SetIsActive(false);
			Skillz.StartSkillzActivity();
			SessionStats.Instance.OnSkillzDashboardEntered("FromGameOver");
		} else {
			F84Utilities.ShowAlertView("iOS 7+ Required", "Skillz Multiplayer requires iOS 7 or above.", "Okay");
		}
	}
	
	private void OnStartGame(Dictionary<string,string> matchRules) {
		Debug.Log("F84SkillzManager::OnStartGame");
		// _inGame is set first, so the allow properties and level helpers switch to match values
		// at once.
		_inGame = true;
			UIPanelManager.instance.BringIn("SkillzLoadingPanel");
		
		Debug.Log("Match Rule Count: "+matchRules.Count);
		
		//remember equipment so it can be restored after the match
		_prevSlot1Gear = gameState.GetGearAtIndex(0);
		_prevSlot2Gear = gameState.GetGearAtIndex(1);
		_prevCharacter = gameState.CurrentCharacter;
		
		//Defaults
		_consumablesAllowed = false;
		_gearAllowed = true;
		_powerUpsAllowed = true;

        // Reset here so a previous match's override does not carry over.
        SecondsToMaxAcceleration = DefaultsSecondsToMaxAcceleration;
		
		//Overrides
		if (matchRules != null) {
			Debug.Log("Match rules not null");
			
			// Keys are matched by substring and checked in this order, so a key containing both No
			// Gear and Gear Slot 1 only disables gear. For No Gear and No Power Ups, only the
			// key's presence matters, not its value.
			foreach (KeyValuePair<string,string> pair in matchRules) {
				Debug.Log("Rule: "+pair.Key+" - " + pair.Value);
				if (pair.Key.IndexOf("No Gear") != -1) {
					Debug.Log("Setting No Gear");
					_gearAllowed = false;
				}
				else if (pair.Key.IndexOf("No Power Ups") != -1) {
					Debug.Log ("Setting No Power Ups");
					_powerUpsAllowed = false;
				}
				else if (pair.Key.IndexOf("Gear Slot 1") != -1) {
					Debug.Log ("Setting Gear Slot 1: "+pair.Value);
					gameState.SetGearAtIndex(0, getGearForString(pair.Value));
				}
				else if (pair.Key.IndexOf("Gear Slot 2") != -1) {
					Debug.Log ("Setting Gear Slot 2: "+pair.Value);
					gameState.SetGearAtIndex(1, getGearForString(pair.Value));
				}
				else if (pair.Key.IndexOf ("Character") != -1) {
					Debug.Log ("Setting Character: "+pair.Value);
					assignCharacterByString(pair.Value);
				}
				else if (pair.Key.IndexOf("SecondsToMaxAcceleration") != -1) {
					// float.Parse throws on a non-numeric value, stopping the match start. The rules
					// always write a point, whatever the device's locale.
					float customSecondsToMaxAcceleration = float.Parse(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
					Debug.Log ("Setting SecondsToMaxAcceleration: " + customSecondsToMaxAcceleration);
					SecondsToMaxAcceleration = customSecondsToMaxAcceleration;
				}
			}
		}
		
		Debug.Log ("_gearAllowed: " +_gearAllowed);
		// This runs after the loop so it clears both slots whatever order the gear rules came in.
		if (!_gearAllowed) {
			Debug.Log ("DISABLING GEAR!");
			gameState.SetGearAtIndex(0, StoreItem.Gear.None);
			gameState.SetGearAtIndex(1, StoreItem.Gear.None);
		}
		
		StartCoroutine(startMatch());
	}
	
	private void assignCharacterByString(string value) {
		
		// Names are matched after upper-casing. A name outside this list, such as the ZOOM SUIT in
		// the sample rules, leaves character at -1, and the current character stays.
		int character = -1;
		
		value = value.ToUpper();
		
		switch (value) {
			case "MOUNTAIN":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character0);
				break;
			case "DESERT":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character1);
				break;
			case "SWAMP":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character2);
				break;
			case "JUNGLE":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character3);
				break;
			case "WINTER":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character4);
				break;
			case "MILITARY":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character5);
				break;
			case "AGENT":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character6);
				break;
			case "BEARBEAR":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character7);
				break;
			case "BEACH":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character8);
				break;
			case "SANTA":
				character = GameState.GetCharacterIndex(GameState.SaveKey.Character9);
				break;
		}
		
		// _prevCharacter was just recorded as the current character, so a match skips a needless
		// mesh reload.
		if (character == -1 || character == _prevCharacter) {
			return;
		}
		
		GameState.Instance.CurrentCharacter = character;
		StartCoroutine(LoadCharacter());
	}
	
	private IEnumerator LoadCharacter() {
		// The old mesh's attached objects are detached before the mesh is destroyed.
		if (Adventurer.Instance.CurrentAdventurerMesh != null) {
			Adventurer.Instance.DetatchObjects();
			Destroy(Adventurer.Instance.CurrentAdventurerMesh.gameObject);
		}
		// Loads the prefab named by index, for example AdventurerMesh-3 for character 3.
		// Resources.Load gives null when no such prefab exists.
		string prefabName = "AdventurerMesh-" + GameState.Instance.CurrentCharacter;
		Adventurer.Instance.AdventurerMeshPrefab = Resources.Load(prefabName) as GameObject;
		
		// Destroy takes effect at the end of the frame, so waiting a frame lets UnloadUnusedAssets
		// free the old mesh's assets. The garbage collection runs one frame later.
		yield return null;
		Resources.UnloadUnusedAssets();

		yield return null;
		System.GC.Collect();
	}
	
	private StoreItem.Gear getGearForString(string value) {

		// Upper-casing makes the match case-insensitive. Some labels differ from enum names: LUCKY
		// EAGLE gives SquirrelSuit and ROCKET BOOTS gives RocketShoes. NONE and any unknown text
		// give Gear.None, which empties the slot.
		switch (value.ToUpper()) {
		case "COIN COUNTER":
			return StoreItem.Gear.CoinCounter;
		case "CONSTRUCTION HAT":
			return StoreItem.Gear.ConstructionHat;
		case "HIKING BOOTS":
			return StoreItem.Gear.HikingBoots;
		case "TOBOGGAN":
			return StoreItem.Gear.Toboggan;
		case "FLARE":
			return StoreItem.Gear.Flare;
		case "GPS":
			return StoreItem.Gear.GPS;
		case "MINING CART": 
			return StoreItem.Gear.MiningCart;
		case "KAYAK":
			return StoreItem.Gear.Kayak;
		case "MARATHON NUMBER":
			return StoreItem.Gear.MarathonNumber;
		case "ROCKET BOOTS":
			return StoreItem.Gear.RocketShoes;
		case "LUCKY EAGLE":
			return StoreItem.Gear.SquirrelSuit;
		case "RIB":
			return StoreItem.Gear.Rib;
		default:
			return StoreItem.Gear.None;
		}
	}
	
	private void OutputDictionary(Dictionary<string,string> dictionary) {
		if (dictionary == null) {
			Debug.Log("Dictionary is null");
			return;
		}
		
		foreach (KeyValuePair<string,string> pair in dictionary) {
			Debug.Log(pair.Key + " = " + pair.Value);
		}
	}
	
	private void OnDistanceMarkerHit(float distance) {
		// Interim reports go out at each distance marker only during a match.
		if (!_inGame) {
			return;
		}
		ReportStats();
		ReportScore();
	}
	
	private void OnGameStateGameOver() {
		if (!_inGame) {
			return;
		}
	}
	
	private IEnumerator startMatch() {
		// Gameplay starts two frames after the rules are applied.
		yield return null;
		yield return null;
	
		Debug.Log("Entering Skillz Gameplay");
		
		// Restores normal time, since the menus freeze it.
		Time.timeScale = 1f;
		
		MusicMgr.Play("Set1");
		
		MenuSource.Stop();
		_inGame = true;
		UIPanelManager.instance.BringIn("GameplayPanel");
		
		GameState.FireEventStartNewGame();
		
		// The dictionaries are fresh for each match. Until the first match they are null, so the
		// Report methods return early.
		_metrics = null; 
		_metrics = new Dictionary<string,string>();
		_stats = null;
		_stats = new Dictionary<string,string>();
	}
	
	public void finishMatch() {
		// The guard makes repeat calls do nothing, because _inGame is cleared before anything
		// else.
		if (!_inGame) {
			return;
		}
		_inGame = false;
		revertSkillzChanges();
		ReportFinalScore();
	}
	
	public void abortMatch(bool returnToSkillz = false) {
		if (!_inGame) {
			return;
		}
		// Unlike finishMatch, this clears _inGame only after telling Skillz, and it sends interim
		// score and stats instead of a final score.
		revertSkillzChanges();
		ReportScore();
		ReportStats();
		Skillz.AbortGame(returnToSkillz);
		
		_inGame = false;
	}
	
	private void revertSkillzChanges() {
		Debug.Log("F84SkillzManager.reverSkillzChanges()");
		// The character mesh is reloaded even when it did not change. Both gear slots are restored
		// unconditionally.
		if (_prevCharacter != -1) {
			GameState.Instance.CurrentCharacter = _prevCharacter;
			StartCoroutine(LoadCharacter());
		}
		
		gameState.SetGearAtIndex(0, _prevSlot1Gear);
		gameState.SetGearAtIndex(1, _prevSlot2Gear);
	}
	
	public void ReportStats() {
		if (_stats == null) {
			return;
		}
		
		// The score is cast to int for the stats call, while ReportScore sends it as text.
		int score = (int)gameState.CurrentScore;
		_stats[DISTANCE_METRIC] = gameState.CurrentDistance.ToString();
		_stats[COINS_METRIC] = gameState.CurrentCoins.ToString();
		
		Skillz.ReportStats(score, _stats);
	}
	
	public void ReportScore() {
		if (_metrics == null) {
			return;
		}
		// Overwrites the score key in place instead of adding entries.
		_metrics[SCORE_METRIC] = gameState.CurrentScore.ToString();
		
		Skillz.ReportScore(_metrics);		
	}
	
	
	
	public void ReportFinalScore() {
		if (_metrics == null) {
			return;
		}
		
		_metrics[SCORE_METRIC] = gameState.CurrentScore.ToString();
		
		// Uses the same score key as the interim reports, sent through Skillz's final-score call.
		Skillz.ReportFinalScore(_metrics);		
	}
	
	public int RandomRange(int min, int max) {
		// In a match numbers come from Skillz.Random. Otherwise Random here is UnityEngine.Random,
		// whose int overload excludes max.
		if (_inGame)
			return Skillz.Random.Range(min, max);
		return Random.Range(min, max);
	}
	
	public float RandomRange(float min, float max) {
		if (_inGame)
			return Skillz.Random.Range(min, max);
		return Random.Range(min, max);
	}
	
	/// <summary>
	/// In a match the fixed level 10 is used and levelOffset is ignored: displacement 2.5 gives 25.
	/// Outside a match, level 3 with offset 0.5 and displacement 2 gives 7. The cast drops any
	/// fraction.
	/// </summary>
	public long getScoreIncrease(float displacement, float levelOffset) {
		if (_inGame) {
			return (long)(displacement * SKILLS_LEVEL);
		}
		
		return (long)(displacement * (gameState.CurrentLevel + levelOffset));
	}
	
	public int getPlayerLevel() {
		if (_inGame) {
			return SKILLS_LEVEL;
		}
		
		return gameState.CurrentLevel;
	}
	
	public int CoinMagnetLevel {
		get {
			// During a match each power-up level is 10, or 0 when the rules set No Power Ups; the
			// three properties below follow the same rule.
			if (_inGame) {
				return _powerUpsAllowed ? POWER_UP_LEVEL : 0;
			}
			return gameState.CoinMagnetLevel;
		}
	}
	
	public int MegaCoinLevel {
		get {
			if (_inGame) {
				return _powerUpsAllowed ? POWER_UP_LEVEL : 0;
			}
			return gameState.MegaCoinLevel;
		}
	}
	
	public int CoinValueLevel {
		get {
			if (_inGame) {
				return _powerUpsAllowed ? POWER_UP_LEVEL : 0;
			}
			return gameState.CoinValueLevel;
		}
	}
	
	public int BoostLevel {
		get {
			if (_inGame) {
				return _powerUpsAllowed ? POWER_UP_LEVEL : 0;
			}
			return gameState.BoostLevel;
		}
	}
}
