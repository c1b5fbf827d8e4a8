/*
 * Drives one character card in the menus: it mirrors a Toy's state into labels, plates, buttons
 * and ability icons, and sends purchase, repair, skip and select clicks back to the Toy and to the
 * menu singletons. On enable the card registers with its Toy through SetUI, which pushes name,
 * health, image and abilities into it, and on disable it unregisters. UpdateImage spawns a preview
 * of the character guarded by the Toy's animCounter, then picks owned, silhouette or for-sale
 * styling. After a purchase every card in ToyUIManager is restyled, because the new coin balance
 * decides which gold buttons are usable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;


public class ToyUI : MonoBehaviour
{
    public Toy toy;

    public Text healthLabel;

    public Text nameLabel;

    public Text timerLabel;

    public Text priceLabel;

    //Variables
    public GameObject repairButton;
    public GameObject skipButton;
    public GameObject toWSButton;
    public GameObject goldButton;
    public GameObject inactiveGoldButton;
    public GameObject moneyButton;
    public GameObject selectButton;
    public GameObject selectForCookieButton;
    public Image defaultImage;
    public Image workshopImage;
    public Image ownedPlate;
    public Image goldPlate;
    public Image moneyPlate;
    public Image defaultBG;
    public Image repairBG;
    public Image selectedBG;

    public SpriteRenderer lighting;
    public SpriteRenderer inverzLighting;

    public Sprite damagedHeart;
    public Image hearth;
    public Image abilityBreak;
    public Image abilityJump;
    public Image abilityMagnet;
    public Animation closeAnim;

    public GameObject wsBoard;

    public GameObject defaultAnim;

    public GameObject cloneHearts;

    /// <summary>
    /// Local scale given to the preview copy spawned in UpdateImage.
    /// </summary>
    public Vector3 characterScale = Vector3.one * 100;

    [HideInInspector]
    public Image[] myHearts = new Image[6];

    //buggolás fix miatt flag
    bool notPlayed = true;

    [HideInInspector]
    public int workshopIndex;

    public GameObject myAnim;

    public Animation hammerTime;

    /// <summary>
    /// Read from the spawned preview's CharacterScript; it stays null on a card that never spawned
    /// one, which is why UpdateCharacterAnimator checks it.
    /// </summary>
    private Animator characterContainerAnimator;
    private Sprite fullHeart;

    public GameObject clickSelect;

    void Awake()
    {
        if (this.damagedHeart == null)
        {
            Debug.LogError("damagedHeart is null", this.gameObject);
        }

        // The heart image's sprite at startup is kept as the full-heart sprite.
        fullHeart = hearth.sprite;
    }

    void OnEnable()
    {
        // Registering with the Toy makes it fill the name, health, image and ability icons right
        // away.
        if (toy)
        {
            toy.SetUI(this);
        }

        // Re-enabling the card re-applies the owned or idle state to the preview, but only while
        // the preview object is active in the hierarchy.
        if (myAnim.gameObject.activeInHierarchy)
        {
            UpdateCharacterAnimator();
        }
    }

    void OnDisable()
    {
        toy.DeSetUI(this);
    }

    /// <summary>
    /// Toy.BuyToyForGold takes the coins and saves ownership; afterwards every card is restyled,
    /// because the lower balance can turn other gold buttons into their inactive version.
    /// </summary>
    public void BuyForGold()
    {
        toy.BuyToyForGold();
        MenuManager.instance.setAmounts(AppControl.GetCoins(), AppControl.GetCookies());
        foreach (ToyUI ui in ToyUIManager.instance.myUIs)
        {
            ui.UpdateImage();
        }
        if (MenuManager.instance.buyParticle != null)
        {
            MenuManager.instance.buyParticle.Play(true);
        }

        UpdateCharacterAnimator();

        MenuButtonSoundHandler.instance.PlayGetButtonSound();

        MenuManager.instance.SetEnabledToysCounter();

        // The analytics event needs the Toy's position in ToyManager's list, so the list is
        // searched by reference and the event is sent for each match.
        for (int i = 0; i < ToyManager.instance.myToys.Length; i++)
        {
            if (ToyManager.instance.myToys[i] == this.toy)
            {
                AnalyticsControl.CharacterBuyCoin(i, this.toy.price);
            }
        }
    }

    /// <summary>
    /// Unlike BuyForGold this takes no coins, and when no MenuManager exists the toy is still
    /// granted but all UI, sound and counter updates are skipped.
    /// </summary>
    public void BuyForMoney()
    {
        //A transaction handler osztály automatikusan lekezeli, ezért nem hívunk AppControl.TransactionOver-t ezen a helyen
        toy.BuyToyForMoney();


        if (MenuManager.instance != null)
        {
            MenuManager.instance.setAmounts(AppControl.GetCoins(), AppControl.GetCookies());
            foreach (ToyUI ui in ToyUIManager.instance.myUIs)
            {
                ui.UpdateImage();
            }

            if (MenuManager.instance.buyParticle != null)
            {
                MenuManager.instance.buyParticle.Play(true);
            }

            UpdateCharacterAnimator();

            MenuButtonSoundHandler.instance.PlaySleighBellsSound();

            MenuManager.instance.SetEnabledToysCounter();
        }
    }

    /// <summary>
    /// Only starts the store purchase and sends analytics; nothing here marks the toy as owned.
    /// </summary>
    public void InitiateRealMoneyPurchase()
    {
        MenuButtonSoundHandler.instance.PlaySleighBellsSound();

        toy.InitiateRealMoneyPurchase();

        for (int i = 0; i < ToyManager.instance.myToys.Length; i++)
        {
            if (ToyManager.instance.myToys[i] == this.toy)
            {
                AnalyticsControl.CharacterBuyGold(i);
            }
        }
    }

    public void SkipRepairInWorkShop()
    {
        // One cookie per missing health point: maxHealth 6 with 2 health left costs 4 cookies.
        int cookieNeeded = toy.characterPrefab.maxHealth - toy.currentHealth;

        bool unlimitedCookie = AppControl.IsUnlimitedCookies();

        // With unlimited cookies the check passes and nothing is taken.
        if (AppControl.GetCookies() >= cookieNeeded || unlimitedCookie)
        {
            if (!unlimitedCookie)
            {
                AppControl.TakeCookies(cookieNeeded);
            }
            AppControl.CharacterFastRepair(toy.name, toy.characterPrefab.maxHealth);
            toy.remainingTime = -60;
            toy.SetHealth(toy.characterPrefab.maxHealth);
            // Both the field and the saved flag are cleared: Toy.Awake and the restart handler
            // read the flag back from PlayerPrefs, so a stale 1 would bring the toy back as still
            // in repair.
            toy.beingRepaired = 0;
            PlayerPrefs.SetInt(toy.characterPrefab.name + "beingRepaired", 0);

            MenuManager.instance.setAmounts(AppControl.GetCoins(), AppControl.GetCookies());

            MenuButtonSoundHandler.instance.PlayRepairSound();

            AnalyticsControl.WorkshopSkip();
        }
        else
        {
            // Too few cookies: a popup opens instead, and nothing is charged or repaired.
            PopUpManager.instance.EnterPopUp();
        }
    }

    //These must be called in the Toy.cs for them to make sense
    #region UI updated by object responses
    public void UpdateHealthLabel()
    {
        if (healthLabel)
        {
            // Shows the character's maximum health, not currentHealth.
            healthLabel.text = toy.characterPrefab.maxHealth.ToString();
        }
    }

    /// <summary>
    /// rowY is the y offset the icon row moves to when no price plate is showing, so it sits lower on
    /// priced cards.
    /// </summary>
    public void UpdateAbilities(int rowY = 30)
    {

        // Only cards with a purchase button show the heart and ability row; on any other card the
        // else branch hides all of them.
        if (goldButton || moneyButton)
        {
            // The preview spawned by UpdateImage is tagged Clone, and UpdateImage updates its
            // animator itself.
            if (myAnim.gameObject.tag != "Clone")
            {
                UpdateCharacterAnimator();
            }

            toy.SetAbilityNumber();
            hearth.gameObject.SetActive(true);

            // Icons sit in a row centred on zero: heart alone at 0, two items at -23 and 23, three
            // at -36, 10 and 36, four at -49, -3, 23 and 49.
            if (toy.abilityCounter == 0)
            {
                abilityBreak.gameObject.SetActive(false);
                abilityJump.gameObject.SetActive(false);
                abilityMagnet.gameObject.SetActive(false);
                hearth.gameObject.transform.localPosition = new Vector3(0, 0);
            }
            else if (toy.abilityCounter == 1)
            {
                // abilityCounter counts only these three flags, so with one ability the checks
                // test wall break, then double jump, and fall back to magnet.
                if (toy.characterPrefab.wallBreak)
                {
                    abilityBreak.gameObject.SetActive(true);
                    abilityJump.gameObject.SetActive(false);
                    abilityMagnet.gameObject.SetActive(false);
                    hearth.gameObject.transform.localPosition = new Vector3(-23, 0);
                    abilityBreak.gameObject.transform.localPosition = new Vector3(23, 0);
                }
                else if (toy.characterPrefab.doubleJump)
                {
                    abilityBreak.gameObject.SetActive(false);
                    abilityJump.gameObject.SetActive(true);
                    abilityMagnet.gameObject.SetActive(false);
                    hearth.gameObject.transform.localPosition = new Vector3(-23, 0);
                    abilityJump.gameObject.transform.localPosition = new Vector3(23, 0);
                }
                else
                {
                    abilityBreak.gameObject.SetActive(false);
                    abilityJump.gameObject.SetActive(false);
                    abilityMagnet.gameObject.SetActive(true);
                    hearth.gameObject.transform.localPosition = new Vector3(-23, 0);
                    abilityMagnet.gameObject.transform.localPosition = new Vector3(23, 0);
                }
            }
            else if (toy.abilityCounter == 2)
            {
                // With two abilities the branch is picked by the missing one: no wall break gives
                // jump and magnet, no double jump gives break and magnet, otherwise break and
                // jump.
                if (!toy.characterPrefab.wallBreak)
                {
                    abilityBreak.gameObject.SetActive(false);
                    abilityJump.gameObject.SetActive(true);
                    abilityMagnet.gameObject.SetActive(true);
                    hearth.gameObject.transform.localPosition = new Vector3(-36, 0);
                    abilityJump.gameObject.transform.localPosition = new Vector3(10, 0);
                    abilityMagnet.gameObject.transform.localPosition = new Vector3(36, 0);
                }
                else if (!toy.characterPrefab.doubleJump)
                {
                    abilityBreak.gameObject.SetActive(true);
                    abilityJump.gameObject.SetActive(false);
                    abilityMagnet.gameObject.SetActive(true);
                    hearth.gameObject.transform.localPosition = new Vector3(-36, 0);
                    abilityBreak.gameObject.transform.localPosition = new Vector3(10, 0);
                    abilityMagnet.gameObject.transform.localPosition = new Vector3(36, 0);
                }
                else
                {
                    abilityBreak.gameObject.SetActive(true);
                    abilityJump.gameObject.SetActive(true);
                    abilityMagnet.gameObject.SetActive(false);
                    hearth.gameObject.transform.localPosition = new Vector3(-36, 0);
                    abilityBreak.gameObject.transform.localPosition = new Vector3(10, 0);
                    abilityJump.gameObject.transform.localPosition = new Vector3(36, 0);
                }
            }
            else
            {
                // A count above two means all three flags are set.
                abilityBreak.gameObject.SetActive(true);
                abilityJump.gameObject.SetActive(true);
                abilityMagnet.gameObject.SetActive(true);
                hearth.gameObject.transform.localPosition = new Vector3(-49, 0);
                abilityBreak.gameObject.transform.localPosition = new Vector3(-3, 0);
                abilityJump.gameObject.transform.localPosition = new Vector3(23, 0);
                abilityMagnet.gameObject.transform.localPosition = new Vector3(49, 0);
            }

            // SetUI calls UpdateImage before this, so the plates already reflect ownership; with
            // neither price plate showing, the row keeps its x positions and moves to y = rowY, 30
            // by default.
            if (goldPlate.enabled == false && moneyPlate.enabled == false)
            {
                Vector3 tempHeart = hearth.gameObject.transform.localPosition;
                Vector3 tempBreak = abilityBreak.gameObject.transform.localPosition;
                Vector3 tempJump = abilityJump.gameObject.transform.localPosition;
                Vector3 tempMagnet = abilityMagnet.gameObject.transform.localPosition;
                tempHeart.y = rowY;
                tempBreak.y = rowY;
                tempJump.y = rowY;
                tempMagnet.y = rowY;
                hearth.gameObject.transform.localPosition = tempHeart;
                abilityBreak.gameObject.transform.localPosition = tempBreak;
                abilityJump.gameObject.transform.localPosition = tempJump;
                abilityMagnet.gameObject.transform.localPosition = tempMagnet;
            }
        }
        else
        {
            hearth.gameObject.SetActive(false);
            abilityBreak.gameObject.SetActive(false);
            abilityJump.gameObject.SetActive(false);
            abilityMagnet.gameObject.SetActive(false);
        }
    }

    public void UpdateNameLabel()
    {
        nameLabel.text = this.toy.toyName;
    }

    public void UpdatePriceLabel()
    {
        // Owned toys hide the price; the others show Toy.GetPrice, a localized store price for
        // real-money toys or the coin price as plain digits.
        if (toy.isEnabled)
        {
            priceLabel.enabled = false;
            priceLabel.text = string.Empty;
        }
        else
        {
            priceLabel.enabled = true;
            priceLabel.text = toy.GetPrice();
        }
    }

    public void UpdateTimerLabel()
    {
        //Only shows when the toy is being repaired

        if (toy.beingRepaired == 1 && timerLabel)
        {
            timerLabel.gameObject.SetActive(true);
            timerLabel.enabled = true;
            // The repair time is shown as the float's raw text.
            timerLabel.text = toy.currentRepairTime.ToString();
        }

        else
        {
            if (timerLabel)
                timerLabel.gameObject.SetActive(false);
        }
    }

    #endregion

    public void UpdateImage()
    {

        // Both select buttons are hidden first, and no branch below turns them back on.
        selectButton.SetActive(false);
        selectForCookieButton.SetActive(false);

        // animCounter lives on the Toy, so only the first card that calls this for a given Toy
        // spawns a preview; any later card keeps whatever myAnim it already had.
        if (toy.animCounter == 0)
        {
            myAnim = Instantiate(defaultAnim, new Vector3(0, 0), Quaternion.identity);
            myAnim.gameObject.tag = "Clone";
            myAnim.SetActive(true);
            CharacterScript characterScript = myAnim.GetComponent<CharacterScript>();
            // The copy's CharacterScript and root Animator are disabled; afterwards only the
            // container animator taken from the script is driven.
            characterScript.enabled = false;
            myAnim.GetComponent<Animator>().enabled = false;
            characterContainerAnimator = characterScript.containerAnimator;
            // The copy is parented beside the background and placed where the static image was,
            // and that image is then hidden.
            myAnim.gameObject.transform.parent = defaultBG.gameObject.transform.parent;
            myAnim.transform.localPosition = defaultImage.transform.localPosition;
            myAnim.gameObject.transform.localScale = characterScale;
            defaultImage.enabled = false;
            if (myAnim.gameObject.activeInHierarchy)
            {
                characterContainerAnimator.SetBool("menu", true);
                UpdateCharacterAnimator();
            }
            toy.animCounter += 1;
        }

        // Three styles: owned; three named characters that, when not owned, turn into black
        // silhouettes with no name, price or heart; and for sale, with a money or gold plate.
        if (toy.isEnabled)
        {
            ownedPlate.enabled = true;
            goldPlate.enabled = false;
            moneyPlate.enabled = false;
            lighting.gameObject.SetActive(true);
            inverzLighting.gameObject.SetActive(false);
            moneyButton.SetActive(false);
            goldButton.SetActive(false);
            inactiveGoldButton.SetActive(false);
            UpdatePriceLabel();
        }
        else if (toy.name == "characterElf" || toy.name == "characterCookieboy" || toy.name == "characterCookiegal")
        {
            SpriteRenderer[] mySprites = myAnim.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in mySprites)
            {
                spriteRenderer.color = new Color(0, 0, 0);
            }
            if (myAnim.activeInHierarchy)
            {
                characterContainerAnimator.SetBool("idleActive", true);
            }
            ownedPlate.enabled = false;
            goldPlate.enabled = false;
            moneyPlate.enabled = false;
            lighting.gameObject.SetActive(false);
            inverzLighting.gameObject.SetActive(true);

            hearth.enabled = false;
            healthLabel.enabled = false;
            nameLabel.text = string.Empty;
            priceLabel.text = string.Empty;
            priceLabel.enabled = false;
        }
        else
        {

            UpdatePriceLabel();
            lighting.gameObject.SetActive(false);
            inverzLighting.gameObject.SetActive(true);
            if (toy.forRealMoney)
            {
                moneyPlate.enabled = true;
                goldPlate.enabled = false;
                ownedPlate.enabled = false;
                if (moneyButton)
                {
                    moneyButton.SetActive(true);
                }
            }
            else
            {
                moneyPlate.enabled = false;
                goldPlate.enabled = true;
                ownedPlate.enabled = false;
                if (goldButton)
                {
                    // The gold button is usable only while the menu's current gold covers the
                    // price, otherwise the greyed version is shown; BuyForGold restyles all cards,
                    // so this is checked again after each purchase.
                    if (MenuManager.instance.currentGold >= toy.price)
                    {
                        goldButton.SetActive(true);
                        inactiveGoldButton.SetActive(false);
                    }
                    else
                    {
                        goldButton.SetActive(false);
                        inactiveGoldButton.SetActive(true);
                    }
                }
            }
        }

    }

    //it's the flag
    public void ClickSelect()
    {

        // centerIndex is the middle slot: 5 enabled toys give 2. deltaOffSet turns this card's x
        // into slots using SelectManager's spacing factor, adds centerIndex and subtracts the
        // focused index; x of one spacing, 5 toys and toyIndex 2 give 1 + 2 - 2 = 1.
        float centerIndex = (MenuManager.instance.enabledToysCounter - 1) / 2.0f;
        float deltaOffSet = this.transform.localPosition.x / SelectManager.instance.forBalazs + centerIndex - SelectManager.instance.toyIndex;

        // moveToNextToy gets the whole number of slots to travel, and tempPos moves left by that
        // many spacings for a positive offset.
        SelectManager.instance.moveToNextToy = Mathf.RoundToInt(Mathf.Abs(deltaOffSet));
        SelectManager.instance.tempPos = SelectManager.instance.myImage.transform.localPosition - Vector3.right * SelectManager.instance.forBalazs * deltaOffSet;
    }

    /// <summary>
    /// Repair time is missing health times repairTimePerLife: maxHealth 5, health 2 and 60 per life
    /// give 180. The flag is saved so Toy.Awake can restore it, and the toy is dropped from the
    /// player selection.
    /// </summary>
    public void RepairToy(GameObject toPanel)
    {
        toy.beingRepaired = 1;
        PlayerPrefs.SetInt(toy.characterPrefab.name + "beingRepaired", 1);
        if (CharacterSelectMenu.instance != null)
        {
            CharacterSelectMenu.instance.RemovePlayerByName(toy.characterPrefab.name);

        }
        defaultBG.enabled = false;
        repairBG.enabled = true;
        repairButton.SetActive(false);
        AppControl.SetExpirationTime(toy.name, (toy.characterPrefab.maxHealth - toy.currentHealth) * toy.characterPrefab.repairTimePerLife, true);
        selectButton.SetActive(false);
        selectForCookieButton.SetActive(true);
        MenuManager.instance.ChangePanel(toPanel);

        MenuButtonSoundHandler.instance.PlaySleighBellsSound();
    }

    /// <summary>
    /// Adds the character at ToyUIManager's highlight slot and asks for a one-slot step to the next
    /// card.
    /// </summary>
    public void SelectToyToPlay()
    {
        CharacterSelectMenu.instance.AddPlayer(ToyUIManager.instance.highlightPos, CharacterContainer.instance.FindCharaterByName(toy.name));

        MenuButtonSoundHandler.instance.PlaySelectCharacterSound();

        SelectManager.instance.moveToNextToy = 1;

        if (ToyUIManager.instance.toyIndex + 1 < SelectManager.instance.GetListLength())
        {
            SelectManager.instance.tempPos = SelectManager.instance.myImage.transform.localPosition - Vector3.right * SelectManager.instance.forBalazs * SelectManager.instance.moveToNextToy;
        }
        else
        {
            // On the last card tempPos is set to the current position, so there is no step past
            // it.
            SelectManager.instance.tempPos = SelectManager.instance.myImage.transform.localPosition;
        }
    }

    public void SelectToyToPlayForCookies()
    {
        StartCoroutine(GoToWorkshop());
        MenuButtonSoundHandler.instance.PlaySleighBellsSound();
    }

    private void UpdateCharacterAnimator()
    {
        // The idle animation flag follows ownership, so it is on only for owned toys.
        if (characterContainerAnimator != null)
        {
            characterContainerAnimator.SetBool("idleActive", toy.isEnabled);
        }
    }

    public Sprite GetHeartSprite(bool isFull)
    {
        // The full sprite is read from the heart image at call time, not from the copy captured in
        // Awake.
        if (isFull)
        {
            return hearth.sprite;
        }
        else
        {
            return damagedHeart;
        }
    }

    IEnumerator GoToWorkshop()
    {
        // The closing transition starts at the cookie button's position, and the workshop panel
        // opens when the coroutine resumes 1.5 seconds later.
        EndingCircle.instance.Close(selectForCookieButton.transform.position);
        yield return new WaitForSeconds(1.5f);
        MenuManager.instance.ChangePanel(MenuManager.instance.workshop);
    }
}
