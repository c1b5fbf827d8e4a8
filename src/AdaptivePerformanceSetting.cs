/*
 * Picks a graphics quality level and a screen resolution at startup. On the first run, with no
 * saved level, a coroutine waits three seconds, reads the frame rate, picks a level and a
 * frame-rate cap, and saves the level to PlayerPrefs. Later runs restore the saved level.
 * Resolution is scaled down by screen density at most once per process.
 */
using UnityEngine;
using System.Collections;

public class AdaptivePerformanceSetting : MonoBehaviour {

    /// <summary>
    /// The flag is static, so it outlives scene reloads and new instances, and SetRes runs once per
    /// process.
    /// </summary>
    static bool resSet = false;

    private void Awake() {
        if (!PlayerPrefs.HasKey("QualityLevel")) {
            StartCoroutine(SetQualityWithDelay(3));
        }
        else {
            // The saved level is applied only when it differs from the current one, and passing
            // false skips the expensive changes.
            if (PlayerPrefs.GetInt("QualityLevel") != QualitySettings.GetQualityLevel()) {
                QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityLevel"), false);
            }
        }
        if (!resSet) {
            SetRes();
            resSet = true;
        }
    }

    IEnumerator SetQualityWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        // Uses one frame's delta, so a single slow or fast frame decides the level; e.g. 0.02 s
        // gives 50 fps, level 3.
        float fps = 1 / Time.deltaTime;
        int targetLevel = 0;
        // Only frame rates above 60 get the top level and a 60 fps cap. Every lower band caps at
        // 30.
        if (fps > 60) {
            targetLevel = 5;
            Application.targetFrameRate = 60;
        }
        else if (fps > 50) {
            targetLevel = 4;
            Application.targetFrameRate = 30;
        }
        else if (fps > 45) {
            targetLevel = 3;
            Application.targetFrameRate = 30;
        }
        else if (fps > 40) {
            targetLevel = 2;
            Application.targetFrameRate = 30;
        }
        else if (fps > 30) {
            targetLevel = 1;
            Application.targetFrameRate = 30;
        }
        else {
            targetLevel = 0;
            Application.targetFrameRate = 30;
        }
        QualitySettings.SetQualityLevel(targetLevel, false);
        PlayerPrefs.SetInt("QualityLevel", targetLevel);
    }

    void SetRes() {
        // Densities are checked from highest down; for example, 340 dpi with a 1440-wide current
        // resolution gives 864 wide. Below 300 dpi, only screens wider than 2000 pixels are
        // reduced, and only to 90%.
        if (Screen.dpi > 360) {
            Screen.SetResolution((int)(Screen.currentResolution.width * 0.5f), (int)(Screen.currentResolution.height * 0.5f), true);
        }
        else if (Screen.dpi > 330) {
            Screen.SetResolution((int)(Screen.currentResolution.width * 0.6f), (int)(Screen.currentResolution.height * 0.6f), true);
        }
        else if (Screen.dpi > 300) {
            Screen.SetResolution((int)(Screen.currentResolution.width * 0.7f), (int)(Screen.currentResolution.height * 0.7f), true);
        }
        else if (Screen.width > 2000) {
            Screen.SetResolution((int)(Screen.currentResolution.width * 0.9f), (int)(Screen.currentResolution.height * 0.9f), true);
        }
    }
}
