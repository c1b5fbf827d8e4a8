/*
 * Opens and closes a pop-up panel and records whether it is shown in poppingUp. The video and
 * cookie shop actions run only while the panel is open, and each one closes it afterwards. On
 * opening, the video button is interactable only when an ad is available.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PopUpManager : MonoBehaviour
{
	public static PopUpManager instance;

	public GameObject container;
	public Button ShowVideoButton;

	public bool poppingUp { get; private set; }

	void Awake()
	{
		instance = this;
		poppingUp = false;
	}
	
	public void EnterPopUp()
	{
		container.SetActive(true);
		poppingUp = true;

		if (ShowAds.IsAvailable())
		{
            ShowVideoButton.interactable = true;
		}
		else
		{
			ShowVideoButton.interactable = false;
		}

		MenuButtonSoundHandler.instance.PlayRepairFailedSound();

		AnalyticsControl.WorkshopPopUp();
	}
	
	public void ExitPopUp()
	{
		container.SetActive(false);
		poppingUp = false;

		MenuButtonSoundHandler.instance.PlayBackButtonsSound();
	}

	public void WatchAdVideo()
	{
		if (poppingUp)
		{
			MenuButtonSoundHandler.instance.PlaySleighBellsSound();
			ShowAds.ShowForCookies(true);
			ExitPopUp();
		}
	}

	public void CookieShopFromPopUp()
	{
		if (poppingUp)
		{
			// The menu object is switched on before its cookie shop is entered.
			MenuManager.instance.gameObject.SetActive(true);
			MenuManager.instance.EnterCookieShop();
			ExitPopUp();
		}
	}
}
