/*
 * On enable, this takes over the scroll view. It starts an animation after a delay that depends on
 * the previous panel, and picks a target at the row of the first toy, from top to bottom, that is
 * neither enabled nor sold for real money. Each frame while in control, it blends the scroll
 * position from the top toward that target by ratio. GiveBackControl stops the animation and
 * leaves scrolling to the user.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ShelfScreen : MonoBehaviour
{
	public RectTransform image;

	public ScrollRect scrollRect;
	public Animation animation;

	[HideInInspector]
	public float ratio;

	bool controlledByCode;
	float destVerticalNormalizedPosition;

	void OnEnable()
	{
		controlledByCode = true;
		ratio = 0;
		if (MenuManager.instance != null)
		{
			if (MenuManager.instance.prevPanel != null)
			{
				// Arriving from the calendar screen uses the short 0.5 second delay, and any other
				// previous panel waits 1.5 seconds.
				if (MenuManager.instance.prevPanel.name == "CalendarScreen")
				{
					StartCoroutine(AnimationPlay(0.5f));
				}
				else
				{
					StartCoroutine(AnimationPlay(1.5f));
				}
			}
			else
			{
				StartCoroutine(AnimationPlay(0.5f));
			}
		}
		else
		{
			StartCoroutine(AnimationPlay(0.5f));
		}

		{
			bool targetFound = false;
			List<ToyUI> sortedUis = new List<ToyUI>(ToyUIManager.instance.myUIs);
			sortedUis.Sort((ToyUI p1, ToyUI p2) => 
            { 
                // Comparing p2 to p1 sorts by descending local y, so the highest item comes first.
                return p2.transform.localPosition.y.CompareTo(p1.transform.localPosition.y); 
            } );
			
			for (int i=0; i<sortedUis.Count; i++)
			{
				// If no toy qualifies, the target keeps its previous value, which is 0 (the
				// bottom) until one is found.
				if (!sortedUis[i].toy.isEnabled && !sortedUis[i].toy.forRealMoney && !targetFound)
				{
					targetFound = true;
					// Rows of four: item 9 of 20 is in row 2 of rows 0 to 4, giving 1 - 2/4 = 0.5;
					// a partial last row counts as a row, and a single row stays at the top.
					destVerticalNormalizedPosition = 1f - Mathf.Floor(i / 4) / Mathf.Max(1f, Mathf.Ceil(sortedUis.Count / 4f) - 1);
				}
			}
		}
	}

	void Update()
	{
		if (controlledByCode)
		{
			// A ratio of 0 keeps the view at the top (1), and a ratio of 1 reaches the target. For
			// example, ratio 0.5 with target 0.5 gives 0.75.
			scrollRect.verticalNormalizedPosition = ((1f-ratio) * 1f) + (ratio * destVerticalNormalizedPosition);
		}
	}

	public void GiveBackControl()
	{
		controlledByCode = false;
		animation.Stop();
	}

	IEnumerator AnimationPlay(float delay)
	{
		yield return new WaitForSeconds(delay);
		animation.Play();
	}
}
