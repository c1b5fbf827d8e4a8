/*
 * Holds a static instance and switches the menu to the shelf screen on gift continue.
 */
using UnityEngine;

public class CalendarManager : MonoBehaviour {

	public static CalendarManager instance;
	public GameObject shelfScreenObject;

	void Awake () {
		instance = this;
	}

	public void GiftContinuePress () {
		MenuManager.instance.ChangePanel (shelfScreenObject);
	}
}
