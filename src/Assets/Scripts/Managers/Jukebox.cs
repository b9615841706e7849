/*
 * Plays the tracks in shuffled order, with no repeats until the queue is empty, and then refills
 * and reshuffles it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Jukebox : MonoBehaviour
{
	public AudioClip[] tracks;
	public Sound sound;

	List<AudioClip> trackQueue;

	public void StopCurrentTrack(float fadeLength = 0) {
		sound.Stop(fadeLength);
	}

	public void PlayNextTrack () {
		if (trackQueue.Count <= 0) {
			ReShuffle();
		}

		// The queue is used from its end, so playing the last entry and removing it costs no
		// shifting.
		sound.PlayLoop(trackQueue[trackQueue.Count-1]);
		trackQueue.RemoveAt(trackQueue.Count-1);
	}

	void Awake() {
		trackQueue = new List<AudioClip>();
		ReShuffle();
	}

	void ReShuffle() {
		for (int i = 0; i < tracks.Length; i++) {
			trackQueue.Add(tracks[i]);	// unshuffled list
		}

		// shuffle the list
		System.Random random = new System.Random();
		int n = trackQueue.Count;
		// Fisher–Yates shuffle: NextDouble is below 1, so r falls in i..n-1; with n=4 and i=1, r
		// is 1, 2 or 3.
		for (int i = 0; i < n; i++) {
			// NextDouble returns a random number between 0 and 1.
			int r = i + (int)(random.NextDouble() * (n - i));
			AudioClip t = trackQueue[r];
			trackQueue[r] = trackQueue[i];
			trackQueue[i] = t;
		}
	}
}
