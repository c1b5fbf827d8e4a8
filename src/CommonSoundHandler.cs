/*
 * Holds global mute flags as static state. Music toggles go to MusicHandler and, when one exists,
 * to MenuButtonSoundHandler before the flag is set; sound toggles only record the flag.
 */
using UnityEngine;

public class CommonSoundHandler : MonoBehaviour {
  public static bool isMusicMuted { get; private set; }
  public static bool isSoundMuted { get; private set; }

  public static void MusicButtonPressed(bool musicEnabled) {
    if(musicEnabled) {
      MusicHandler.instance.UnmuteMusic();
      if(MenuButtonSoundHandler.instance != null) {
        MenuButtonSoundHandler.instance.UnMuteMusic();
      }
      isMusicMuted = false;
    } else {
      MusicHandler.instance.MuteMusic();
      if(MenuButtonSoundHandler.instance != null) {
        MenuButtonSoundHandler.instance.MuteMusic();
      }
      isMusicMuted = true;
    }
  }

  public static void SoundButtonPressed(bool soundEnabled) {
    isSoundMuted = !soundEnabled;
  }
}
