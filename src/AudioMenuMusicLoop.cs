using UnityEngine;

/// <summary>
/// Switches from the gameplay music back to the menu music.
/// </summary>
public class AudioMenuMusicLoop : MonoBehaviour {
	
	public void PlayMenuMusic() {
		GameObject audioListener = GameObject.FindGameObjectWithTag("AudioListener");
		audioListener.GetComponent<MusicManager>().Stop();
		audioListener.GetComponent<AudioSource>().Play();
	}
}
