using UnityEngine;
using System.Collections;

/// <summary>
/// The in-game panel. After a pause it counts down three real seconds before play resumes.
/// </summary>
public class GameplayPanel : MonoBehaviour {
	
	private const int CountdownSeconds = 3;
	
	public void ResumeGameplayWithCountdown() {
		StartCoroutine(CountdownThenResume());
	}
	
	private IEnumerator CountdownThenResume() {
		// Real time is used because the game is paused with timeScale 0.
		for (int i = CountdownSeconds; i > 0; i--) {
			Debug.Log("Resuming in " + i);
			float secondEnd = Time.realtimeSinceStartup + 1f;
			while (Time.realtimeSinceStartup < secondEnd) {
				yield return null;
			}
		}
		Time.timeScale = 1f;
	}
}
