/*
 * Keeps both switches as 0/1 ints in PlayerPrefs, reads an unset switch as on, and saves on each
 * change.
 */
using UnityEngine;

// Sound effects and music switches, kept in PlayerPrefs between runs.
public static class SoundManager
{
	private const string SfxKey = "sound_sfx";
	private const string MusicKey = "sound_music";

	public static bool sfx
	{
		get { return PlayerPrefs.GetInt(SfxKey, 1) != 0; }
	}

	public static bool music
	{
		get { return PlayerPrefs.GetInt(MusicKey, 1) != 0; }
	}

	public static void ToggleSound(bool _on)
	{
		PlayerPrefs.SetInt(SfxKey, _on ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void ToggleMusic(bool _on)
	{
		PlayerPrefs.SetInt(MusicKey, _on ? 1 : 0);
		PlayerPrefs.Save();
		// Only looping sources, taken as music, change mute here; sources created later are not
		// touched by this call.
		foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
		{
			if (source.loop)
				source.mute = !_on;
		}
	}
}
