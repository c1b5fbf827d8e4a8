/*
 * Keeps the last awakened handler in instance for other scripts to call. Sound effects are skipped
 * while sound is muted, and the theme starts in Start with the music mute copied at that moment.
 */
using UnityEngine;

/// <summary>
/// Plays the menu sounds on the first AudioSource and loops the menu theme on the second.
/// </summary>
public class MenuButtonSoundHandler : MonoBehaviour {
	public static MenuButtonSoundHandler instance;
	public AudioClip sleighBellsSound;
	public AudioClip backButtonsSound;
	public AudioClip startButtonSound;
	public AudioClip gameOverSound;
	public AudioClip selectDialSound;
	public AudioClip repairFailedSound;
	public AudioClip getButtonSound;
	public AudioClip repairSound;
	public AudioClip selectCharacterSound;
	public AudioClip menuTheme;
	private AudioSource source;
	private AudioSource themeSource;

	void Awake () {
		instance = this;
		AudioSource[] sources = GetComponents<AudioSource> ();
		// Any count but two only logs an error. With fewer, the index below throws; with more,
		// only the first two are used.
		if (sources.Length != 2) Debug.LogError ("2 audio sources should be available!", gameObject);
		source = sources [0];
		themeSource = sources [1];
		themeSource.clip = menuTheme;
		themeSource.loop = true;
	}

	void Start () {
		themeSource.mute = CommonSoundHandler.isMusicMuted;
		themeSource.Play ();
	}

	void Play (AudioClip clip) {
		// The mute flag is read at each call, so a change applies to the next sound, while sounds
		// already playing go on.
		if (!CommonSoundHandler.isSoundMuted)
			source.PlayOneShot (clip);
	}

	public void PlaySleighBellsSound () { Play (sleighBellsSound); }
	public void PlayBackButtonsSound () { Play (backButtonsSound); }
	public void PlayStartButtonSound () { Play (startButtonSound); }
	public void PlaySelectDialSound () { Play (selectDialSound); }
	public void PlayRepairFailedSound () { Play (repairFailedSound); }
	public void PlayGetButtonSound () { Play (getButtonSound); }
	public void PlayRepairSound () { Play (repairSound); }
	public void PlaySelectCharacterSound () { Play (selectCharacterSound); }

	public void PlayGameOver () { Play (gameOverSound); }

	public void StopMenuTheme () {
		themeSource.Stop ();
	}

	public void MuteMusic () {
		// Muting leaves the theme playing silently, so unmuting resumes at its current position
		// rather than restarting.
		themeSource.mute = true;
	}

	public void UnMuteMusic () {
		themeSource.mute = false;
	}
}
