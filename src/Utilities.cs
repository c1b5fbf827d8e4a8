/*
 * Scene-wide singleton whose coroutine runs a given action after a delay in seconds, once started
 * with StartCoroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class Utilities : MonoBehaviour
{

    public static Utilities instance;

    void Awake()
    {
        instance = this;
    }

    public IEnumerator DoActionWithDelay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
