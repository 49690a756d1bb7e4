using UnityEngine;

/// <summary>
/// Plays the game's sound effects on its AudioSource.
/// </summary>
public class AudioMgr : MonoBehaviour {
	
	public static AudioMgr Instance;
	
	private AudioSource source;
	
	private void Awake() {
		Instance = this;
		source = GetComponent<AudioSource>();
	}
	
	public void PlayAtVolume(AudioClip clip, float volume) {
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}
}
