/*
 * Plays a pickup sound through a per-type AudioSource unless CommonSoundHandler reports sound
 * muted. Small coins instead step through the tunes of a randomly chosen melody. A coin more than
 * resetMelodyThreshold seconds after the last played one restarts at the first tune of a new
 * random melody, and coins closer together than tooManyMelodiesThreshold are dropped. Awake only
 * logs errors for missing clips, sources, melodies or tunes; it does not stop later playback
 * attempts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// A simple script that plays item pickup sounds
/// <para>dependency: CommonSoundHandler</para>
/// </summary>
public class PickupSoundHandler : MonoBehaviour {
   public enum PickupType {
      smallCoin,
      largeCoin,
      present,
      cookie,
      cashbag,
      star
   }
   public AudioClip largeCoinSound;
   public AudioClip presentSound;
   public AudioClip cookieSound;
   public AudioClip cashbagSound;
   public AudioClip starSound;
   public AudioSource coinSource;
   public AudioSource largeCoinSource;
   public AudioSource presentSource;
   public AudioSource cookieSource;
   public AudioSource cashbagSource;
   public AudioSource starSource;
   [SerializeField]
   private List<Melody> melodies;
   public float resetMelodyThreshold = 2;
   public float tooManyMelodiesThreshold = 0.15f;
   public static PickupSoundHandler instance;
   private AudioSource source;
   /// <summary>
   /// Negative infinity makes the first small coin both reset the melody and play.
   /// </summary>
   private float previousPickupTime = Mathf.NegativeInfinity;
   private int melodyIndex;
   private int tuneIndex;

   void Awake(){
      instance = this;
      source = GetComponent<AudioSource> ();
      if (cookieSound == null) Debug.LogError ("cookieSound is null!",gameObject);
      if (cashbagSound == null) Debug.LogError ("cashbagSound is null!",gameObject);
      if (largeCoinSound == null) Debug.LogError ("largeCoinSound is null!",gameObject);
      if (presentSound == null) Debug.LogError ("presentSound is null!",gameObject);
      if (starSound == null) Debug.LogError ("starSound is null!",gameObject);

      if (cookieSource == null) Debug.LogError ("cookieSource is null!",gameObject);
      if (cashbagSource == null) Debug.LogError ("cashbagSource is null!",gameObject);
      if (largeCoinSource == null) Debug.LogError ("largeCoinSource is null!",gameObject);
      if (presentSource == null) Debug.LogError ("presentSource is null!",gameObject);
      if (starSource == null) Debug.LogError ("starSource is null!",gameObject);

      if (melodies.Count == 0) Debug.LogError ("no melodies were found!",gameObject);
      foreach (Melody m in melodies) {
         List<AudioClip> tunes = m.tunes;
         if (tunes.Count == 0) Debug.LogError ("no tunes were found in melody!",gameObject);
         foreach (AudioClip tune in tunes) {
            if (tune == null) Debug.LogError ("tune is null!",gameObject);
         }
      }
   }

   /// <summary>
   /// Plays the pickup item sound for the instance.
   /// </summary>
   /// <param name="type">Pickup type.</param>
   public void PlayPickupItemSound (PickupType type) {
      if ( !CommonSoundHandler.isSoundMuted ) {
         switch (type) {
            case PickupType.smallCoin:
               PlaySmallCoinMelodies ();
               break;
            case PickupType.largeCoin:
               largeCoinSource.PlayOneShot (largeCoinSound);
               break;
            case PickupType.cookie:
               cookieSource.PlayOneShot (cookieSound);
               break;
            case PickupType.cashbag:
               cashbagSource.PlayOneShot (cashbagSound);
               break;
            case PickupType.present:
               presentSource.PlayOneShot (presentSound);
               break;
            case PickupType.star:
               starSource.PlayOneShot (starSound);
               break;
            default:
               Debug.LogWarning ("unknown pickup type!",gameObject);
               break;
         }
      }
   }

   /// <summary>
   /// E.g. with thresholds 2 and 0.15, coins at 0, 0.1, 0.3 and 3.0 seconds play tune 0, nothing,
   /// tune 1, then tune 0 of a new random melody; the dropped coin does not update
   /// previousPickupTime.
   /// </summary>
   private void PlaySmallCoinMelodies () {
      if ( previousPickupTime < Time.time - resetMelodyThreshold ) {
         tuneIndex = 0;
         melodyIndex = UnityEngine.Random.Range (0, melodies.Count);
      }
      if ( previousPickupTime < Time.time - tooManyMelodiesThreshold ) {
         coinSource.PlayOneShot (melodies[melodyIndex].tunes[tuneIndex]);
         ++tuneIndex;
         // Wraps, so a long run of coins cycles through the melody again.
         if ( tuneIndex == melodies[melodyIndex].tunes.Count ) {
            tuneIndex = 0;
         }
         previousPickupTime = Time.time;
      }
   }

   [Serializable]
   private struct Melody {
      public List<AudioClip> tunes;
   }
}
