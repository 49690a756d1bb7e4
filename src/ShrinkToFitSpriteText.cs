/*
 * Shrinks a SpriteText's character size in 0.01 steps until its text fits MaxWidth, on enable and
 * after each localization.
 */
using UnityEngine;

public class ShrinkToFitSpriteText : MonoBehaviour {
	
	private SpriteText _spriteText;
	
	public float MaxWidth = 2.0f;
	
	private float _decrementer = 0.01f;

	void OnEnable() {
		ShrinkToFit();
	}

    void OnLocalize(Localization loc)
    {
    }

    void OnLocalized()
    {
        ShrinkToFit();
    }

    void ShrinkToFit()
    {
        if (!_spriteText) {
			_spriteText = gameObject.GetComponent<SpriteText>();
		}
		
		// Only ever shrinks, and stops before the size would reach zero even if the text is still
		// too wide.
		while (_spriteText.GetWidth(_spriteText.text) > MaxWidth ) {
			float newCharacterSize = (_spriteText.characterSize - _decrementer);
			if (newCharacterSize <= 0) {
				break;
			}
			_spriteText.SetCharacterSize(newCharacterSize);
		}
    }
}
