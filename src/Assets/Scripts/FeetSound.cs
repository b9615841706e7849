/*
 * Plays the footstep clip with pitch randomized between 0.75 and 1.51.
 */
using UnityEngine;

public class FeetSound : MonoBehaviour {
	public Sound sound;
	public AudioClip clip;

	public void PlayFootstep() {
		sound.audioSource.pitch = UnityEngine.Random.Range (0.75f, 1.51f);
		sound.Play (clip, -1f);
	}
}
