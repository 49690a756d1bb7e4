/*
 * Drives the level-select screen: a scroll list of pages with left and right arrows, a high-score
 * label, icons for the two equipped gear slots, and a gear button that moves in depth while a
 * middle page is showing. OnEnable rebuilds this state on every visit. Start, which Unity runs
 * after the first OnEnable, caches the audio sources and registers the snap callback that keeps
 * the arrow colors in step with the page. Starting a game, from the play button or any d-pad
 * direction, sets time running, swaps the menu music for gameplay music and brings in the gameplay
 * panel.
 */
using UnityEngine;

public class LevelSelectPanel : MonoBehaviour
{
    public UIScrollList ScrollList;
    public SpriteText HighScoreText;
    public GameObject[] GearIcons;
    public GameObject[] QuestionIcons;
    public Transform[] IconMarkers;
    public Transform GearTransform;
	public MeshRenderer LeftButtonMeshRenderer;
	public MeshRenderer RightButtonMeshRenderer;
    public UIListItemContainer RibItem;
    public GameObject MoreGames;
    public GameObject ComingSoon;
	
	/// <summary>
	/// Toggled by the more-games button on Android to swap the more-games object for the
	/// coming-soon one; reset to false on each enable.
	/// </summary>
	private bool showingComingSoon;
    /// <summary>
    /// False during the first OnEnable, because Unity calls OnEnable before Start; it gates work
    /// that needs the references cached in Start.
    /// </summary>
    private bool hasStarted;
    private MusicManager MusicMgr;
    private AudioSource MenuSource;
    private Vector3 initialGearPosition;  
    /// <summary>
    /// Together with the saved GearRib flag, decides whether the rib page stays in the list and
    /// whether page 1 counts as a middle page.
    /// </summary>
    private bool showRibPanel;
	
    // Use this for initialization
    void Start() {
        hasStarted = true;
        initialGearPosition = GearTransform.localPosition;
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
        MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
        ScrollList.AddItemSnappedDelegate(OnItemSnapped);  
                
    }

    void OnEnable() {
        
		// Page 0 is shown first, so the left arrow starts dimmed and the right arrow lit.
		LeftButtonMeshRenderer.material.color = new Color(0.117647058f, 0.117647058f, 0.117647058f);
		RightButtonMeshRenderer.material.color = Color.white;
		ScrollList.ScrollToItem(0, 0);
        HighScoreText.Text = GameState.Instance.HighestScore.ToString("n0");

        // Saved gear values are offset by one to index GearIcons, so a value of 0 gives -1,
        // matches no icon and leaves that slot's question mark showing.
        int circleIndex = (int)GameState.Instance.GetGearAtIndex(0) - 1;
        int rhombusIndex = (int)GameState.Instance.GetGearAtIndex(1) - 1;
		
		showingComingSoon = false;
		
        // The question marks are put in place first and are only moved aside when a matching gear
        // icon takes their marker.
        QuestionIcons[0].transform.localPosition = IconMarkers[0].localPosition;
        QuestionIcons[1].transform.localPosition = IconMarkers[1].localPosition;

        for( int i = 0; i < GearIcons.Length; i++) {
            // Example: circleIndex 2 and rhombusIndex 4 put GearIcons[2] on marker 0 and
            // GearIcons[4] on marker 1, and every other icon is parked at x 1000. If both indices
            // are equal, the first branch wins and slot 1 keeps its question mark.
            if(i == circleIndex) {
                GearIcons[i].transform.localPosition = IconMarkers[0].localPosition;
                QuestionIcons[0].transform.localPosition = new Vector3(1000, 0, 0);
            } else if(i == rhombusIndex) {
                GearIcons[i].transform.localPosition = IconMarkers[1].localPosition;
                QuestionIcons[1].transform.localPosition = new Vector3(1000, 0, 0);
            } else {
                GearIcons[i].transform.localPosition = new Vector3(1000, 0, 0);
            }
        }

        SessionStats.Instance.UpdateGameFlow(this.name);


        // Skipped on the first enable; on later visits the rib page is removed unless showRibPanel
        // is set and the rib is not yet owned.
        if(hasStarted) {
            if(!showRibPanel || GameState.Instance.GetBool(GameState.SaveKey.GearRib)) {
                ScrollList.RemoveItem(RibItem, false);
            } 

            System.GC.Collect();
        }
        
        // On builds with the NOOK flag, only the first page is kept.
        if(GameState.NOOK) { 
            removeExtraScrollScreens();
        }
        
        // make sure scroll list is in sync

		ScrollList.ScrollToItem(0, 0);
        
        GameState.FireEventMenuEntered();
        
        // Subscribed on each enable and removed in OnDisable, so the panel reacts to controller
        // input only while it is active.
        F84iCadeManager.buttonDown += OnControllerButtonDown;
    }
    
