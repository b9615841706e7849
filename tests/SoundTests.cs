using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
	// The session starts shuffled looping music and ambience, the intro voice-over ducks the music and fades
	// it back, a walk plays footsteps on the walker's Sound, and stopping a track fades it out.
	[Fact]
	public void SessionMusicAmbienceVoiceOverFootstepsAndFades()
	{
		GameHarness.StartGame(1);
		GameSession s = GameSession.instance;
		AudioSource music = s.jukebox.sound.audioSource;
		Assert.Contains(music.clip, s.jukebox.tracks);
		Assert.True(music.loop && music.isPlaying);
		Assert.Same(s.ambienceSource.audioClips[0], s.ambienceSource.audioSource.clip);
		Assert.True(s.ambienceSource.audioSource.loop && s.ambienceSource.audioSource.isPlaying);

		// Before the intro voice-over starts the music sits at 0.15, and it stays there while the
		// voice-over plays.
		Assert.Equal(0.15f, music.volume, 3);
		GameHarness.RunUntil(() => s.voIntroSource.audioSource.isPlaying, 3f);
		Assert.Equal(0.15f, music.volume, 3);
		GameHarness.RunUntil(() => !s.voIntroSource.audioSource.isPlaying, 4f);
		GameHarness.Wait(1f);
		// One second into the fade back the level must be part way up; after about two seconds it
		// reaches the full 0.9.
		Assert.InRange(music.volume, 0.2f, 0.85f);
		GameHarness.Wait(1.1f);
		Assert.Equal(0.9f, music.volume, 3);

		Creature walker = s.players[0].creature;
		FeetSound feet = walker.creatureAnimator.GetComponent<FeetSound>();
		// The open arena leaves the three tiles east free, so the walk is not blocked.
		walker.TeleportTo(GameHarness.OpenArena(9)[1, 1]);
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		ui.PressMove();
		for (int i = 0; i < 3; i++) ui.PressDPad((int)Direction.East);
		ui.PressConfirm();
		GameHarness.RunUntil(() => feet.sound.audioSource.isPlaying, 1.5f);
		Assert.True(walker.isMoving);
		Assert.Same(feet.clip, feet.sound.audioSource.clip);
		// Each footstep gets a random pitch; 1.51 leaves room for float rounding at the top of the
		// range.
		Assert.InRange(feet.sound.audioSource.pitch, 0.75f, 1.51f);
		GameHarness.RunUntil(() => !walker.isMoving, 5f);

		s.jukebox.StopCurrentTrack(2.5f);
		GameHarness.Wait(1.25f);
		// Halfway through the 2.5 s fade the level should be near half of 0.9.
		Assert.InRange(music.volume, 0.3f, 0.6f);
		Assert.True(music.isPlaying);
		GameHarness.Wait(1.3f);
		Assert.False(music.isPlaying);
		// After stopping, the level is back at 0.9, so the next track starts at full level.
		Assert.Equal(0.9f, music.volume, 3);
		Assert.Empty(GameHarness.Errors());
	}

	// The jukebox plays every track once before it reshuffles; a Sound's random clips don't repeat until
	// each has played.
	[Fact]
	public void ShufflesDrawEachClipOnceBeforeRepeating()
	{
		GameHarness.StartGame(1);
		Jukebox jukebox = GameSession.instance.jukebox;
		List<AudioClip> played = new List<AudioClip> { jukebox.sound.audioSource.clip };
		for (int i = 0; i < 5; i++)
		{
			jukebox.PlayNextTrack();
			played.Add(jukebox.sound.audioSource.clip);
		}
		// Six draws from three tracks: each half of three must hold no repeat.
		Assert.Equal(3, played.Take(3).Distinct().Count());
		Assert.Equal(3, played.Skip(3).Distinct().Count());

		Sound vo = GameSession.instance.voTauntSource;
		List<AudioClip> random = new List<AudioClip>();
		for (int i = 0; i < 4; i++)
		{
			vo.PlayRandom();
			random.Add(vo.audioSource.clip);
		}
		// The pairs are checked apart, as the first draw after a reshuffle may repeat the last
		// clip.
		Assert.NotSame(random[0], random[1]);
		Assert.NotSame(random[2], random[3]);
	}

	// At any game volume a fade starts from the sound's own level, and a sound stopped (with its fade)
	// plays again at its level and keeps following the volume.
	[Fact]
	public void FadesAndStopsKeepTheSoundFollowingTheVolume()
	{
		GameHarness.StartGame(1);
		GameOptions.instance.volume = 0.5f;
		Sound ambience = GameSession.instance.ambienceSource;
		ambience.FadeVolumeTo(1f, 0.5f);
		GameHarness.Frames(1);
		// One frame in, the level is still about 0.5, so the fade began from the current level and
		// not from zero.
		Assert.InRange(ambience.audioSource.volume, 0.48f, 0.5f);
		GameHarness.Wait(1f);
		Assert.Equal(0.25f, ambience.audioSource.volume, 3);
		ambience.StopLoop();
		Assert.False(ambience.audioSource.isPlaying);
		ambience.PlayLoop(ambience.audioClips[0]);
		Assert.Equal(0.25f, ambience.audioSource.volume, 3);
		GameOptions.instance.volume = 1f;
		// Raising the game volume doubles the output without replaying the sound.
		Assert.Equal(0.5f, ambience.audioSource.volume, 3);
	}
}
