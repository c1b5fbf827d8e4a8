/*
 * Deactivates its own game object on Awake, so it stays hidden.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour
{
	void Awake()
    {
		gameObject.SetActive(false);
	}

	public void Restore()
	{
	}
}
