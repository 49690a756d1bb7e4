using UnityEngine;

public class SkillzGameOverPanel : MonoBehaviour
{
    public SpriteText distanceText;
    public SpriteText coinsText;
    public SpriteText scoreText;
    public SpriteText autoSubmitText;
    public AudioMenuMusicLoop MenuMusicLoop;

    private GameState gameState;
    private static int SECONDS_UNTIL_AUTO_SUBMIT = 5;
    private float currSecondsUntilAutoSumbit;

    // from the update deltaTime calculations from the rotate transform class
    private float currentTime;
    private float _deltaTime = 0.0f;

    #region Unity Methods

    // Use this for initialization
    void Start()
    {
        gameState = GameState.Instance;
    }
    
    void OnEnable()
    {
        // gameState is set in Start, which runs after the first OnEnable, so nothing is filled in
        // or started the first time the panel is enabled.
        if (gameState == null)
            return;
            
        distanceText.Text = gameState.CurrentDistance.ToString("n0") + "m";
        coinsText.Text = gameState.CurrentCoins.ToString("n0");
        scoreText.Text =  gameState.CurrentScore.ToString("n0");
        
        // Real time is used so the countdown runs even when the game's timeScale is zero.
        currentTime = Time.realtimeSinceStartup;
        currSecondsUntilAutoSumbit = SECONDS_UNTIL_AUTO_SUBMIT;
        
        SessionStats.Instance.OnSkillzRunEnd(gameState.CurrentDistance, gameState.CurrentCoins, gameState.CurrentScore);
    }

    // Update is called once per frame
    void Update()
    {
        _deltaTime = Time.realtimeSinceStartup - currentTime;
        currentTime = Time.realtimeSinceStartup;
        
        // only do work until the auto submit countdown runs out
        if (currSecondsUntilAutoSumbit > 0) {
            // The label shows the seconds rounded up, so 4.2 seconds left reads 5 and the last
            // second reads 1.
            currSecondsUntilAutoSumbit -= _deltaTime;
            
            autoSubmitText.Text = Localization.instance.Get("SkillzGameOver.AutoSubmit").Replace("%N", Mathf.CeilToInt(currSecondsUntilAutoSumbit).ToString());
            
            // only done once when this gets below 0
            if (currSecondsUntilAutoSumbit <= 0) {
                SubmitScoreToSkillz();
            }
        }
    }

    #endregion
    
    
    void SubmitScoreToSkillz() {
        Debug.Log("SkillzGameOverPanel::SubmitScoreToSkillz");
        
        // since we don't have a normal LevelSelectPanel to click, disable this robustly
        currSecondsUntilAutoSumbit = -1;

        F84SkillzManager.instance.finishMatch();

        UIPanelManager.instance.BringIn("LevelSelectPanel");
        MenuMusicLoop.PlayMenuMusic();
        

    }


}
