using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// This class manages score representation. It is placed on the score panel in the in-game interface.
public class ScoreInterface : MonoBehaviour
{
	public List<Image> digitObjects;
    public bool autoUpdate = true;

    public Sprite [] digitSprirtes = new Sprite [10];

    private int previousCoins = -1;

    // Search the missing game objects.
    void Awake()
    {
        for (int i=0; i<digitSprirtes.Length; i++)
        {
            if (digitSprirtes[i] == null)
            {
                Debug.LogError(i + ". digitSprite is missing", gameObject);
            }
        }
        if (digitObjects.Count == 0)
        {
            Debug.LogError("digitObjects is empty", gameObject);
        }
        for (int i=0; i<digitObjects.Count; i++)
        {
            if (digitObjects[i] == null)
            {
                Debug.LogError("digitObjects [" + i + "] is missing", gameObject);
            }
        }
    }

    void FixedUpdate()
    {
        // Only redraws when the coin count changes or autoUpdate is on; previousCoins starting at
        // -1 forces the first draw.
        if (previousCoins != Op.instance.currentCoins && autoUpdate)
        {
            previousCoins = Op.instance.currentCoins;
            SetValue(previousCoins);
        }
    }

	// With this metod you can change the displayed score. This metod is called when the coin is collected in the stage.
    public void SetValue(int value)
    {
		// The largest value the digits can show: with 3 digit images that is 10^3 - 1 = 999, and
		// anything larger is clamped to it.
		int maxValue = (int) Mathf.Pow(10f, digitObjects.Count) - 1;
		if (value > maxValue)
		{
			Debug.LogWarning("The " + value + " value is too big", gameObject);
			value = maxValue;
		}

        // For example: 10^2=100-1=99 so score is maximum ninety-nine.
        for (int i=0; i < digitObjects.Count; i++)
        {
	        int order = (int) Mathf.Pow(10f, i);

	        // Digits above the highest non-zero digit are hidden, so 42 on three images shows no
	        // leading zero; zero still shows one "0" digit.
	        if (order <= value || (value == 0 && i == 0))
            {
                // Searching most right digit. e.g. 914 % 10 = 4 will be right-most (10^0).
                // Searching next right digit. e.g. ( 914 / (10^1=10) => (91.4)floored => 91 ) % 10 = 1 will be middle (10^1).
                // Searching next right digit. e.g. ( 914 / (10^2=100) => (9.14)floored => 9 ) % 10 = 9 will be left-most (10^2).
				int digit = Mathf.FloorToInt(value / order) % 10;
                
                // This is if scirpt has sprite object information in inspector.
                digitObjects[i].sprite = digitSprirtes[digit];
                digitObjects[i].enabled = true;
            } 
            else
            {
                digitObjects[i].enabled = false;
            }
        }
    }
}
