/*
 * Shows the store price and cookie amount for one product ID and starts its purchase. OnEnable
 * fills the labels from GameBillingManager and disables the buy button once unlimited cookies are
 * active. InitiatePurchase requests the purchase, plays a sound and reports the pack's amount to
 * analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleInAppPurchase : MonoBehaviour
{
    public string productID;
    public Text priceLabel;
    public Text amountLabel;
    public Button buyButton;

    public void OnEnable()
    {
        priceLabel.text = GameBillingManager.GetLocalizedPriceWithSymbol(productID);
        // An unknown ID only logs a warning and leaves the amount label unchanged.
        if (productID == "cookiepack_small")
        {
            amountLabel.text = GameBillingManager.COOKIEPACKAMOUNT_SMALL.ToString();
        }
        else if (productID == "cookiepack_medium")
        {
            amountLabel.text = GameBillingManager.COOKIEPACKAMOUNT_MEDIUM.ToString();
        }
        else if (productID == "cookiepack_large")
        {
            amountLabel.text = GameBillingManager.COOKIEPACKAMOUNT_LARGE.ToString();
        }
        else if (productID == "cookiepack_unlimited")
        {
            // The unlimited pack shows no amount, and its label may be absent.
            if (amountLabel != null)
            {
                amountLabel.text = string.Empty;
            }
        }
        else
        {
            Debug.LogWarning("invalid productID", this.gameObject);
        }

        // Owning unlimited cookies locks the buy button of every pack.
        if (AppControl.IsUnlimitedCookies())
        {
            if (buyButton == null)
            {
                Debug.LogWarning("buyButton is null", this.gameObject);
            }
            else
            {
                buyButton.interactable = false;
            }
        }
    }

    public void InitiatePurchase()
    {
        GameBillingManager.PurchaseItem(productID);
        MenuButtonSoundHandler.instance.PlaySleighBellsSound();

        // Analytics gets the pack's cookie count, matched by the same IDs as OnEnable.
        if (productID == "cookiepack_small")
        {
            AnalyticsControl.CookieShopBuyCookiesRequest(GameBillingManager.COOKIEPACKAMOUNT_SMALL);
        }
        else if (productID == "cookiepack_medium")
        {
            AnalyticsControl.CookieShopBuyCookiesRequest(GameBillingManager.COOKIEPACKAMOUNT_MEDIUM);
        }
        else if (productID == "cookiepack_large")
        {
            AnalyticsControl.CookieShopBuyCookiesRequest(GameBillingManager.COOKIEPACKAMOUNT_LARGE);
        }
        else if (productID == "cookiepack_unlimited")
        {
            AnalyticsControl.CookieShopBuyCookiesRequest(9999);
        }
    }
}
