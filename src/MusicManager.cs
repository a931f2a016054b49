using UnityEngine;

/// <summary>
/// Plays the music held by its AudioSource; GameManager sends SoundON and SoundOff.
/// </summary>
public class MusicManager : MonoBehaviour {

	void SoundON () {
		AudioSource music = GetComponent<AudioSource> ();

		if (!music.isPlaying)
			music.Play ();
	}

	void SoundOff () {
		GetComponent<AudioSource> ().Stop ();
	}
}
