using UnityEngine;

/// <summary>
/// A simple script that plays button sounds
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class OptionButtonSoundHandler : MonoBehaviour {
   public AudioClip muteButtonSound;
   /// <summary>
   /// Set in Awake; the last instance to awake wins.
   /// </summary>
   public static OptionButtonSoundHandler instance;
   private AudioSource source;

   void Awake(){
      instance = this;
      source = GetComponent<AudioSource> ();
   }

   public void PlayMuteButtonSound () {
      source.PlayOneShot (muteButtonSound);
   }
}
