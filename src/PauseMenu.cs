/*
 * Pauses and resumes play by saving and zeroing Time.timeScale, showing the container and muting
 * music through CommonSoundHandler while remembering whether music was already muted. It also
 * pauses itself when the app loses focus or is suspended, unless the character select menu is
 * active or a recording was requested. Recording is two-step: ReplaykitStart only arms a flag and
 * swaps the buttons, the recording itself begins on the next Resume, and ReplaykitStop pauses
 * again, stopping the controller only if recording began and was not canceled.
 */
using UnityEngine;
using System.Collections;
using System;

public class PauseMenu : MonoBehaviour {
   [Header("references")]
   public GameObject container;
   public GameObject replaykitStartButton;
   public GameObject replaykitStopButton;

   public static PauseMenu instance;
   public bool paused { get; private set; }
   public bool autoPauseWhenLoseFocus = true;

   private float prevTimeScale;
   private bool wasMusicMuted;
   private bool replaykitRecordStartedBtn;
   private bool replaykitRecordStarted;
   private EventHandler onRecordCanceled;

   void Awake () {
      instance = this;
      paused = false;
      // The container is hidden at startup so the menu only shows once Pause activates it.
      if (container == null)
         Debug.LogError ("container is null", gameObject);
      else if (container.activeSelf) {
         Debug.LogWarning ("pause/container is turned on", gameObject);
         container.SetActive (false);
      }

      if (replaykitStartButton == null)
         Debug.LogError ("replaykitStartButton is null", gameObject);
      if (replaykitStopButton == null)
         Debug.LogError ("replaykitStoptButton is null", gameObject);

      // Both recording buttons start hidden; ReplaykitStart and ReplaykitStop swap them
      // afterwards.
      replaykitStartButton.SetActive (false);
      replaykitStopButton.SetActive (false);
   }

   void Start () {
      // A cancel reported by the controller runs the stop path with canceled set, so StopRecording
      // is not called back on it.
      ReplayKitController.onRecordCanceled += onRecordCanceled = (object sender, System.EventArgs e) => {
         ReplaykitStop (true);
      };
   }

   void OnDestroy () {
      ReplayKitController.onRecordCanceled -= onRecordCanceled;
   }
   
   private void OnApplicationFocus (bool focusStatus) {
      autoPauseWhenLoseFocus = true;
      if (!focusStatus && autoPauseWhenLoseFocus && CharacterSelectMenu.instance != null 
         && !CharacterSelectMenu.instance.active && !replaykitRecordStartedBtn) {
         StartCoroutine (PauseAfterTheEndOfTheFrame ());
      }
   }
   
   private void OnApplicationPause (bool pauseStatus) {
      if (pauseStatus && CharacterSelectMenu.instance != null 
         && !CharacterSelectMenu.instance.active && !replaykitRecordStartedBtn) {
         StartCoroutine (PauseAfterTheEndOfTheFrame ());
      }
   }

   public void TogglePause () {
      if (paused)
         Resume ();
      else
         Pause ();
   }

   public void Pause () {
      if (!paused) {
         paused = true;
         // Saved so Resume restores the previous scale, which need not be 1.
         prevTimeScale = Time.timeScale;
         Time.timeScale = 0;
         container.SetActive (true);
         // Read before muting, so Resume turns music back on only if the player had it on.
         wasMusicMuted = CommonSoundHandler.isMusicMuted;
         CommonSoundHandler.MusicButtonPressed (false);
         Screen.sleepTimeout = SleepTimeout.SystemSetting;
         if (MenuButtonSoundHandler.instance != null)
            MenuButtonSoundHandler.instance.PlaySleighBellsSound ();
      }
   }

   public void Resume () {
      if (paused) {
         paused = false;
         container.SetActive (false);
         Time.timeScale = prevTimeScale;
         Screen.sleepTimeout = SleepTimeout.NeverSleep;
         if (!wasMusicMuted)
            CommonSoundHandler.MusicButtonPressed (true);
         if (MenuButtonSoundHandler.instance != null)
            MenuButtonSoundHandler.instance.PlaySleighBellsSound ();
         // Starts the recording armed by ReplaykitStart, once play continues.
         if (!replaykitRecordStarted && replaykitRecordStartedBtn) {
            replaykitRecordStarted = true;
            ReplayKitController.instance.StartRecording ();
         }
      }
   }

   public void ReplaykitStart () {
      if (!replaykitRecordStartedBtn) {
         replaykitRecordStartedBtn = true;
         replaykitRecordStarted = false;
         replaykitStartButton.SetActive (false);
         replaykitStopButton.SetActive (true);
      }
   }

   public void ReplaykitStop (bool canceled = false) {
      if (replaykitRecordStartedBtn) {
         replaykitRecordStartedBtn = false;
         replaykitStartButton.SetActive (true);
         replaykitStopButton.SetActive (false);
         if (!canceled && replaykitRecordStarted) {
            ReplayKitController.instance.StopRecording ();
         }
         // Stopping always leaves the game paused, whether or not recording began.
         Pause ();
         replaykitRecordStarted = false;
      }
   }

   /// <summary>
   /// Saves character health at once, then waits three frame ends before pausing.
   /// </summary>
   private IEnumerator PauseAfterTheEndOfTheFrame() {
      Op.instance.SaveHealths ();

      yield return new WaitForEndOfFrame ();
      yield return new WaitForEndOfFrame ();
      yield return new WaitForEndOfFrame ();

      Pause ();
   }
}
