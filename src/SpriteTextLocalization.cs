/*
 * Fills the attached SpriteText from the localization table, adds fixed text around it and applies
 * a letter-case style, then refreshes it whenever the language changes while enabled. After each
 * refresh it sends OnLocalized to the GameObject so sibling components can react, for example to
 * refit the text.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class SpriteTextLocalization : MonoBehaviour
{
    public enum CapStyles
    {
        Default,
        PascalCase,
        Uppercase,
        Lowercase
    }

    public string prependString = string.Empty;
    public string appendString = string.Empty;
    public string key;
    public CapStyles capStyle = CapStyles.Default;

    private string mLanguage;
    private bool mStarted = false;

    void OnLocalize(Localization loc)
    {
        if (mLanguage != loc.currentLanguage) Localize();
    }

    void OnEnable()
    {
        // mStarted stops OnEnable from localizing before Start on the first enable; later enables
        // refresh in case the language changed while disabled.
        if (mStarted && Localization.instance != null) Localize();
        Localization.onLanguageChanged += Localize;
    }

    void OnDisable()
    {
        Localization.onLanguageChanged -= Localize;
    }

    void Start()
    {
        mStarted = true;
        if (Localization.instance != null) Localize();
    }

    public void Localize()
    {
        Localization loc = Localization.instance;

        SpriteText spriteText = GetComponent<SpriteText>();
        // An empty key falls back to the SpriteText GameObject's name as the key.
        string res = string.IsNullOrEmpty(key) ? loc.Get(spriteText.name) : loc.Get(key);
        res = prependString + res + appendString;

        if (spriteText != null)
        {
            switch (capStyle)
            {
                case CapStyles.Uppercase:
                    {
                        res = res.ToUpperInvariant();
                        break;
                    }

                case CapStyles.Lowercase:
                    {
                        res = res.ToLowerInvariant();
                        break;
                    }

                case CapStyles.PascalCase:
                    {
                        // Upper-cases the first character and every character after a space and
                        // lower-cases the rest, so "hELLO wORLD" becomes "Hello World"; prepended
                        // and appended text are cased too.
                        char[] chars = res.ToCharArray();
                        res = string.Empty;

                        for (int i = 0; i < chars.Length; ++i)
                        {
                            if (i == 0 || ((i > 0) && chars[i-1] == ' '))
                            {
                                res += chars[i].ToString().ToUpperInvariant();
                            }
                            else
                            {
                                res += chars[i].ToString().ToLowerInvariant();
                            }
                        }
                        break;
                    }
            }
            spriteText.Text = res;
        }
        
        // Stored so OnLocalize skips the work when the language is unchanged.
        mLanguage = loc.currentLanguage;
        gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
    }

}
