using UnityEngine;

/// <summary>
/// Opens and closes the credits screen.
/// </summary>
public class FacebookManager : MonoBehaviour {
	
	public static FacebookManager Instance;
	
	public GameObject creditsScreen;
	
	private void Awake() {
		Instance = this;
	}
	
	public void ShowCreditsScreen() {
		creditsScreen.SetActiveRecursively(true);
	}
	
	public void HideCreditsScreen() {
		creditsScreen.SetActiveRecursively(false);
	}
}
