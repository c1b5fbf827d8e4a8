/*
 * Shows one opened gift: a two-step click sequence first reveals and credits coins or cookies, or
 * unlocks a matching toy, then requests the next gift and starts the closing animation.
 * GiftManager fills the reward fields and activates the object. CreateResources sends flying coin
 * or cookie visuals toward the gold display while the menu counters add the same amount after a
 * delay. All sound methods share one audio source, so each sound replaces the clip that was
 * playing before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gift : MonoBehaviour {

	public int resourceAmount;
	public GiftType giftType;
	public Image coin;
	public Image cookie;
	public GameObject openButton;
	public string toyToUnlock;
	public Animator anim;
	public SpriteRenderer characterSprite;
	public GameObject coinObject;
	public GameObject cookieObject;
	public Text coinText;
	public Text cookieText;

	[Header ("Audio settings")]
	public AudioSource audioSource;
	//present (unwrap) animation sounds
	public AudioClip presentOpenFall;
	public AudioClip presentOpenOpen;
	public AudioClip presentOpenShake1;
	public AudioClip presentOpenShake2;

	private Vector3 startPos;
	/// <summary>
	/// Click stage: 0 reveals and credits the reward, 1 moves on and triggers the end animation,
	/// and at 2 the next click only resets the stage to 0.
	/// </summary>
	private int clicked = 0;//0 - first, 1 - second, 2 - stop
	private bool moveThings = false;

	public enum GiftType{
		coin,
		cookie,
		character
	}

	/// <summary>
	/// Each check only logs the missing reference with this object as context; it does not disable
	/// the component.
	/// </summary>
	private void Awake () {
		if (audioSource == null) {
			Debug.LogError ("audioSource is null", gameObject);
		}
		if (presentOpenFall == null) {
			Debug.LogError ("presentOpenFall is null", gameObject);
		}
		if (presentOpenOpen == null) {
			Debug.LogError ("presentOpenOpen is null", gameObject);
		}
		if (presentOpenShake1 == null) {
			Debug.LogError ("presentOpenShake1 is null", gameObject);
		}
		if (presentOpenShake2 == null) {
			Debug.LogError ("presentOpenShake2 is null", gameObject);
		}
		if (coinObject == null) {
			Debug.LogError ("coinObject is null", gameObject);
		}
		if (cookieObject == null) {
			Debug.LogError ("cookieObject is null", gameObject);
		}
		if (coinText == null) {
			Debug.LogError ("coinText is null", gameObject);
		}
		if (cookieText == null) {
			Debug.LogError ("cookieText is null", gameObject);
		}
	}

	public void CreateResources(){
		if (giftType == GiftType.coin) {
			Vector3 endPos = MenuManager.instance.gold.transform.position;

			// Resources start 4 units above the gift and fly to the gold display's position.
			FlyingCoins.instance.MoveCoins((Vector2)transform.position + Vector2.up * 4f,//position from
										   endPos,
										   resourceAmount,//resources amount
										   new Vector2 (7f, 3f),//next resource spawn delay
					                    	1f);//resource angular velocity

			// The delay scales with how close the amount is to the flying-effect maximum, capped
			// at 1. For example, 50 of a maximum of 100 gives 0.5, so the second argument is 1.4;
			// any amount at or above the maximum gives 2.8.
			float soundDelay = Mathf.Min (1f, resourceAmount / (float)FlyingCoins.instance.maxAmount);

			MenuManager.instance.AddCoins (resourceAmount, soundDelay * 2.8f, 0.05f, 1.5f);
		} else if (giftType == GiftType.cookie) {
			Vector3 endPos = MenuManager.instance.gold.transform.position;

			FlyingCoins.instance.MoveCookies((Vector2)transform.position + Vector2.up * 4f,//position from
				endPos,
				resourceAmount,//resources amount
				new Vector2 (7f, 3f),//next resource spawn delay
				1f);//resource angular velocity

			// Same ratio as for coins but without the Mathf.Min cap, so 150 of a maximum of 100
			// gives 1.5 and a delay argument of 4.2.
			float soundDelay = resourceAmount / (float)FlyingCoins.instance.maxAmount;

			MenuManager.instance.AddCookies(resourceAmount, soundDelay * 2.8f, 0.05f, 1.5f);
		}
	}

	public void AnimEnd(){
		gameObject.SetActive (false);
	}

	public void GiftClick(){
		// The first click picks which reward visual to show from giftType and credits the balance
		// right away, before the open animation plays.
		if (clicked == 0) {
			GiftTutorial.instance.Out ();

			if (giftType == GiftType.coin) {
				coinText.text = resourceAmount.ToString ();
				coinObject.gameObject.SetActive (true);
				cookieObject.gameObject.SetActive (false);
				characterSprite.gameObject.SetActive (false);

				//add coins to cur balance
				AppControl.AddCoins (resourceAmount);
			} else if(giftType == GiftType.cookie){
				cookieText.text = resourceAmount.ToString ();
				coinObject.gameObject.SetActive (false);
				cookieObject.gameObject.SetActive (true);
				characterSprite.gameObject.SetActive (false);

				//add cookies to cur balance
				AppControl.AddCookies (resourceAmount);
			} else if(giftType == GiftType.character){
				coinObject.gameObject.SetActive (false);
				cookieObject.gameObject.SetActive (false);
				characterSprite.gameObject.SetActive (true);
				//unlock character with that name
				bool foundToy = false;
				// There is no break, so every ToyUI whose toy name matches exactly gets
				// BuyToyForMoney called.
				foreach (ToyUI toyUI in ToyUIManager.instance.myUIs) {
					if (toyToUnlock == toyUI.toy.name) {
						foundToy = true;
						toyUI.toy.BuyToyForMoney ();
					}
				}

				//no toy found
				if (!foundToy) {
					Debug.LogWarning ("There is no character with the '" + toyToUnlock + "' name", gameObject);
				}
			}
			anim.SetTrigger ("open");
			clicked++;
		} else if (clicked == 1) {
			//get next gift
			CalendarManager.instance.GiftContinuePress ();

			//let's go
		    MenuButtonSoundHandler.instance.PlaySleighBellsSound();
			anim.SetTrigger ("end");
			FlyingCoins.instance.CancelCounting ();
			clicked++;
		} else {
			// A click at stage 2 only resets the counter; the reward is granted again only on the
			// click after that.
			clicked = 0;
		}
	}

	private void FallSoundStart(){
		// Setting the clip and calling Play restarts the shared source, cutting off any shake or
		// open sound still playing.
		audioSource.clip = presentOpenFall;
		audioSource.Play ();
	}

	/// <summary>
	/// Ids 0 and 1 pick the two shake clips; any other value only logs a warning.
	/// </summary>
	private void PresentShakeSound(int id){
		if (id == 0) {
			audioSource.clip = presentOpenShake1;
			audioSource.Play ();
		} else if (id == 1) {
			audioSource.clip = presentOpenShake2;
			audioSource.Play ();
		} else {
			Debug.LogWarning ("PresentShakeSound() invalid parameter", gameObject);
		}
	}

	private void PresentOpen(){
		audioSource.clip = presentOpenOpen;
		audioSource.Play ();
	}
}
