using UnityEngine;

/// <summary>
/// Plays the gameplay music sets on the "Music Player" sources; each source's clip is named after
/// its set.
/// </summary>
public class MusicManager : MonoBehaviour {
	
	private float _volume = 1f;
	
	public float volume {
		get { return _volume; }
		set {
			_volume = value;
			foreach (AudioSource source in MusicSources()) {
				source.volume = value;
			}
		}
	}
	
	public void Play(string setName) {
		foreach (AudioSource source in MusicSources()) {
			if (source.clip != null && source.clip.name == setName) {
				source.Play();
			} else {
				source.Stop();
			}
		}
	}
	
	public void Stop() {
		foreach (AudioSource source in MusicSources()) {
			source.Stop();
		}
	}
	
	private AudioSource[] MusicSources() {
		return GameObject.Find("Music Player").GetComponents<AudioSource>();
	}
}
