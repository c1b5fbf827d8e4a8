/*
 * Shows a hint image in the menu. In fades it in after a 10-second delay while the image swaps
 * between two sprites. Out fades it out and blocks it from showing until OnEnable runs again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Туториал в меню.
/// </summary>
public class GiftTutorial : MonoBehaviour
{
	public static GiftTutorial instance;
	public Sprite sprite1;
	public Sprite sprite2;
	public Image image;

	bool active;
	bool showingSprite1 = true;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		image.enabled = false;
		// Every enable starts hidden and allows In to show the image again.
		active = true;
	}

	public void In()
	{
		if (active)
		{
			if (AppControl.firstSession)
			{
				StartCoroutine(Alpha(10f));
			}
			else
			{
				StartCoroutine(Alpha(10f));
			}
			
			StartCoroutine(Anim());
		}
	}

	public void Out()
	{
		// The fade coroutine can only start while the object is active; active is cleared in
		// either case.
		if (gameObject.activeInHierarchy && active)
		{
			StartCoroutine(FadeOut());
		}
		active = false;
	}

	IEnumerator FadeOut()
	{
		int n = 10;
		for (int i = 0; i <= n; i++)
		{
			Color color = image.color;
			color.a = 1 -(float)i / n;
			image.color = color;
			yield return new WaitForFixedUpdate();
		}
		image.enabled = false;
	}

	IEnumerator Alpha(float delay)
	{
		image.enabled = false;
		yield return new WaitForSeconds(delay);
		if (active)
		{
			image.enabled = true;
			int n = 20;
			for (int i = 0; i <= n; i++)
			{
				Color color = image.color;
				color.a = (float) i/n;
				image.color = color;
				// If Out runs during the fade-in, the image is hidden at once, although the loop
				// keeps going.
				if (!active)
				{
					image.enabled = false;
				}
				yield return new WaitForFixedUpdate();
			}
		}
	}

	IEnumerator Anim()
	{
		// Runs until the object is deactivated, which stops its coroutines.
		while (gameObject.activeInHierarchy)
		{
			// Since showingSprite1 starts true, sprite2 is shown first; the images then swap every half
			// second.
			showingSprite1 = !showingSprite1;
			if (showingSprite1)
			{
				image.sprite = sprite1;
			}
			else
			{
				image.sprite = sprite2;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
