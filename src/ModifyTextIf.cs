/*
 * Replaces a SpriteText's text with newText, or with its localized value when newText is a key, if
 * the running platform matches one of the enabled platform flags. The private debug flags let a
 * platform's override apply on other platforms.
 */
using UnityEngine;


public class ModifyTextIf : MonoBehaviour {
	
	public  SpriteText spriteText;
	
	public bool Android;
	
	public bool iOS;
	
	public bool Nook;
    
    private bool debugAndroid;
	
    private bool debugiOS;
    
    private bool debugNook;

	public string newText;
	
	public bool textIsLocKey;
	
	// Use this for initialization
	void Start () {		
		setText();
	}
	
	void setText() {
		
		
		if((Application.platform == RuntimePlatform.Android && Android) || (Android && debugAndroid)) {
			spriteText.Text = (textIsLocKey) ? Localization.instance.Get(newText) : newText;	
		}

		if((Application.platform == RuntimePlatform.IPhonePlayer && iOS) || (iOS && debugiOS)) {
			spriteText.Text = (textIsLocKey) ? Localization.instance.Get(newText) : newText;	
		}
		
        if((GameState.NOOK && Nook) || (Nook && debugNook)) {
            spriteText.Text = (textIsLocKey) ? Localization.instance.Get(newText) : newText;
        }
		
		

	}
	
	void OnEnable() {
		// Only key-based text needs reapplying, because the localized value can change between
		// activations; sending OnLocalized lets other components on the object react.
		if(textIsLocKey) {
			setText();
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	void OnLocalize() {
		if(textIsLocKey) {
			setText();
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
	}
}
