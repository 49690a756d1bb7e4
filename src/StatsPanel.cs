/*
 * Fills a statistics panel from GameState each time it is enabled and places a marker along a hill
 * path to show progress through the current level. The first enable comes before Start, so the
 * isInitialized flag skips that pass. Start records the leaderboard button's position, and later
 * enables either restore it, if the player is authenticated, or move it far out of view. The
 * playerAuthenticated event, subscribed only while enabled, restores the button if sign-in
 * completes while the panel is shown. OnDisplayed does all text, marker and layer updates.
 */
using UnityEngine;

public class StatsPanel : MonoBehaviour
{
    public SpriteText CurrentCoinsText;
    public SpriteText CurrentGrubsText;
    public SpriteText MultiplierText;
    public SpriteText HighestScoreText;
    public SpriteText LongestRunText;
    public SpriteText MostCoinsText;
    public SpriteText TotalGamesText;
    public SpriteText TotalDistanceText;
    public SpriteText TotalCoinsText;
    public SpriteText NextLevelDistanceText;

    public GameObject GryllsGameObject;
    public GameObject LevelMeterMask;
    public GameObject GreenHillGameObject;
    public GameObject TopBGGameObject;
    public GameObject GameCenterButton;

    // Member Vars
    private GameState gameState;
    private Vector3 GameCenterInitialPosition;

    // Controls whether we are ready (initialized) to be shown or not.
    private bool isInitialized = false;

    void OnEnable()
    {
        F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;
        gameState = GameState.Instance;
        if (isInitialized)
        {
            if (F84GameCenterBinding.isPlayerAuthenticated)
            {
                GameCenterButton.transform.localPosition = GameCenterInitialPosition;
                GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
            }
            else
            {
                GameCenterButton.transform.localPosition = new Vector3(10000, 10000, 10000);
            }
            SessionStats.Instance.UpdateGameFlow(this.name);
            OnDisplayed();
            System.GC.Collect();
        }
    }

    void OnDisable()
    {
        F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;
    }

    void Start()
    {
        gameState = GameState.Instance;
        GameCenterInitialPosition = GameCenterButton.transform.localPosition;
        isInitialized = true;
    }

    void OnGameCenterAuthenticated()
    {
        GameCenterButton.transform.localPosition = GameCenterInitialPosition;
        GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
    }

    public void OnDisplayed()
    {
        CurrentCoinsText.Text = GameState.Instance.Coins.ToString("n0");
        CurrentGrubsText.Text = GameState.Instance.GrubCount.ToString();

        string currentMultiple = GameState.Instance.CurrentLevel.ToString();
        // Level 75 is treated as the top level: the multiplier gets the localized max label, the
        // marker is pinned to the end of the path and the remaining-distance text is cleared.
        if (GameState.Instance.CurrentLevel == 75)
            currentMultiple = currentMultiple + " " + Localization.instance.Get("Generic.Max");

        MultiplierText.Text = currentMultiple;
        HighestScoreText.Text = GameState.Instance.HighestScore.ToString("n0");
        LongestRunText.Text = GameState.Instance.LongestRun.ToString("n0") + " m";
        MostCoinsText.Text = GameState.Instance.MostCoins.ToString("n0");
        TotalGamesText.Text = GameState.Instance.TotalGames.ToString("n0");
        TotalDistanceText.Text = GameState.Instance.TotalDistance.ToString("n0") + " m";
        TotalCoinsText.Text = GameState.Instance.TotalCoins.ToString("n0");
        
        // gryll distance
        long totalLevelDistance = (gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel) + (500 * gameState.CurrentLevel);
        // Level length is L cubed plus 500·L; at level 10 that is 6000 m, so 1500 m into the level
        // gives 0.25 and the text below shows 4500 m. At level 75 the length is 459375 m.
        float percentDistance = (gameState.DistanceInCurrentLevel / (float)totalLevelDistance);
        
        if (gameState.CurrentLevel == 75)
        {
            percentDistance = 1.0f;
        }

        // update gryll pos to where needed
        Vector3 gryllLocalPos = iTween.PointOnPath(GameOverPanel.LocalPathPoints, percentDistance);
        Vector3 gryllWorldPos = GreenHillGameObject.transform.localToWorldMatrix.MultiplyPoint3x4(gryllLocalPos);
        gryllWorldPos.x = gryllWorldPos.x - 30;
        GryllsGameObject.transform.position = gryllWorldPos;

        // UI adjustments
        // offset trail from edge of earth
        Vector3 gryllPos = GryllsGameObject.transform.position;
        gryllPos.y = gryllPos.y + 0.05f;

        GryllsGameObject.transform.position = gryllPos;

        AspectRatioScaler aspectRatioGryll = GryllsGameObject.GetComponent<AspectRatioScaler>();
        if (aspectRatioGryll)
        {
            aspectRatioGryll.ApplyModifications();
        }


        if (gameState.CurrentLevel == 75)
        {
            NextLevelDistanceText.Text = string.Empty;
        }
        else
        {
            NextLevelDistanceText.Text = (totalLevelDistance - gameState.DistanceInCurrentLevel) + " m";

        }

        // Puts the meter mask, the hill and the top background with its direct children on the
        // layer named Mask; grandchildren keep their layers.
        int maskLayer = LayerMask.NameToLayer("Mask");
        LevelMeterMask.layer = maskLayer;
        GreenHillGameObject.layer = maskLayer;
        TopBGGameObject.layer = maskLayer;

        // traverse the children and set them too
        int TopBGChildren = TopBGGameObject.transform.GetChildCount();
        for (int i = 0; i < TopBGChildren; i++)
        {
            TopBGGameObject.transform.GetChild(i).gameObject.layer = maskLayer;
        }

        // The mask follows the marker by copying its local position.
        LevelMeterMask.transform.localPosition = GryllsGameObject.transform.localPosition;
    }

    void OnGameCenterPressed()
    {
        F84GameCenterBinding.ShowLeaderboard();
    }

    void OnBackPressed()
    {
        UIPanelManager.instance.BringIn("LevelSelectPanel");
    }
}
