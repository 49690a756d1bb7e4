/*
 * Runs the main menu: it pauses time, starts the menu music, slides the backgrounds, logo and two
 * character objects in from off-screen, and sends button and d-pad presses to other panels or into
 * a new game. Start records each object's resting position, offsets the objects with ResetItems
 * and runs a short delay tween. The delay's completion slides the backgrounds in, and the top
 * background's completion slides the logo and characters in. Every tween ignores the time scale,
 * because Awake sets it to 0. Start also sets the music volumes and counts launches toward a
 * rating prompt.
 */
using UnityEngine;
using System.Collections;

public class MainMenuPanel : MonoBehaviour
{
    public GameObject LogoGameObject;
    public GameObject GryllsGameObject;
    public GameObject BearGameObject;
    public GameObject TopBG;
    public GameObject BottomBG;
    public GameObject MultiplayerGameObject;
    public GameObject MoreGames;
    public GameObject ComingSoon;
    public AudioSource[] MusicSources;
	public AudioSource[] MusPlyrSources;
    
    private Vector3 LogoStartPosition;
    private Vector3 GryllsStartPosition;
    private Vector3 BearStartPosition;
    private Vector3 TopBGStartPosition;
    private Vector3 BottomBGStartPosition;
    private Vector3 MultiplayerGOStartPosition;
    private MusicManager MusicMgr;
    private AudioSource MenuSource;
    /// <summary>
    /// False until Start finishes; it lets OnEnable tell a return visit from the first activation,
    /// which Unity runs before Start.
    /// </summary>
    private bool hasStartBeenCalled;
	private bool showingComingSoon;

    void Awake() {
        // Menu time stays frozen until a game starts, which sets the scale back to 1.
        Time.timeScale = 0;
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
        MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
        MenuSource.playOnAwake = false;
        MenuSource.ignoreListenerVolume = true;
        // The menu music plays at half the stored music volume.
        MenuSource.volume = 0.5f*GameState.Instance.MusicVolume;
        MenuSource.Play();
        
	    // Runs the version check on every tenth app start (10, 20, ...) and never on start 0.
	    if( GameState.Instance.AppStarts % 10 == 0 && GameState.Instance.AppStarts != 0 ) {
		    StartCoroutine("IsAppOutDated");	
	    }
    }

    void OnEnable() {
        
		showingComingSoon = false;
		// Each visit starts with the coming-soon object hidden.
		ComingSoon.SetActiveRecursively(showingComingSoon);
		
        // On a return visit, every running iTween in the scene is stopped, the items are pushed
        // off-screen again and the slide-in starts at once, skipping the delay tween used in
        // Start.
        if(hasStartBeenCalled) {
            iTween.Stop();
            ResetItems();
            OnIntroDelayComplete();
        }
		
        // The session's game-flow record is cleared first, so this panel is recorded as its first
        // step.
        SessionStats.Instance.ResetGameFlow();
        SessionStats.Instance.UpdateGameFlow(this.name);
        F84iCadeManager.buttonDown += OnControllerButtonDown;
        
        // The rating callbacks are subscribed only while the menu is active; OnDisable removes
        // each one.
        F84RateOurApp.RatedYes += OnRateYes;
        F84RateOurApp.RatedNo += OnRateNo;
        F84RateOurApp.RatedLater += OnRateLater;
        
        GameState.FireEventMenuEntered();
    }
    
    void OnDisable() {
        F84iCadeManager.buttonDown -= OnControllerButtonDown;
        
        F84RateOurApp.RatedYes -= OnRateYes;
        F84RateOurApp.RatedNo -= OnRateNo;
        F84RateOurApp.RatedLater -= OnRateLater;
    }

