/*
 * Builds and runs a horizontal toy-selection strip. On enable it destroys old cards, instantiates
 * one scaled card per enabled toy from ToyUIManager's templates, and lays the cards out at fixed
 * spacing around an image whose x position decides the highlighted toy. Each LateUpdate,
 * HighlightToy turns that position into toyIndex, enlarges and tints the nearby cards, and eases
 * the image back to the chosen slot when no mouse button or touch is down. FixedUpdate counts down
 * repairs, giving back one heart per elapsed interval and finishing the repair when the timer runs
 * out. Repair state is kept in PlayerPrefs under the prefab name plus "beingRepaired", and the two
 * button-image dictionaries are rebuilt with RefreshDictionary whenever that state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SelectManager : MonoBehaviour
{
    //singleton
    public static event EventHandler backToGame = delegate { };
    /// <summary>
    /// Slot nearest the strip's center as computed by HighlightToy, clamped to
    /// 0..enabledToysCounter-1 and copied to ToyUIManager every frame.
    /// </summary>
    public int toyIndex { get; private set; }
    public static SelectManager instance;
    public GameObject RectArea;
    public GameObject getMore;
    /// <summary>
    /// Horizontal spacing in local units between card slots; each slot also adds this much width to
    /// the strip image.
    /// </summary>
    public float forBalazs = 150;
    [HideInInspector]
    public Image myImage;
    /// <summary>
    /// Local position the strip image glides to while moveToNextToy is nonzero and no pointer is
    /// down.
    /// </summary>
    public Vector3 tempPos;
    public int moveToNextToy = 0;
    /// <summary>
    /// Card scale away from the center; a card exactly at the center gets toyScale plus scaleAmp,
    /// which is 0.85 with the defaults.
    /// </summary>
    public float toyScale = 0.65f;
    public float scaleAmp = 0.2f;
    /// <summary>
    /// While true, LateUpdate moves RectArea toward newPos until it lands; SetHighlightPosition
    /// sets it.
    /// </summary>
    public bool moveRectToNextSlot = false;
    /// <summary>
    /// Number of cards created by the last SetEnabledToys; HighlightToy uses it to center its index
    /// formula.
    /// </summary>
    int j;
    GameObject[] toKill;
    /// <summary>
    /// Instantiated cards in slot order, so a list index equals a slot index.
    /// </summary>
    List<ToyUI> theseUIs = new List<ToyUI>();
    /// <summary>
    /// Index from the previous HighlightToy call; a difference means the selection changed this
    /// frame.
    /// </summary>
    int prevToyIndex;
    Vector3 newPos;
    /// <summary>
    /// Select-button images of toys under repair, keyed by card; an entry is added only when the
    /// button has a Text child.
    /// </summary>
    private Dictionary<ToyUI, Image> selectForCookieImage;
    /// <summary>
    /// Select-button images of toys not under repair; HighlightToy fades these together with the
    /// selection background.
    /// </summary>
    private Dictionary<ToyUI, Image> selectImage;


    void Awake()
    {
        // Awake runs before OnEnable, so instance is already set when the strip is built.
        instance = this;
    }


    void OnEnable()
    {
        //--------------DEFAULT SETUP FOR COMPONENTS----------
        toKill = GameObject.FindGameObjectsWithTag("Clone");
        for (int l = 0; l < toKill.Length; l++)
        {
            Destroy(toKill[l].gameObject);
        }
        if (ToyManager.instance != null)
        {
            // Every template is reactivated so the rebuild starts from a known state;
            // SetEnabledToys hides the disabled ones again.
            for (int l = 0; l < ToyManager.instance.myToys.GetLength(0); l++)
            {
                ToyUIManager.instance.myUIs[l].gameObject.SetActive(true);
            }
        }
        // The strip image has to be cached before SetEnabledToys, which resizes and positions it.
        myImage = RectArea.GetComponentInChildren<Image>();
        backToGame.Invoke(null, EventArgs.Empty);
        if (MenuManager.instance != null)
        {
            // Refreshes enabledToysCounter, which the layout and index math below depend on.
            MenuManager.instance.SetEnabledToysCounter();
        }

        if (ToyManager.instance != null)
        {
            // The order matters. Old hearts and cards are removed before new ones are built, and
            // the list is cleared so slot indices start at 0. The dictionaries and hearts are
            // refreshed only after every card exists.
            KillHearts();
            DeSetEnabledToys();
            theseUIs.Clear();
            SetEnabledToys();
            RefreshDictionary();
            prevToyIndex = 0;
            RefreshHearts();
        }
        else
        {
        }

        //-------------------SELECTION FOR TOYS,BUTTONS BEING REPAIRED, CHANGING BISCI PIC----
        foreach (var i in theseUIs)
        {
            // The timer and repair flag are reloaded so each card's look matches the stored state.
            i.toy.remainingTime = AppControl.CharacterRepairRemainingTime(i.toy.characterPrefab.name);
            i.toy.beingRepaired = PlayerPrefs.GetInt(i.toy.characterPrefab.name + "beingRepaired", 0);

            if (i.toy.beingRepaired == 1)
            {
                i.defaultBG.enabled = false;
                i.repairBG.enabled = true;
                i.hammerTime.gameObject.SetActive(true);
                i.hammerTime.Play();
                i.selectedBG.enabled = true;
                i.selectForCookieButton.SetActive(true);
            }
            else
            {
                i.repairBG.enabled = false;
                i.hammerTime.gameObject.SetActive(false);
                i.defaultBG.enabled = true;
                i.selectedBG.enabled = true;
                i.selectButton.SetActive(true);
            }
        }
    }



    void FixedUpdate()
    {
        // This runs for every card, but only cards flagged as under repair count down.
        for (int i = 0; i < theseUIs.Count; i++)
        {
            if (theseUIs[i].toy.beingRepaired == 1)
            {
                // A timer at or below half a second goes to the completion branch instead of
                // taking another countdown step.
                if (theseUIs[i].toy.remainingTime > 0.5f)
                {
                    var remainingTime = AppControl.CharacterRepairRemainingTime(theseUIs[i].toy.name);

                    theseUIs[i].toy.remainingTime = remainingTime;
                    theseUIs[i].timerLabel.text = GetRemTime(remainingTime);

                    // A heart comes back when the remaining time falls to the time the other
                    // missing hearts still need. Example: maxHealth 3, currentHealth 0,
                    // repairTimePerLife 60, giving a full repair of 180 s. At 120 s left health
                    // becomes 1 and at 60 s it becomes 2; the last heart comes from the completion
                    // branch.
                    if (theseUIs[i].toy.remainingTime <= (theseUIs[i].toy.characterPrefab.maxHealth - theseUIs[i].toy.currentHealth - 1) * theseUIs[i].toy.characterPrefab.repairTimePerLife)
                    {
                        //heals 1 life for toys that are being repaired and still have missing health
                        theseUIs[i].toy.SetHealth(theseUIs[i].toy.currentHealth + 1);
                        theseUIs[i].selectForCookieButton.SetActive(true);
                        RefreshHearts();
                    }
                }
                else
                {
                    // Completion clears the flag in memory and in PlayerPrefs, fills health in
                    // AppControl and on the toy, then rebuilds the visuals. CleanToyHearts has to
                    // run before SetToyImage because SetToyImage instantiates a fresh heart row.
                    theseUIs[i].toy.beingRepaired = 0;
                    PlayerPrefs.SetInt(theseUIs[i].toy.characterPrefab.name + "beingRepaired", 0);
                    AppControl.CharacterFastRepair(theseUIs[i].toy.name, theseUIs[i].toy.characterPrefab.maxHealth);
                    theseUIs[i].toy.SetHealth(theseUIs[i].toy.characterPrefab.maxHealth);
                    CleanToyHearts(theseUIs[i]);
                    SetToyImage(theseUIs[i]);
                    RefreshDictionary();
                    theseUIs[i].timerLabel.gameObject.SetActive(false);
                    theseUIs[i].selectForCookieButton.SetActive(false);
                    theseUIs[i].selectButton.SetActive(true);
                    RefreshHearts();
                }
            }
        }
    }



    void LateUpdate()
    {
        if (ToyManager.instance != null)
        {
            if (moveRectToNextSlot == true)
            {
                // The step is the smaller of half the remaining distance and 11.4 units per
                // second, so the rect slows down as it gets close.
                float t = Mathf.Abs(newPos.x - RectArea.transform.position.x);
                RectArea.transform.position = Vector3.MoveTowards(RectArea.transform.position, newPos, Mathf.Min(t / 2, 11.4f * Time.deltaTime));
                // The target itself drifts by characterSpeed each second, so the rect chases a
                // moving x until it gets within one step.
                newPos.x += Op.instance.characterSpeed * Time.deltaTime;
                if (Mathf.Abs(RectArea.transform.position.x - newPos.x) < Mathf.Min(t / 2, 11.4f * Time.deltaTime))
                {
                    RectArea.transform.position = newPos;
                    moveRectToNextSlot = false;
                }
            }

            // The image glides to tempPos only when nothing holds it: no mouse button is down and
            // there is no touch.
            if (Input.GetMouseButton(0) == false && Input.touches.Length == 0)
            {
                if (moveToNextToy != 0)
                {
                    float t = Mathf.Abs(tempPos.x - myImage.transform.localPosition.x);
                    myImage.transform.localPosition = Vector3.MoveTowards(myImage.transform.localPosition, tempPos, Mathf.Min(t / 2, 480 * Time.deltaTime));
                    // Within 10 units the image snaps exactly onto tempPos and the glide flag is
                    // cleared.
                    if (((myImage.transform.localPosition - tempPos).magnitude) < 10)
                    {
                        myImage.transform.localPosition = tempPos;
                        moveToNextToy = 0;
                    }

                }
            }
            else
            {
            }

            HighlightToy();
        }
    }

    public int GetListLength()
    {
        return theseUIs.Count;
    }

    /// <summary>
    /// Only the x target changes; y and z keep RectArea's current values, and LateUpdate performs
    /// the move.
    /// </summary>
    public void SetHighlightPosition(float x)
    {
        newPos = RectArea.transform.position;
        newPos.x = x;
        moveRectToNextSlot = true;
    }


    /// <summary>
    /// Repeats the cleanup at the start of OnEnable: tagged cards are destroyed and every template
    /// is shown again.
    /// </summary>
    public void DeSetEnabledToys()
    {
        toKill = GameObject.FindGameObjectsWithTag("Clone");
        for (int l = 0; l < toKill.Length; l++)
        {
            Destroy(toKill[l].gameObject);
        }
        for (int l = 0; l < ToyManager.instance.myToys.GetLength(0); l++)
        {
            ToyUIManager.instance.myUIs[l].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Matches cards to characters by comparing the prefab name with the character name, and copies
    /// each match's health.
    /// </summary>
    public void SetToyHealth(List<CharacterScript> characterList)
    {
        foreach (var ui in theseUIs)
        {
            foreach (var cOb in characterList)
            {
                if (ui.toy.characterPrefab.name.Equals(cOb.name))
                {
                    ui.toy.SetHealth(cOb.health);

                    // A character at zero health or below starts a full repair. The flag is saved
                    // in PlayerPrefs and an expiry of repairTimePerLife times maxHealth is set
                    // through AppControl.
                    if (cOb.health <= 0)
                    {
                        ui.toy.beingRepaired = 1;
                        PlayerPrefs.SetInt(ui.toy.characterPrefab.name + "beingRepaired", 1);
                        AppControl.SetExpirationTime(cOb.gameObject.name, cOb.repairTimePerLife * cOb.maxHealth, true);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Formats seconds as hours:minutes:seconds, padding minutes and seconds to two digits but not
    /// hours. Example: 3725 gives 1 hour with 125 left, then 2 minutes with 5 left, so "1:02:05".
    /// Negative input shows "0:00:00".
    /// </summary>
    public static string GetRemTime(float myTime)
    {
        if (myTime < 0)
        {
            myTime = 0;
        }
        float hours = Mathf.FloorToInt(myTime / 3600);
        myTime -= hours * 3600;
        float minutes = Mathf.FloorToInt(myTime / 60);
        myTime -= minutes * 60;
        float seconds = Mathf.Floor(myTime);
        string min = minutes.ToString();
        string sec = seconds.ToString();
        if (minutes < 10)
        {
            min = "0" + minutes;
        }
        if (seconds < 10)
        {
            sec = "0" + seconds;
        }
        return hours + ":" + min + ":" + sec;
    }




    public void SetEnabledToys()
    {//----create selectprefabs dynamically
        // Both dictionaries are recreated, so keys from old cards do not carry over.
        selectImage = new Dictionary<ToyUI, Image>();
        selectForCookieImage = new Dictionary<ToyUI, Image>();
        // The image is as wide as all slots together and is shifted by half of that span. With 4
        // enabled toys and spacing 150, the width is 600 and x is 225.
        myImage.rectTransform.sizeDelta = new Vector2(MenuManager.instance.enabledToysCounter * forBalazs, myImage.rectTransform.sizeDelta.y);
        myImage.rectTransform.localPosition = new Vector3(forBalazs * (MenuManager.instance.enabledToysCounter - 1) / 2, myImage.rectTransform.localPosition.y);
        j = 0; //counter
        // j counts only enabled toys, so disabled toys leave no gap. With 4 enabled toys the cards
        // land at x -225, -75, 75 and 225.
        for (int i = 0; i < ToyManager.instance.myToys.GetLength(0); i++)
        {
            Toy tempToy = ToyManager.instance.myToys[i];
            if (tempToy.isEnabled == true)
            {

                // Each card clones the template at the same index, so myUIs needs at least as many
                // entries as myToys.
                var clone = Instantiate(ToyUIManager.instance.myUIs[i], ToyUIManager.instance.myUIs[i].gameObject.transform.localPosition, Quaternion.identity);
                theseUIs.Add(clone);

                clone.transform.SetParent(getMore.transform.parent, false);
                // The tag lets OnEnable and DeSetEnabledToys find and destroy this card later.
                clone.gameObject.tag = "Clone";
                clone.gameObject.SetActive(true);

                clone.myAnim.SetActive(false);
                clone.clickSelect.SetActive(true);
                var newPos = clone.defaultImage.transform.localPosition;
                // Raises the card's toy picture to y 50.
                newPos.y = +50;
                clone.defaultImage.transform.localPosition = newPos;

                clone.gameObject.transform.localPosition = new Vector3(-forBalazs * (MenuManager.instance.enabledToysCounter - 1) / 2 + j * forBalazs, 0);
                clone.gameObject.transform.localScale = new Vector3(toyScale, toyScale);

                SetToyImage(clone);

                // Select buttons start fully transparent; HighlightToy raises their alpha as the
                // card nears the center.
                var temColor = theseUIs[j].selectedBG.color;
                temColor.a = 0;

                // theseUIs[j] is the clone just added, since j equals its index in the list.
                theseUIs[j].toy.beingRepaired = PlayerPrefs.GetInt(theseUIs[j].toy.characterPrefab.name + "beingRepaired", 0);

                if (theseUIs[j].toy.beingRepaired == 1)
                {
                    if (theseUIs[j].selectForCookieButton.GetComponentInChildren<Text>() != null)
                    {
                        selectForCookieImage.Add(theseUIs[j], theseUIs[j].selectForCookieButton.GetComponent<Image>());
                        selectForCookieImage[theseUIs[j]].color = temColor;
                    }
                    else
                    {
                        Debug.LogWarning("Text component missing", theseUIs[j].selectForCookieButton.gameObject);
                    }
                }
                else
                {
                    selectImage.Add(theseUIs[j], theseUIs[j].selectButton.GetComponent<Image>());
                    selectImage[theseUIs[j]].color = temColor;
                }

                j++;
            }
            else
            {
                // A disabled toy gets no card, and its template is hidden.
                ToyUIManager.instance.myUIs[i].gameObject.SetActive(false);
            }
        }

        // The "get more" entry takes the slot right after the last card, which is x 375 with 4
        // cards.
        getMore.gameObject.transform.localPosition = new Vector3(-forBalazs * (MenuManager.instance.enabledToysCounter - 1) / 2 + j * forBalazs, 0);
    }

    /// <summary>
    /// Called after repair state changes. Each card goes into the dictionary that matches its flag;
    /// a repairing card whose button has no Text child is left out. Every card's hearts are also
    /// rebuilt, cleaning first because SetToyImage makes a new heart row.
    /// </summary>
    public void RefreshDictionary()
    {
        selectImage.Clear();
        selectForCookieImage.Clear();
        for (int i = 0; i < theseUIs.Count; i++)
        {
            if (theseUIs[i].toy.beingRepaired == 1)
            {
                if (theseUIs[i].selectForCookieButton.GetComponentInChildren<Text>() != null)
                {
                    selectForCookieImage.Add(theseUIs[i], theseUIs[i].selectForCookieButton.GetComponent<Image>());
                }
            }
            else
            {
                selectImage.Add(theseUIs[i], theseUIs[i].selectButton.GetComponent<Image>());
            }

            CleanToyHearts(theseUIs[i]);
            SetToyImage(theseUIs[i]);
        }
    }

    public void HighlightToy()
    {
        // The continuous slot position t comes from the image's local x: t = -(x -
        // (j-1)*spacing/2)/spacing. With 4 cards and spacing 150, x 225 gives t 0 and x -225 gives
        // t 3. Rounding and clamping to the card range gives toyIndex.
        Vector3 tempVector = RectArea.GetComponentInChildren<Image>().rectTransform.localPosition;
        float t = -(tempVector.x - (j - 1) * (forBalazs / 2)) / ((forBalazs));
        toyIndex = Mathf.Max(0, Mathf.Min(MenuManager.instance.enabledToysCounter - 1, Mathf.Max(0, Mathf.RoundToInt(t))));

        ToyUIManager.instance.toyIndex = toyIndex;
        // For an integer toyIndex k this visits slots k-1 through k+1, trimmed to the ends of the
        // list.
        for (int i = Mathf.Max(0, Mathf.FloorToInt(toyIndex - 0.5f)); i < Mathf.Min(Mathf.CeilToInt(toyIndex + 0.5f) + 1, MenuManager.instance.enabledToysCounter); i++)
        {
            // Scale grows linearly as a card approaches t: toyScale plus scaleAmp at distance 0,
            // and only toyScale at distance 1 or more.
            theseUIs[i].transform.localScale = new Vector2(toyScale + scaleAmp * Mathf.Max(0, 1 - Mathf.Abs(i - t)), toyScale + scaleAmp * Mathf.Max(0, 1 - Mathf.Abs(i - t)));
            var temColor = theseUIs[i].selectedBG.color;
            // Alpha maps the extra scale to 0..1 and keeps only the upper half of that range. With
            // the defaults, distance 0 gives scale 0.85 and alpha 1, while distance 0.5 gives 0.75
            // and alpha 0.
            temColor.a = (theseUIs[i].transform.localScale.x - toyScale) * 5;
            temColor.a = Mathf.Max(0, (temColor.a - 0.5f) * 2);
            theseUIs[i].selectedBG.color = temColor;

            if (theseUIs[i].toy.beingRepaired == 1)
            {
                selectForCookieImage[theseUIs[i]].color = temColor;
            }
            else
            {
                if (selectImage.ContainsKey(theseUIs[i]))
                {
                    selectImage[theseUIs[i]].color = temColor;
                }
                else
                {
                    Debug.LogWarning("selectImage.ContainsKey(theseUIs[i]) = false:((", this.gameObject);
                }
            }
        }

        // When the selection changes, cards farther out are reset to the base scale and the dial
        // sound plays once.
        if (prevToyIndex != toyIndex)
        {
            for (float i = 0; i < 2; i++)
            {
                theseUIs[Mathf.Max(0, Mathf.FloorToInt(toyIndex - 1.5f - i))].transform.localScale = new Vector2(toyScale, toyScale);
                if (Mathf.CeilToInt(toyIndex + 1.5f + i) < (MenuManager.instance.enabledToysCounter - 1))
                {
                    theseUIs[Mathf.CeilToInt(toyIndex + 1.5f + i) + 1].transform.localScale = new Vector2(toyScale, toyScale);
                    var temColor = theseUIs[Mathf.CeilToInt(toyIndex + 1.5f + i)].selectedBG.color;
                    temColor.a = 0;
                    theseUIs[Mathf.CeilToInt(toyIndex + 1.5f + i)].selectedBG.color = temColor;
                }
            }


            MenuButtonSoundHandler.instance.PlaySelectDialSound();

        }

        // With nothing held, the image eases toward the exact x of the chosen slot. Each frame it
        // moves at most 0.8 of the gap or 120 units per second. Every other card's background and
        // select button are made transparent. Example: with 4 cards, toyIndex 0 gives target x
        // 225.
        if ((Input.GetMouseButton(0) == false) && (Input.touches.Length == 0))
        {
            float t2 = -(toyIndex * forBalazs - (MenuManager.instance.enabledToysCounter - 1) * forBalazs / 2);
            t = Mathf.Abs(myImage.transform.localPosition.x - t2);
            myImage.transform.localPosition = Vector3.MoveTowards(myImage.transform.localPosition, Vector3.right * t2, Mathf.Min(t * 0.8f, 120 * Time.deltaTime));

            for (int i = 0; i < MenuManager.instance.enabledToysCounter; i++)
            {
                if (i != toyIndex)
                {
                    var temColor = theseUIs[i].selectedBG.color;
                    temColor.a = 0;
                    theseUIs[i].selectedBG.color = temColor;

                    if (theseUIs[i].toy.beingRepaired == 1)
                    {
                        selectForCookieImage[theseUIs[i]].color = temColor;
                    }
                    else
                    {
                        if (selectImage.ContainsKey(theseUIs[i]))
                        {
                            selectImage[theseUIs[i]].color = temColor;
                        }
                        else
                        {
                            Debug.LogWarning("selectImage.ContainsKey(theseUIs[i]) = false:((", this.gameObject);
                        }
                    }

                }

            }


        }
        // Saved so the next call can detect a change and play the sound only once.
        prevToyIndex = toyIndex;
    }

    /// <summary>
    /// Does nothing for a disabled toy. For an enabled one it first finishes any repair whose
    /// stored time has run out, then sets labels, buttons and colors for the repair or normal look.
    /// Finally it lays out the ability icons and builds a new heart row.
    /// </summary>
    public void SetToyImage(ToyUI thisToy)
    {

        if (thisToy.toy.isEnabled == true)
        {
            thisToy.toy.beingRepaired = PlayerPrefs.GetInt(thisToy.toy.characterPrefab.name + "beingRepaired", 0);
            if ((thisToy.toy.beingRepaired == 1) && (AppControl.CharacterRepairRemainingTime(thisToy.toy.characterPrefab.name) <= 0))
            {
                AppControl.CharacterFastRepair(thisToy.toy.characterPrefab.name, thisToy.toy.characterPrefab.maxHealth);
                thisToy.toy.beingRepaired = 0;
                thisToy.toy.SetHealth(thisToy.toy.characterPrefab.maxHealth);
                PlayerPrefs.SetInt(thisToy.toy.characterPrefab.name + "beingRepaired", 0);
            }
            if (thisToy.repairBG == null)
            {
                Debug.LogError("repirBG is null", thisToy.gameObject);
            }

            if (thisToy.defaultBG == null)
            {
                Debug.LogError("defaultBG is null", thisToy.gameObject);
            }
            thisToy.toy.SetAbilityNumber();
            thisToy.UpdateAbilities(82);

            thisToy.defaultImage.enabled = true;
            thisToy.inactiveGoldButton.SetActive(false);
            thisToy.goldButton.SetActive(false);
            thisToy.lighting.gameObject.SetActive(false);
            thisToy.inverzLighting.gameObject.SetActive(false);

            thisToy.defaultBG.enabled = true;

            thisToy.priceLabel.enabled = false;
            thisToy.goldPlate.enabled = false;
            thisToy.moneyPlate.enabled = false;
            thisToy.ownedPlate.enabled = false;
            thisToy.healthLabel.enabled = false;
            thisToy.nameLabel.enabled = false;
            // A repairing toy shows the timer, the cookie button, the repair background with the
            // hammer animation, and a black silhouette of the toy.
            if (thisToy.toy.beingRepaired == 1)
            {
                thisToy.timerLabel.gameObject.SetActive(true);
                thisToy.timerLabel.enabled = true;
                thisToy.timerLabel.transform.localPosition = new Vector3(6.9f, -59);
                thisToy.timerLabel.GetComponent<Text>().color = new Color(1, 1, 1);
                thisToy.timerLabel.GetComponent<Text>().fontSize = 34;
                thisToy.timerLabel.GetComponentInChildren<Image>().enabled = true;

                thisToy.selectForCookieButton.SetActive(true);
                thisToy.selectForCookieButton.GetComponentInChildren<Text>().enabled = true;
                thisToy.repairBG.enabled = true;
                thisToy.hammerTime.gameObject.SetActive(true);
                thisToy.hammerTime.Play();
                thisToy.defaultBG.enabled = false;
                thisToy.repairButton.SetActive(false);

                thisToy.defaultImage.color = new Color(0, 0, 0);
            }
            else
            {
                thisToy.timerLabel.gameObject.SetActive(false);
                thisToy.selectForCookieButton.SetActive(false);
                thisToy.selectButton.SetActive(true);
                thisToy.repairBG.enabled = false;
                thisToy.hammerTime.gameObject.SetActive(false);
                thisToy.defaultBG.enabled = true;

                thisToy.defaultImage.color = new Color(1, 1, 1);
                // A toy not under repair shows the repair button only while it is missing at least
                // one heart.
                if (thisToy.toy.currentHealth < thisToy.toy.characterPrefab.maxHealth)
                {
                    thisToy.repairButton.SetActive(true);
                }
                else
                {
                    thisToy.repairButton.SetActive(false);
                }

            }


            thisToy.defaultBG.enabled = true;

            var tempPos = thisToy.hearth.gameObject.transform.localPosition;
            var posBreak = thisToy.abilityBreak.gameObject.transform.localPosition;
            var posJump = thisToy.abilityJump.gameObject.transform.localPosition;
            var posMagnet = thisToy.abilityMagnet.gameObject.transform.localPosition;

            // Ability icons sit in a row at y 142, at x -35, 0 and 35.
            posBreak.x = -35;
            posBreak.y = 142;
            thisToy.abilityBreak.gameObject.transform.localPosition = posBreak;

            posJump.x = 0;
            posJump.y = 142;
            thisToy.abilityJump.gameObject.transform.localPosition = posJump;

            posMagnet.x = 35;
            posMagnet.y = 142;
            thisToy.abilityMagnet.gameObject.transform.localPosition = posMagnet;

            tempPos.y = 185;
            // Hearts are centered: the first sits at -16.5*(maxHealth-1) and each next one is 33
            // further right. With maxHealth 3 they land at -33, 0 and 33.
            tempPos.x = -16.5f * (thisToy.toy.characterPrefab.maxHealth - 1);
            thisToy.hearth.gameObject.transform.localPosition = tempPos;

            tempPos = thisToy.hearth.transform.localPosition;

            // Slot 0 reuses the card's own heart and only the others are instantiated, which is
            // why CleanToyHearts starts at index 1.
            thisToy.myHearts[0] = thisToy.hearth;
            thisToy.myHearts[0].enabled = true;

            for (int i = 1; i < thisToy.toy.characterPrefab.maxHealth; i++)
            {
                tempPos.x += 33;
                thisToy.myHearts[i] = Instantiate(thisToy.hearth, new Vector3(tempPos.x, tempPos.y), Quaternion.identity);
                // The "HeartClone" tag lets KillHearts find these copies.
                thisToy.myHearts[i].tag = "HeartClone";
                thisToy.myHearts[i].enabled = true;
                thisToy.myHearts[i].transform.SetParent(thisToy.cloneHearts.transform, false);

                thisToy.myHearts[i].transform.localScale = thisToy.hearth.transform.localScale;
            }

            for (int i = 0; i < thisToy.toy.characterPrefab.maxHealth; i++)
            {
                // Hearts from index currentHealth upward get the empty sprite; the rest keep the
                // sprite they were created with.
                if (i + 1 > thisToy.toy.currentHealth)
                {
                    thisToy.myHearts[i].sprite = thisToy.GetHeartSprite(false);
                }
            }
        }
    }


    /// <summary>
    /// Destroys the instantiated hearts at indices 1 to maxHealth-1 and keeps the original at 0; it
    /// skips the loop body when the heart array is empty.
    /// </summary>
    public void CleanToyHearts(ToyUI thisToy)
    {
        for (int i = 1; i < thisToy.toy.characterPrefab.maxHealth; i++)
        {
            if (thisToy.myHearts.Length != 0)
                Destroy(thisToy.myHearts[i].gameObject);
        }
    }

    /// <summary>
    /// Removes every "HeartClone" object in the scene, across all cards.
    /// </summary>
    public void KillHearts()
    {
        var hearths = GameObject.FindGameObjectsWithTag("HeartClone");
        for (int i = 0; i < hearths.Length; i++)
        {
            Destroy(hearths[i].gameObject);
        }
    }


    /// <summary>
    /// Each heart is set full, then switched to empty if its index is at or past currentHealth.
    /// With currentHealth 2 of 3, hearts 0 and 1 are full and heart 2 is empty.
    /// </summary>
    public void RefreshHearts()
    {
        foreach (var t in theseUIs)
        {
            for (int i = 0; i < t.toy.characterPrefab.maxHealth; i++)
            {
                t.myHearts[i].sprite = t.GetHeartSprite(true);
                if (i + 1 > t.toy.currentHealth)
                {
                    t.myHearts[i].sprite = t.GetHeartSprite(false);
                }
            }
        }
    }
}
