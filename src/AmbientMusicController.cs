using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Plays the music of the menu or of the game. Changing it fades the music out, swaps the track
/// and fades it in again, in real time, as the menu may pause the game.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sound/AmbientMusicController")]
public class AmbientMusicController : MonoBehaviour
{
	public enum SoundState
	{
		kNone,
		kMenu,
		kGame
	}

	[SoundGroup]
	public string menuMusic = "MusicMenuLoop";
	[SoundGroup]
	public string gameMusic = "MusicGameLoop";
	// Seconds for each half of a change: fading out, then in.
	public float fadeDuration = 1f;

	private SoundState mState = SoundState.kNone;
	private IEnumerator mFadeAction;

	/// <summary>
	/// Changes to the music of the state; asking for the state that plays changes nothing.
	/// </summary>
	public void FadeMusic(SoundState state)
	{
		if (state == mState)
		{
			return;
		}
		SoundState previous = mState;
		mState = state;
		if (mFadeAction != null)
		{
			StopCoroutine(mFadeAction);
		}
		mFadeAction = Fade(previous, state);
		StartCoroutine(mFadeAction);
	}

	private IEnumerator Fade(SoundState from, SoundState to)
	{
		// Nothing played before, so there is nothing to fade out.
		if (from != SoundState.kNone)
		{
			yield return FadeVolume(MasterAudio.PlaylistMasterVolume, 0f);
			MasterAudio.StopAllOfSound(GetTrack(from));
		}
		else
		{
			MasterAudio.PlaylistMasterVolume = 0f;
		}
		string track = GetTrack(to);
		if (!string.IsNullOrEmpty(track))
		{
			MasterAudio.PlaySound(track);
		}
		yield return FadeVolume(0f, 1f);
		mFadeAction = null;
	}

	private IEnumerator FadeVolume(float from, float to)
	{
		float timer = 0f;
		while (timer < fadeDuration)
		{
			MasterAudio.PlaylistMasterVolume = Mathf.Lerp(from, to, timer / fadeDuration);
			yield return null;
			timer += RealTimesystem.RealDeltaTime;
		}
		MasterAudio.PlaylistMasterVolume = to;
	}

	private string GetTrack(SoundState state)
	{
		switch (state)
		{
			case SoundState.kMenu:
				return menuMusic;
			case SoundState.kGame:
				return gameMusic;
			default:
				return null;
		}
	}
}