    // Use this for initialization
    void Start()
    {
        Camera.mainCamera.gameObject.SetActiveRecursively(false);
        
        // Aspect-ratio scaling is applied before the resting positions are read, so the slide-in
        // returns each object to its scaled position.
        ApplyAspectRatioModifications( BearGameObject );
        ApplyAspectRatioModifications(LogoGameObject);
        ApplyAspectRatioModifications(GryllsGameObject);
        
        LogoStartPosition = LogoGameObject.transform.localPosition;
        GryllsStartPosition = GryllsGameObject.transform.localPosition;
        BearStartPosition = BearGameObject.transform.localPosition;
        // The backgrounds and the multiplayer object are tracked in world space, while the logo
        // and characters use local space; ResetItems and the tweens keep to the same split.
        TopBGStartPosition = TopBG.transform.position;
        BottomBGStartPosition = BottomBG.transform.position;
        
        if( MultiplayerGameObject != null ) {
            MultiplayerGOStartPosition = MultiplayerGameObject.transform.position;
        }
        
        ResetItems();
        
        // Tweens a value from 0 to 1 over 0.15 s purely as a delay: OnIntroUpdate does nothing,
        // and OnIntroDelayComplete starts the real slide-in.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.15f,
            "ignoretimescale", true, "onupdate", "OnIntroUpdate", "oncomplete", "OnIntroDelayComplete", "easetype", iTween.EaseType.linear));

        // The sources on the music player object are copied into MusicSources from slot 2 upward,
        // leaving the first two inspector slots as they are. For example, three player sources
        // fill slots 2 to 4, so MusicSources must have at least five entries.
        MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
        for(int i = 0; i < MusPlyrSources.Length; i++) 
        {
            MusicSources[i+2] = MusPlyrSources[i];
        }
        
        // Every music source ignores the listener volume, so AudioListener.volume, set from the
        // sound volume below, scales sound effects without changing the music.
        for(int i = 0; i < MusicSources.Length; i++) {
            MusicSources[i].ignoreListenerVolume = true;
            MusicSources[i].volume = GameState.Instance.MusicVolume;
        }

        MusicMgr.volume = GameState.Instance.MusicVolume;
        AudioListener.volume = GameState.Instance.SoundVolume;
        
        // Send an initialize event to the iCade
        F84iCadeManager.InitializeICade();
		
		// A target of 0 turns the prompt off. Example: with target 3 and count 2, the count rises
		// to 3 and reaches the target, so the prompt shows and the counter restarts at 0 with
		// target 3. Below the target, the raised count is just saved.
		if ( GameState.Instance.TargetLaunchCountForRate > 0 )
		{
			GameState.Instance.LaunchCount++; 
			if (GameState.Instance.LaunchCount >= GameState.Instance.TargetLaunchCountForRate)
			{
				GameState.Instance.TargetLaunchCountForRate = 3;
				GameState.Instance.LaunchCount = 0;
				F84RateOurApp.Show("Survival Run");
			}; 
			
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
        hasStartBeenCalled = true;

        GameState.Instance.CheckForNotification();
    }
    
    void ResetItems() {
        // Slide-in offsets: the backgrounds move 7 units up and down, the multiplayer object 7 to
        // the right, the logo 7 up, one character 19 to the right and the other 19 down.
        Vector3 newPosition = TopBGStartPosition;
        newPosition.y += 7;
        TopBG.transform.position = newPosition;
        
        newPosition = BottomBGStartPosition;
        newPosition.y -= 7;
        BottomBG.transform.position = newPosition;
        
        if( MultiplayerGameObject != null ) {
            newPosition = MultiplayerGOStartPosition;
            newPosition.x += 7;
            MultiplayerGameObject.transform.position = newPosition;
        }
        
        newPosition = LogoStartPosition;
        newPosition.y += 7;
        LogoGameObject.transform.localPosition = newPosition;
        
        newPosition = GryllsStartPosition;
        newPosition.x += 19;
        GryllsGameObject.transform.localPosition = newPosition;
        
        newPosition = BearStartPosition;
        newPosition.y -= 19;
        BearGameObject.transform.localPosition = newPosition;
    }
    
    void OnIntroUpdate(float t) {
    
    }
    
    void ApplyAspectRatioModifications( GameObject _object ) {
        AspectRatioScaler[] compArray = _object.GetComponents<AspectRatioScaler>();

        foreach(AspectRatioScaler comp in compArray) {
            comp.ApplyModifications();
        }
    }
    
    /// <summary>
    /// The top and bottom backgrounds move back over 0.25 s. Only the top move names a completion,
    /// MoveCharacters on this object, so the second stage waits for that move.
    /// </summary>
    void OnIntroDelayComplete() {
        iTween.MoveTo(TopBG, iTween.Hash("position", TopBGStartPosition, 
            "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic,
            "oncompletetarget", gameObject, "oncomplete", "MoveCharacters"));

        iTween.MoveTo(BottomBG, iTween.Hash("position", BottomBGStartPosition, 
            "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic));

        if( MultiplayerGameObject != null ) {
            iTween.MoveTo(MultiplayerGameObject, iTween.Hash("position", MultiplayerGOStartPosition, 
                "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic));
        }


    }
    
    /// <summary>
    /// These moves use islocal so they match the local resting positions read in Start.
    /// </summary>
    void MoveCharacters() {
        iTween.MoveTo(BearGameObject, iTween.Hash("position", BearStartPosition, 
            "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));

        iTween.MoveTo(GryllsGameObject, iTween.Hash("position", GryllsStartPosition, 
            "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));

        iTween.MoveTo(LogoGameObject, iTween.Hash("position", LogoStartPosition, 
            "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));

    }

    public void OnPlayPressed( ) {
        UIPanelManager.instance.BringIn("LevelSelectPanel");
    }
    
    /// <summary>
    /// Skips level select and takes the same steps as LevelSelectPanel's play button, but without
    /// its started check.
    /// </summary>
    public void OnPlayNowPressed( ) {
        Debug.Log("OnPlayPressed");
        Time.timeScale = 1;
        MusicMgr.Play( "Set1" );
        MenuSource.Stop();
        UIPanelManager.instance.BringIn("GameplayPanel");
        GameState.FireEventStartNewGame();
    }
    
    public void OnAchievementsPressed() {
        UIPanelManager.instance.BringIn("ObjectivesPanel");
    }
    
    public void OnOptionsPressed() {
        UIPanelManager.instance.BringIn("OptionsPanel");
    }
    
    public void OnStatsPressed() {
        UIPanelManager.instance.BringIn("StatsPanel");
    }
    
    public void OnStorePressed() {
        UIPanelManager.instance.BringIn("StorePanel");
    }

    /// <summary>
    /// Stops the gameplay music and restarts the menu track.
    /// </summary>
    public void PlayTitleMusic() {
        MusicMgr.Stop();
        MenuSource.Play();
    }
	
	void OnBackPressed() {
	    Application.runInBackground = false;
	    Application.Quit();
	}

    void OnMoreGamesPressed() {
        // On Android the button toggles the coming-soon object; on other platforms it opens the
        // more-games web page.
        if(Application.platform == RuntimePlatform.Android) {
			showingComingSoon = !showingComingSoon;
			MoreGames.SetActiveRecursively(!showingComingSoon);
			ComingSoon.SetActiveRecursively(showingComingSoon);
        } else {
            F84WebView.ShowURL("http://www.mobile-title.example/more_games.php");
        }
    }
    
    private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue) {
        // Any d-pad direction opens level select, the same as the play button.
        if(buttonValue == F84iCadeManager.iCadeState.D_PAD_CENTER 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_LEFT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_RIGHT 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP_LEFT 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP_RIGHT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN_LEFT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN_RIGHT) {

            Debug.Log("MainMenuPanel.OnControllerButonDown");
            UIPanelManager.instance.BringIn("LevelSelectPanel");
        }
    }
    
    void OnRateYes() 
    {
    	// Both Yes and No set the target to 0, which switches off the launch counting in Start
    	// while it stays 0, and the change is saved at once.
    	GameState.Instance.TargetLaunchCountForRate = 0;
    	GameState.Instance.LaunchCount = 0;
		
		GameState.Instance.WriteSaveDataToMemCard();
		
		// Opens the store's review page for the app.
		UnityEngine.Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
    }
    
    void OnRateNo() 
    {
    	GameState.Instance.TargetLaunchCountForRate = 0;
    	GameState.Instance.LaunchCount = 0;
		
		GameState.Instance.WriteSaveDataToMemCard();
    }
    
    void OnRateLater() 
    {
		// Choosing Later restarts the count with a longer target of 5 launches instead of 3.
		GameState.Instance.TargetLaunchCountForRate = 5;
    	GameState.Instance.LaunchCount = 0;
		
		GameState.Instance.WriteSaveDataToMemCard();
    }
	
	/// <summary>
	/// Fetches the current version string from a server and shows the update notification when it
	/// differs from the expected one.
	/// </summary>
	IEnumerator IsAppOutDated( ) {
		bool AppIsOutDated = false;
		
		Debug.Log("checking version");
		
		string versionUrl = "http://api.studio-site.example/endless_runner/php/survival-run-version.php";
		
		// The platform flags are checked before the Android runtime test, so a flagged Android
		// build uses its store's address; other platforms keep the default address.
		if(GameState.NOOK) 
		{
			versionUrl = "http://mobile-title.example/version/nook-version.php";
		}
		else if(GameState.AMAZON) 
		{
			versionUrl = "http://mobile-title.example/version/amazon-version.php";
		}
		else if(Application.platform == RuntimePlatform.Android) {
			versionUrl = "http://mobile-title.example/version/android-version.php";
		}
		
		WWW version_get = new WWW(versionUrl);
		
	    // Yielding the request resumes the coroutine once the download finishes or fails.
	    yield return version_get;
	
	    // A failed request counts as up to date, so no notification shows while offline.
	    if (version_get.error != null) { 
		    Debug.Log("Error trying to get version num" ); 
		    AppIsOutDated = false;
	    } else { 
		    Debug.Log( version_get.text ); 
		    // Any reply that is not exactly the expected string, including one with extra
		    // whitespace, marks the app as outdated.
		    if(version_get.text != "1.3.2") 
		    { 
		    	AppIsOutDated = true; 
		    } else { 
		    	AppIsOutDated = false; 
		    }; 
	    }
	
	    if( AppIsOutDated ){
	    	GameState.Instance.DisplayInGameNotification(GameState.GameNotification.UpdateNote);
		}
    }
}
