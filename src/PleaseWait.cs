/*
 * Shows a wait panel as a coroutine. The background and text fade in over twenty frames up to the
 * alpha values they had in the scene, stay for ten seconds, then fade out before the container is
 * hidden. Callers start Show with StartCoroutine, and the static instance points at the last
 * object to wake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PleaseWait : MonoBehaviour
{

	public GameObject container;
	public Image backGround;
	public Text text;

	public static PleaseWait instance;

	float imageStartAlpha;
	float textStartAlpha;

	void Awake()
	{
		instance = this;
		if (container == null)
		{
			Debug.LogError("container is null", gameObject);
		}
		if (backGround == null)
		{
			Debug.LogError("background is null", gameObject);
		}
		if (text == null)
		{
			Debug.LogError("text is null", gameObject);
		}

		// These starting alphas are the full-opacity targets of both fades, so they are read
		// before anything changes them.
		imageStartAlpha = backGround.color.a;
		textStartAlpha = text.color.a;
		container.SetActive(false);
	}

	public IEnumerator Show()
	{
		int numberOfSteps = 20;
		container.SetActive(true);

		for (int i=0; i<numberOfSteps; i++)
		{
			Color color = backGround.color;
			// i runs from 0 to 19, so the last fade-in frame reaches only 19/20 of the target
			// alpha. The lines after the loop set the full value.
			color.a = imageStartAlpha * (i / (float) numberOfSteps);
			backGround.color = color;

			color = text.color;
			color.a = textStartAlpha * (i / (float) numberOfSteps);
			text.color = color;

			yield return new WaitForEndOfFrame();
		}

		Color colorAfter = backGround.color;
		colorAfter.a = imageStartAlpha;
		backGround.color = colorAfter;

		colorAfter = text.color;
		colorAfter.a = textStartAlpha;
		text.color = colorAfter;

		yield return new WaitForSeconds(10f);
		
		// Counting down from 20 to 1 starts at full alpha and ends at 1/20, so alpha is set to
		// zero after the loop.
		for (int i=numberOfSteps; i>0; i--)
		{
			Color color = backGround.color;
			color.a = imageStartAlpha * (i / (float) numberOfSteps);
			backGround.color = color;
			
			color = text.color;
			color.a = textStartAlpha * (i / (float) numberOfSteps);
			text.color = color;
			
			yield return new WaitForEndOfFrame();
		}

		colorAfter = backGround.color;
		colorAfter.a = 0f;
		backGround.color = colorAfter;
		
		colorAfter = text.color;
		colorAfter.a = 0f;
		text.color = colorAfter;
		
		container.SetActive(false);
	}
}