    void OnDisable() {
        F84iCadeManager.buttonDown -= OnControllerButtonDown;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 newGearPosition = GearTransform.localPosition;

        // While the rib page is in play, the gear sits at z 10 when the scroll position is
        // strictly between 0.15 and 0.85, and at z -10 otherwise. The z sign is checked first, so
        // the transform is written only when it flips.
        if(showRibPanel && !GameState.Instance.GetBool(GameState.SaveKey.GearRib)) {
            if(ScrollList.ScrollPosition > 0.15 && ScrollList.ScrollPosition < 0.85) {
                if(newGearPosition.z < 0) {
                    newGearPosition.z = 10;
                    GearTransform.localPosition = newGearPosition;
                }
            } else {
                if(newGearPosition.z > 0) {
                    newGearPosition.z = -10;
                    GearTransform.localPosition = newGearPosition;
                }
            }
        } else {
            // Without the rib page, the gear is held at z -10.
            if(newGearPosition.z > 0) {
                newGearPosition.z = -10;
                GearTransform.localPosition = newGearPosition;
            }
        }
    }

    void OnItemSnapped( IUIListObject item ) {
        // Keeps the arrow colors matched to the page once a swipe snaps.
        SetArrowColors(item.Index);
    }
    
    void OnPlayPressed( ) {
		UnityEngine.Debug.Log ("OnPlayPressed(): hasStarted: " + hasStarted);
        // Guarded because MusicMgr and MenuSource are only looked up in Start.
        if( hasStarted ) {
			UnityEngine.Debug.Log ("OnPlayPressed");
            // The main menu sets the time scale to 0 while it is shown, so time is set running
            // again here.
            Time.timeScale = 1;
            MusicMgr.Play( "Set1" );
            MenuSource.Stop();
            UIPanelManager.instance.BringIn("GameplayPanel");
            GameState.FireEventStartNewGame();
        }
    }
    
    void OnBackPressed( ) {
        UIPanelManager.instance.BringIn("MainMenuPanel");
    }
    
    void OnGearPressed( ) {
        StorePanel.IsScrollingToGear = true;
        UIPanelManager.instance.BringIn("StorePanel");
    }
    
    void OnRightArrowTapped() {
        int currIndex = ScrollList.SnappedItem.Index;
        
        // Colors are set for the target index at once, before the animated scroll snaps; the snap
        // callback then sets them again for the same page.
        if(currIndex + 1 < ScrollList.Count) {
            SetArrowColors(currIndex + 1 );
            ScrollList.ScrollToItem(ScrollList.GetItem(currIndex+1), 1);
        }
    }
    
    void OnLeftArrowTapped() {
        int currIndex = ScrollList.SnappedItem.Index;
        
        // Does nothing on the first page.
        if(currIndex - 1 >= 0) {
            SetArrowColors(currIndex - 1);
            ScrollList.ScrollToItem(ScrollList.GetItem(currIndex - 1), 1);
        }
    }

    void OnMoreGamesPressed() {
        if(Application.platform == RuntimePlatform.Android) {
            // On Android the button toggles between the more-games and coming-soon objects instead
            // of opening a web page.
            showingComingSoon = !showingComingSoon;
            MoreGames.SetActiveRecursively(!showingComingSoon);
            ComingSoon.SetActiveRecursively(showingComingSoon);
        } else {
            F84WebView.ShowURL("http://www.mobile-title.example/more_games.php");
        }
    }
    
    void SetArrowColors(int index) {
        // Example with the rib page present and not owned: index 0 dims the left arrow, 1 lights
        // both arrows, and 2 dims the right arrow. Without the rib page, any index above 0 is
        // treated as the last page and dims the right arrow.
        if(index == 0) {
            LeftButtonMeshRenderer.material.color = new Color(0.117647058f, 0.117647058f, 0.117647058f);
            RightButtonMeshRenderer.material.color = Color.white;
            
        } else if(!showRibPanel || GameState.Instance.GetBool(GameState.SaveKey.GearRib) || index == 2) {
            LeftButtonMeshRenderer.material.color = Color.white;
            RightButtonMeshRenderer.material.color = new Color(0.117647058f, 0.117647058f, 0.117647058f);
            
        } else if(index == 1) {
            UnityEngine.Debug.Log("WHITE!");
            LeftButtonMeshRenderer.material.color = Color.white;
            RightButtonMeshRenderer.material.color = Color.white;
        }
    }

    private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue) {
        // Any d-pad direction starts a game.
        if(buttonValue == F84iCadeManager.iCadeState.D_PAD_CENTER 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_LEFT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_RIGHT 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP_LEFT 
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_UP_RIGHT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN_LEFT
        || buttonValue == F84iCadeManager.iCadeState.D_PAD_DOWN_RIGHT) {

            Debug.Log("LevelSelectPanel.OnControllerButonDown");
            OnPlayPressed();
       
        }
    }
	
    void removeExtraScrollScreens() {
        // Removes pages from the end until one remains; with one page or none, it does nothing.
        while(ScrollList.Count > 1) {
            ScrollList.RemoveItem(ScrollList.Count - 1, true);
        }
    }
    
    void OnRibTapped() {
        UIPanelManager.instance.BringIn("MoreCoinsPanel");
    }
}
