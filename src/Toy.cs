using UnityEngine;
using System;



/// <summary>
/// One per character, kept under the persistent manager; holds ownership, health and repair state,
/// and pushes changes to whichever ToyUI card is currently bound to it.
/// </summary>
public class Toy : MonoBehaviour
{

    //After a load or after restart a complete refresh of the whole UI will be called. This will load the numbers, names, images etc
    //The updates of these numbers happen in certain moments. Like damage and repair will only update the number when the finished
    //The timer updates from the battle script

    //path: DontDestroyObject->Manager->ToyManager
    public string toyName;


    public string realMoneyID;
    public bool forceEnabled;
    [HideInInspector]
    public bool isEnabled;
    public ToyUI currentUI { get; private set; }
    //At the start the characters are disabled by default
    [HideInInspector]
    public int beingRepaired = 1;
    [HideInInspector]
    public float remainingTime;

    public bool forRealMoney;
    public int price;

    public int animCounter;

    public int currentHealth { get; private set; }
    public float currentRepairTime { get; private set; }

    public int abilityCounter { get; private set; }


    public CharacterScript characterPrefab;

    private DateTime targetDateTime;

    private static string chiperKey = "CIPHER_KEY_PLACEHOLDER";

    //This object will check its state and subscribe to the UI if it's being displayed

    void Awake()
    {
        // A force-enabled character is recorded as bought at full health the first time it loads,
        // so it is always owned.
        if (forceEnabled)
        {
            if (AppControl.CharacterIsBuyed(characterPrefab.name) == false)
            {
                AppControl.BuyCharacter(characterPrefab.name, characterPrefab.maxHealth);
            }
            isEnabled = true;

        }
        else
        {
            isEnabled = AppControl.CharacterIsBuyed(characterPrefab.name);
        }

        // This check only logs; the calls above and below still dereference characterPrefab.
        if (characterPrefab == null)
        {
            Debug.LogError("characterPrefab is null", this.gameObject);
        }

        // Saved data is keyed by the prefab name while UpdateImage compares the GameObject name,
        // so the two are expected to match.
        if (characterPrefab.name.Equals(gameObject.name) == false)
            Debug.LogWarning("invalid name", this.gameObject);


        if (isEnabled)
        {

            // Saved as repairing with no time left means the repair finished while away, so health
            // is restored before the saved flag is read back.
            if (PlayerPrefs.GetInt(characterPrefab.name + "beingRepaired") == 1 && AppControl.CharacterRepairRemainingTime(characterPrefab.name) <= 0)
            {
                SetHealth(characterPrefab.maxHealth);
            }
            // A missing key reads as 0, so a character never sent to repair counts as not being
            // repaired.
            beingRepaired = PlayerPrefs.GetInt(characterPrefab.name + "beingRepaired");
            currentHealth = AppControl.GetCharacterHealth(characterPrefab.name);
        }

    }

    void Start()
    {
        // Re-read the saved flag after a restart, because the battle and workshop change it
        // through PlayerPrefs.
        SceneController.onRestartGame += (sender, e) => beingRepaired = PlayerPrefs.GetInt(characterPrefab.name + "beingRepaired");

    }

    //Set health and saves it
    public void SetHealth(int targetHealth)
    {
        currentHealth = targetHealth;
        AppControl.SetCharacterHealth(this.characterPrefab.name, currentHealth, true);
    }

    #region UI related
    //It will also instantly display it's current properties. This will be used after loading and then changed by the object
    public void SetUI(ToyUI UI)
    {
        currentUI = UI;
        currentUI.UpdateNameLabel();
        currentUI.UpdateHealthLabel();
        currentUI.UpdateImage();
        currentUI.UpdateAbilities();

    }

    /// <summary>
    /// Only unbinds when the card leaving is the bound one, so a stale card disabling cannot detach
    /// a newer one.
    /// </summary>
    public void DeSetUI(ToyUI UI)
    {
        if (UI && currentUI && currentUI.gameObject == UI.gameObject)
        {
            currentUI = null;
        }
    }
    #endregion

    #region BuyWithGold
    /// <summary>
    /// Assumes a card is bound and the coin check was done by the UI, which shows the active gold
    /// button only when coins cover the price.
    /// </summary>
    public void BuyToyForGold()
    {
        AppControl.TakeCoins(price);
        AppControl.BuyCharacter(characterPrefab.name, characterPrefab.maxHealth);
        isEnabled = true;
        currentUI.UpdateImage();
        currentUI.UpdateAbilities();
        currentHealth = characterPrefab.maxHealth;
        MenuManager.instance.setAmounts(AppControl.GetCoins(), AppControl.GetCookies());
    }
    #endregion
    #region BuyWithMoney

    /// <summary>
    /// Unlike the gold path this saves health through SetHealth and may run with no card bound, for
    /// example when a purchase completes outside the menu.
    /// </summary>
    public void BuyToyForMoney()
    {
        AppControl.BuyCharacter(characterPrefab.name, characterPrefab.maxHealth);
        SetHealth(characterPrefab.maxHealth);
        isEnabled = true;

        if (currentUI != null)
        {
            currentUI.UpdateImage();
            currentUI.UpdateAbilities();
        }

        currentHealth = characterPrefab.maxHealth;
    }

    #endregion


    #region ShowAbilities

    /// <summary>
    /// Counts the enabled abilities, 0 to 3, which UpdateAbilities uses to pick the icon layout.
    /// </summary>
    public void SetAbilityNumber()
    {
        abilityCounter = 0;
        if (characterPrefab.doubleJump)
        {
            abilityCounter++;
        }
        if (characterPrefab.coinMagnet)
        {
            abilityCounter++;
        }
        if (characterPrefab.wallBreak)
        {
            abilityCounter++;
        }



    }



    #endregion

    /// <summary>
    /// Real-money characters show the store's localized price; coin characters show the plain
    /// number.
    /// </summary>
    public string GetPrice()
    {
        return forRealMoney ? GameBillingManager.GetLocalizedPriceWithSymbol(this.realMoneyID) : price.ToString();
    }

    public void InitiateRealMoneyPurchase()
    {
        GameBillingManager.PurchaseItem(realMoneyID);
    }

}
