using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
/// <summary>
/// A simple script that play themes intro and loops
/// <para>intro and loop player is different audio source for smoothness</para>
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicHandler : MonoBehaviour {
   public static MusicHandler instance;
   [SerializeField]
   private List<Theme> themes;
   /// <summary>
   /// Index 0 plays the intro and index 1 the loop; Awake only logs when there are not exactly two
   /// sources.
   /// </summary>
   private AudioSource [] sources;
   public float loopAmount = 2.5f;
   public float silenceLength = 30f;
   public float fadeVolumeTime = 10f;
   public float fadeVolumeRatio = 1;
   /// <summary>
   /// Starts at -1 so the first pick never matches it, which keeps the do-while in
   /// PlayRandomMusicTheme from looping on a fresh start.
   /// </summary>
   private int musicIndex = -1;
   private int coroutineId;
   private bool isSilenceInterval;

   void Awake(){
      instance = this;
      sources = GetComponents<AudioSource> ();
      if (sources.Length != 2) Debug.LogError ("2 audio sorces should be available!",gameObject);
      if (themes.Count == 0) Debug.LogError ("no themes sounds were found!",gameObject);
      foreach (Theme t in themes) {
         if (t.intro == null) Debug.LogError ("intro is null!",gameObject);
         if (t.loop == null) Debug.LogError ("loop is null!",gameObject);
      }      
   }
   
   public void MuteMusic () {
      sources [0].mute = true;
      sources [1].mute = true;
   }   

   public void UnmuteMusic () {
      // While the coroutine is in its silent gap, unmuting starts a new theme at once instead of
      // waiting out the silence.
      if (isSilenceInterval) {
         sources [0].Stop ();
         sources [1].Stop ();
         sources [0].mute = false;
         sources [1].mute = false;
         isSilenceInterval = false;
         PlayRandomMusicTheme ();
      } else {
         sources [0].mute = false;
         sources [1].mute = false;   
      }
   }

   /// <summary>
   /// Picks a theme other than the last one. After 10 tries that land on the same index it steps to
   /// the next one. A single theme is played again.
   /// </summary>
   public void PlayRandomMusicTheme () {
      int index;
      int iterations = 0;
      do {
         index = UnityEngine.Random.Range (0, themes.Count);
         iterations++;
         if (iterations >= 10 && index == musicIndex) {
            index = (index + 1) % themes.Count;
         }
      } while(index == musicIndex && themes.Count > 1);
      musicIndex = index;
      sources [0].PlayOneShot (themes [index].intro);
      sources [1].clip = themes [index].loop;
      // The loop starts 0.05 s before the intro ends, so the two sources overlap slightly and
      // leave no gap.
      sources [1].PlayDelayed (themes [index].intro.length - 0.05f);
      sources [1].loop = true;
      sources [1].volume = 1;
      // Total play time is the intro plus loopAmount loops. For example, a 10 s intro and an 8 s
      // loop with 2.5 loops gives 10 + 20 = 30 s.
      float t = themes [index].intro.length + themes [index].loop.length * loopAmount;
      // Bumping the id means only the newest coroutine fades, stops and restarts the music; older
      // ones leave the sources alone.
      coroutineId++;
      StartCoroutine (WaitForFadingLoopTheme (t, themes [index].loop.length, coroutineId));
   }

   /// <summary>
   /// the themes clips are not meant to be seamlessly, so they should not be looped automatically
   /// </summary>
   private IEnumerator WaitForFadingLoopTheme(float time, float loopLength, int coroutineId) {
      float lastLoopTime = time - loopLength;
      yield return new WaitForSeconds (lastLoopTime);
      if (this.coroutineId != coroutineId) yield break;
      isSilenceInterval = true;
      // Each step lowers the volume by fadeVolumeRatio / fadeVolumeTime and waits fadeVolumeRatio
      // seconds. With the defaults that is 0.1 per second, about 10 s to silence. lastLoopTime
      // grows by only one frame's delta per step, so the volume check is what ends the loop.
      while( this.coroutineId == coroutineId && lastLoopTime < time && sources [1].volume > Mathf.Epsilon ) {
         lastLoopTime += Time.deltaTime;
         sources [1].volume -= fadeVolumeRatio / fadeVolumeTime;
         yield return new WaitForSeconds (fadeVolumeRatio);
      }
      if (this.coroutineId != coroutineId) yield break;
      StopMusic ();
      yield return new WaitForSeconds (silenceLength);
      isSilenceInterval = false;
      if (this.coroutineId == coroutineId)
         PlayRandomMusicTheme ();
   }

   public void StopMusic () {
      sources [0].Stop ();
      sources [1].Stop ();
   }

   private IEnumerator WaitForLoopMusicTheme(float time, int ind) {
      yield return new WaitForSeconds (time);
      sources [0].clip = themes[ind].loop;
      Debug.Log ("intro is over!!");
      sources [0].Play ();
      sources [0].loop = true;
   }

   [Serializable]
   private struct Theme {
      public AudioClip intro;
      public AudioClip loop;
   }
}
