/*
 * Supplies the shared Gift object with the next reward from a serialized list and saves progress
 * through the list in PlayerPrefs under giftIndex. Each enable destroys objects tagged Clone,
 * empties the coin and cookie image lists and reloads the saved index. OpenGift then copies that
 * entry into the Gift and activates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GiftManager : MonoBehaviour {

	[Serializable]
	private struct GiftData{
		public Gift.GiftType giftType;
		public int amount;
		public string toyToUnlock;
		public Sprite characterSprite;
	}

	public static GiftManager instance;

	[SerializeField]
	private List<GiftData> myGifts;

	[HideInInspector]
	public List<Image> myCoins = new List<Image> ();
	[HideInInspector]
	public List<Image> myCookies = new List<Image> ();

	//gifts
	public Image giftAlpha;
	public Vector3 targetPosition;
	public Gift thisGift;

	private GameObject[] toKill;
	private int giftIndex = -1;
	private Vector3 startPosition;

	private void Awake(){
		instance = this;

		if (thisGift == null) {
			Debug.LogError ("thisGift is null", gameObject);
		}
	}

	private void OnEnable(){
		//destroy all cloned objects after page update
		toKill = GameObject.FindGameObjectsWithTag ("Clone");
		//destroy all things inside
		for (int i = 0; i < toKill.Length; i++) {
			Destroy(toKill [i].gameObject);
		}

		myCoins.Clear ();
		myCookies.Clear ();

		//get new gift index
		giftIndex = PlayerPrefs.GetInt ("giftIndex", 0);
	}

	public void OpenGift(GameObject toPlace){
		if (giftIndex != -1) {
			//if we reached last claim gift, give random gift(s)
			if (giftIndex >= myGifts.Count) {
				// The integer Random.Range excludes its maximum, so with 20 gifts this picks an
				// index from 15 to 18.
				giftIndex = UnityEngine.Random.Range (myGifts.Count - 5, myGifts.Count - 1);
			}

			thisGift.giftType = myGifts [giftIndex].giftType;
			thisGift.resourceAmount = myGifts [giftIndex].amount;
			thisGift.toyToUnlock = myGifts [giftIndex].toyToUnlock;
			thisGift.characterSprite.sprite = myGifts [giftIndex].characterSprite;

			thisGift.gameObject.SetActive(true);

			// Only the stored value advances and the field keeps its index until OnEnable reloads
			// it; a random pick of 16 saves 17, so the next visit gives entry 17.
			PlayerPrefs.SetInt ("giftIndex", giftIndex + 1);
		}
	}
}
