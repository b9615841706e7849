/*
 * This test runs the menu with one debug-joined player and checks that option values set there and
 * during play change the floor number, the camera effects and the audio volumes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	// Difficulty picked in the menu changes the icon and the starting floor; quality switches the
	// camera effects; every live Sound, those of the new scene and cloned prefabs too, follows the volumes.
	[Fact]
	public void DifficultyQualityAndVolumeReachTheGame()
	{
		GameHarness.Boot();
		// The Alpha1 key joins one player through the debug join key.
		GameHarness.Key(KeyCode.Alpha1);
		GameOptions.instance.SetDifficulty(2);
		DifficultyUI icon = GameHarness.Live<DifficultyUI>();
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		icon.difficultyRenderer.GetPropertyBlock(block);
		Assert.Same(icon.textures[2], block.GetTexture("_MainTex"));
		GameOptions.instance.volume = 0.5f;

		GameHarness.Key(KeyCode.Space);
		GameHarness.Wait(2f);
		GameHarness.Key(KeyCode.Space);
		GameHarness.RunUntil(() => GameSession.instance != null && GameSession.instance.turnCreature != null, 60f);
		// Difficulty 2 makes the game start at level 5; the elevator shows the level plus one.
		Assert.Equal(5, GameSession.instance.level);
		Assert.Equal("FLOOR 6", GameSession.instance.boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>().floorText.text);

		QualityManager quality = QualityManager.instance;
		Assert.True(quality.aaEffect.enabled);
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		ui.ChangeQuality(0);
		Assert.False(quality.aaEffect.enabled || quality.aoEffect.enabled);
		ui.ChangeQuality(2);
		Assert.True(quality.aaEffect.enabled && !quality.aoEffect.enabled);

		// The sound-effect Sounds are collected once, so the checks below show that existing
		// sources follow later volume changes.
		Sound[] sounds = StandIn.LiveObjects().Select(go => go.GetComponent<Sound>()).Where(x => x != null).Where(x => x.type == Sound.SoundType.SoundFX).ToArray();
		Assert.Contains(sounds, x => x.transform.parent != null && x.transform.parent.GetComponent<Creature>() != null);
		Assert.All(sounds, x => Assert.Equal(0.5f, x.audioSource.volume, 3));
		GameOptions.instance.sfxVolume = 0.5f;
		GameOptions.instance.musicVolume = 0f;
		// The game volume of 0.5 times the sound-effects volume of 0.5 gives 0.25.
		Assert.All(sounds, x => Assert.Equal(0.25f, x.audioSource.volume, 3));
		Assert.Equal(0f, GameSession.instance.jukebox.sound.audioSource.volume);
		// The voice-over source stays at the game volume, so neither the sound-effects volume nor
		// the music volume scales it here.
		Assert.Equal(0.5f, GameSession.instance.voIntroSource.audioSource.volume, 3);
		Assert.Empty(GameHarness.Errors());
	}
}
