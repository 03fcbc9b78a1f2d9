using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds: 2D effects, effects at a place, and the menu music.
/// </summary>
public class SoundManager
{
	public static AudioSource effects, music;
	static readonly Dictionary<GameSound, AudioClip> clips = new Dictionary<GameSound, AudioClip>();

	// The sources live on one object, made again after a scene unload destroyed it.
	static void Ready()
	{
		if (effects != null) return;
		var go = new GameObject("SoundManager");
		Object.DontDestroyOnLoad(go);
		effects = go.AddComponent<AudioSource>();
		music = go.AddComponent<AudioSource>();
		music.clip = new AudioClip("MenuMusic");
		music.loop = true;
	}

	static AudioClip Clip(GameSound sound)
	{
		AudioClip clip;
		if (!clips.TryGetValue(sound, out clip)) clips[sound] = clip = new AudioClip(sound.ToString());
		return clip;
	}

	public static void PlaySound2D(GameSound sound, float volume = 1)
	{
		Ready();
		effects.PlayOneShot(Clip(sound), volume);
	}

	public static void PlaySoundAt(GameSound sound, Vector3 position, float volume)
	{
		AudioSource.PlayClipAtPoint(Clip(sound), position, volume);
	}

	/// <summary>
	/// Starts the menu music; restart plays it from the top even when it is already on.
	/// </summary>
	public static void PlayMenuSoundStatic(bool restart)
	{
		Ready();
		if (restart || !music.isPlaying) music.Play();
	}

	public static void StopMenuMusic()
	{
		Ready();
		music.Stop();
	}
}
