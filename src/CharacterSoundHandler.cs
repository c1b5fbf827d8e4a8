/*
 * Plays one character's jump, double jump, damage, footstep and landing sounds, and plays nothing
 * while CommonSoundHandler reports sound muted. Footstep and landing clips are picked at random
 * from a list chosen by the CharacterScript floor type at the moment of the call, with a random
 * pitch only when randomPitch is set. Jump, double jump and damage always get a random pitch.
 * Awake checks every clip list and caches the CharacterScript.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guarantees the CharacterScript that Awake caches and both floor-type switches read.
/// </summary>
[RequireComponent(typeof(CharacterScript))]
public class CharacterSoundHandler : MonoBehaviour
{
	public AudioClip jump;
	public AudioClip jumpDouble;
	public AudioClip damage;

	public List<AudioClip> footstepsCandy;
	public List<AudioClip> footstepsIce;
	public List<AudioClip> footstepsSnow;

	public List<AudioClip> jumpLandingCandy;
	public List<AudioClip> jumpLandingSnow;

	/// <summary>
	/// Several sound types share a source: ice footsteps use the snow footstep source, and ice
	/// landings use the snow landing source.
	/// </summary>
	public AudioSource jumpAudioSource;
	public AudioSource jumpDoubleAudioSource;
	public AudioSource jumpLandCandyAudioSource;
	public AudioSource jumpLandSnowAudioSource;
	public AudioSource deathAudioSource;
	public AudioSource footstepsCandyAudioSource;
	public AudioSource footstepsSnowAudioSource;
	
	public bool randomPitch = true;
	
	private CharacterScript characterScript;
	
	
	void Awake () 
	{
		// These checks only log; playback is not disabled when a list is empty or has null clips.
		ValidateSoundLists (footstepsCandy);
		ValidateSoundLists (footstepsIce);
		ValidateSoundLists (footstepsSnow);

		ValidateSoundLists (jumpLandingCandy);
		ValidateSoundLists (jumpLandingSnow);

		characterScript = GetComponent<CharacterScript> ();
	}

	/// <summary>
	/// Plays the footstep sound based on the floor type.
	/// </summary>
	public void PlayFootstepSound ()
	{
		if (!CommonSoundHandler.isSoundMuted)
		{
			float pitch = 1f;

			if (randomPitch)
			{
				// A random pitch between 0.75 and 1.25 is drawn through the shared helper.
				pitch = SoundRandomParameterHandler.GetRandomPitch(0.75f, 1.25f);
			}

			// Floor types other than these three play no footstep.
			switch (characterScript.floorType)
			{
				case CharacterScript.FloorType.candy:
					PlayRandomSoundFromList (footstepsCandyAudioSource, footstepsCandy, pitch);
					break;
				case CharacterScript.FloorType.ice:
					// Ice clips are routed through the snow source, so StopFootstepSound silences
					// them as well.
					PlayRandomSoundFromList (footstepsSnowAudioSource, footstepsIce, pitch);
					break;
				case CharacterScript.FloorType.snow:
					PlayRandomSoundFromList (footstepsSnowAudioSource, footstepsSnow, pitch);
					break;
			}
		}
	}

	/// <summary>
	/// Plays the jump sound.
	/// </summary>
	public void PlayJumpSound ()
	{
		if (!CommonSoundHandler.isSoundMuted)
		{
			jumpAudioSource.pitch = SoundRandomParameterHandler.GetRandomPitch(0.75f, 1.25f);
			jumpAudioSource.PlayOneShot (jump);
		}
	}

	/// <summary>
	/// Plays the double jump sound.
	/// </summary>
	public void PlayDoubleJumpSound ()
	{
		if (!CommonSoundHandler.isSoundMuted)
		{
			jumpDoubleAudioSource.pitch = SoundRandomParameterHandler.GetRandomPitch(0.75f, 1.25f);
			jumpDoubleAudioSource.PlayOneShot (jumpDouble);
		}
	}

	/// <summary>
	/// Plays the damage sound.
	/// </summary>
	public void PlayDamageSound ()
	{
		if (!CommonSoundHandler.isSoundMuted)
		{
			deathAudioSource.pitch = SoundRandomParameterHandler.GetRandomPitch(0.75f, 1.25f);
			deathAudioSource.PlayOneShot (damage);
		}
	}

	/// <summary>
	/// Stops the footstep sound.
	/// </summary>
	public void StopFootstepSound()
	{
		// Not gated by mute, so stopping works at any time.
		footstepsSnowAudioSource.Stop ();
		footstepsCandyAudioSource.Stop ();
	}

	/// <summary>
	/// Plays the sound on landing from a jump, based on the floor type.
	/// </summary>
	public void PlayJumpLandingSound()
	{
		if (!CommonSoundHandler.isSoundMuted)
		{
			float pitch = 1f;

			if (randomPitch)
			{
				pitch = SoundRandomParameterHandler.GetRandomPitch(0.75f, 1.25f);
			}

			switch (characterScript.floorType)
			{
				case CharacterScript.FloorType.candy:
					PlayRandomSoundFromList (jumpLandCandyAudioSource, jumpLandingCandy, pitch);
					break;
				case CharacterScript.FloorType.ice:
					// Ice landings reuse both the snow landing list and the snow landing source.
					PlayRandomSoundFromList (jumpLandSnowAudioSource, jumpLandingSnow, pitch);
					break;
				case CharacterScript.FloorType.snow:
					PlayRandomSoundFromList (jumpLandSnowAudioSource, jumpLandingSnow, pitch);
					break;
			}
		}
	}

	void PlayRandomSoundFromList(AudioSource source, List<AudioClip> soundList, float pitch = 1f)
	{
		// The pitch stays on the source and also applies to any clip still playing on it.
		source.pitch = pitch;
		// Integer Random.Range excludes the maximum, so the index runs from 0 to Count - 1.
		int randomIndex = Random.Range (0, soundList.Count);
		source.PlayOneShot (soundList [randomIndex]);
	}

	/// <summary>
	/// Used for landing lists too, so the footstep wording in the log messages also covers those
	/// lists.
	/// </summary>
	void ValidateSoundLists(List<AudioClip> footsteps)
	{
		if (footsteps.Count == 0)
		{
			Debug.LogError ("no footstep sounds were found!", gameObject);
		}
		
		foreach (AudioClip foot in footsteps)
		{
			if (foot == null)
			{
				Debug.LogError ("footstep is null!", gameObject);
			}
		}
	}
}
