/*
 * Fades in an overlay text and image, then pauses the game by setting the time scale to zero; End
 * hides both and restores normal time. A static instance lets other code call Show and End. The
 * active flag keeps Show from starting a second fade and lets End cancel a fade in progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AdsBackground : MonoBehaviour {

    public Text text;
    public Image image;

    public static AdsBackground instance;

    /// <summary>
    /// Alphas set in the editor become the fade targets.
    /// </summary>
    float textStartAlpha;
    float imageStartAlpha;
    bool active;
    void Awake() {
        instance = this;
        textStartAlpha = text.color.a;
        imageStartAlpha = image.color.a;
        text.enabled = false;
        image.enabled = false;
        active = false;
    }

    public void Show() {
        if (!active) {
            active = true;
            StartCoroutine("ShowLoop");
        }
    }

    public void End() {
        active = false;
        text.enabled = false;
        image.enabled = false;
        // Stops a fade still running, so a later Show starts a single new one.
        StopCoroutine("ShowLoop");
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Waits two fixed updates and a frame end before showing anything, and shows nothing if End
    /// ran in the meantime. Alpha rises over 20 fixed steps, so step 10 gives half the start alpha,
    /// and then it snaps to full.
    /// </summary>
    IEnumerator ShowLoop() {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        if (active) {
            text.enabled = true;
            image.enabled = true;
            int n = 20;
            for (int i = 0; i < n; i++) {
                var col = text.color;
                col.a = (float)i / n * textStartAlpha;
                text.color = col;
                col = image.color;
                col.a = (float)i / n * imageStartAlpha;
                image.color = col;
                yield return new WaitForFixedUpdate();
            }
            var col1 = text.color;
            col1.a = textStartAlpha;
            text.color = col1;
            col1 = image.color;
            col1.a = imageStartAlpha;
            image.color = col1;
            // Checked again because End may run during the fade, and pausing after it would leave
            // time stopped.
            if (active) {
                Time.timeScale = 0;
            }
        }
    }
}
