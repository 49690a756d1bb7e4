/*
 * Shows a popup that pops a figure in with an elastic scale, shows a random localized hint and
 * animates the level number from the previous level to the current one. Show is the entry point:
 * it starts the scale tween, fills the hint text, then starts the level tween, and both tweens run
 * independently of Time.timeScale. Awake must have built the hint list before displayRandomFact is
 * called.
 */
using UnityEngine;
using System.Collections;

public class SherpaPopup : MonoBehaviour
{
    public SpriteText FactText;
    public SpriteText LevelText;
    public GameObject Sherpa;
    public GameObject SherpaBackground;
    public Material SherpaWhiteMat;
    public AudioClip SherpaClip;
    ArrayList Facts;
    void Awake()
    {
        // Holds 31 localization keys; GameState.NOOK picks whether hint 21 or hint 22 fills the
        // slot between 20 and 23.
        Facts = new ArrayList();
        Facts.Add("Sherpa.Hint.0");
        Facts.Add("Sherpa.Hint.1");
        Facts.Add("Sherpa.Hint.2");
        Facts.Add("Sherpa.Hint.3");
        Facts.Add("Sherpa.Hint.4");
        Facts.Add("Sherpa.Hint.5");
        Facts.Add("Sherpa.Hint.6");
        Facts.Add("Sherpa.Hint.7");
        Facts.Add("Sherpa.Hint.8");
        Facts.Add("Sherpa.Hint.9");
        Facts.Add("Sherpa.Hint.10");
        Facts.Add("Sherpa.Hint.11");
        Facts.Add("Sherpa.Hint.12");
        Facts.Add("Sherpa.Hint.13");
        Facts.Add("Sherpa.Hint.14");
        Facts.Add("Sherpa.Hint.15");
        Facts.Add("Sherpa.Hint.16");
        Facts.Add("Sherpa.Hint.17");
        Facts.Add("Sherpa.Hint.18");
        Facts.Add("Sherpa.Hint.19");
        Facts.Add("Sherpa.Hint.20");
        Facts.Add(GameState.NOOK ? "Sherpa.Hint.21" : "Sherpa.Hint.22");
        Facts.Add("Sherpa.Hint.23");
        Facts.Add("Sherpa.Hint.24");
        Facts.Add("Sherpa.Hint.25");
        Facts.Add("Sherpa.Hint.26");
        Facts.Add("Sherpa.Hint.27");
        Facts.Add("Sherpa.Hint.28");
        Facts.Add("Sherpa.Hint.29");
        Facts.Add("Sherpa.Hint.30");
        Facts.Add("Sherpa.Hint.31");
    }

    public void Show()
    {
        if (!Sherpa)
            return;

        // The current material is kept in the closure and put back when the scale tween completes,
        // so the white material shows only while the figure grows from 0.2 to full size over 0.125
        // s.
        Material defaultSherpaMaterial = SherpaBackground.renderer.material;
        SherpaBackground.renderer.material = SherpaWhiteMat;
        float from = 0.2f;
        Vector3 toScale = new Vector3(1, 1, 1);
        Sherpa.transform.localScale = new Vector3(from, from, from);
        TweenConfig tweenConfig = new TweenConfig()
            .scale(toScale, false)
            .setEaseType(EaseType.EaseOutElastic)
            .setUpdateType(UpdateType.TimeScaleIndependentUpdate)
            .onComplete((AbstractTween obj) =>
                    {
                        SherpaBackground.renderer.material = defaultSherpaMaterial;
                    });

        Go.to(Sherpa.transform, 0.25f * 0.5f, tweenConfig);
        
        displayRandomFact();

        UpdateLevelNum();
        SessionStats.Instance.UpdateGameFlow(this.name);
    }

    public void displayRandomFact()
    {
        // Random.Range with int bounds excludes the upper bound, so indices run from 0 to Count-1.
        FactText.Text = Localization.instance.Get(Facts[Random.Range(0, Facts.Count)] as string);
    }

    private void UpdateLevelNum()
    {
        // Shows the previous level first; at CurrentLevel 5 this reads 4, and the completion
        // handler below switches it to 5 and plays the clip after the 0.5 s delay and 0.175 s
        // tween.
        LevelText.Text = (GameState.Instance.CurrentLevel-1).ToString();

        TweenConfig tweenConfig = new TweenConfig()
                    .scale(new Vector3(1.0f, 1.0f, 1.0f), false)
                    .setDelay(0.5f)
                    .setUpdateType(UpdateType.TimeScaleIndependentUpdate)
                    .onComplete((AbstractTween obj) =>
                    {
                        LevelText.Text = GameState.Instance.CurrentLevel.ToString();
                        AudioMgr.Instance.PlayAtVolume(SherpaClip, 1.0f);
                    });

        Go.to(LevelText.transform, 0.175f, tweenConfig);
    }
}
