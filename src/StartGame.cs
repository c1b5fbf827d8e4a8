/*
 * Holds the object's y at a blend between its starting y and targetPosition, weighted by
 * cameraNormalPosition, and switches the menu panel from a coroutine after StartNow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartGame : MonoBehaviour {

	private Animation anim;
	[Range(0, 1)]
	public float cameraNormalPosition;
	public float targetPosition;
	private Vector3 startPosition;
	private Transform cachedTransform;
	

	void Awake()
	{
		anim = GetComponent<Animation> ();
		startPosition = transform.position;
		cachedTransform = transform;
	}

	// Update is called once per frame
	void Update () {
		var newPosition = cachedTransform.position;
		// Example: start y 0, targetPosition 10, cameraNormalPosition 0.3 gives y 3.
		newPosition.y = (targetPosition - startPosition.y) * cameraNormalPosition + startPosition.y;
		cachedTransform.position = newPosition;
	}


	/// <summary>
	/// Returns at once; the panel change happens later inside the coroutine.
	/// </summary>
	public void StartNow(GameObject nextPanel)
	{
		StartCoroutine (DelayStart (anim.clip.length, nextPanel));
	}


	IEnumerator DelayStart(float delay, GameObject nextPanel)
	{
		yield return new WaitForSeconds (1.0f);
		MenuManager.instance.ChangePanel (nextPanel);
	}


}
