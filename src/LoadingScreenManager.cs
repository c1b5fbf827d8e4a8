/*
 * Starts loading the next scene asynchronously, keeps the screen awake and full screen while it
 * loads, and frees unused assets and memory whenever this object is enabled.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreenManager : MonoBehaviour
{
	IEnumerator Start()
	{
        AsyncOperation async;
		if(MenuManager.instance)
        {
            async = Application.LoadLevelAsync(MenuManager.targetScene);
        }
        else
        {
            // With no menu manager present, the scene at build index 1 is loaded instead.
            async = Application.LoadLevelAsync(1);
        }

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.fullScreen = true;

        yield return async;
	}

    void OnEnable()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
