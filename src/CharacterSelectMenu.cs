/*
 * Runs the character selection screen that comes before each game. A weighted random roll sets the
 * player count, which drives both Time.timeScale and the number of null slots in characterList,
 * and the on-screen placeholders are laid out beside the character spawner. Slots are filled
 * through AddPlayer, either by toy input or, when no ToyManager exists, from debugPlayers or
 * random picks. The start button animator is enabled each frame only while every slot is filled.
 * StartButton hands the list to Op, starts the tutorial or the map generator, and hides the
 * container. Restart and back-to-game handlers are stored so OnDestroy can unsubscribe them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class CharacterSelectMenu : MonoBehaviour
{
    /// <summary>
    /// SetGameSpeed interpolates linearly between this speed and gameSpeedFourPlayer, using the
    /// player count.
    /// </summary>
    public float gameSpeedOnePlayer = 1.2f;
    public float gameSpeedFourPlayer = 0.9f;
    public GameObject container;
    public Animator characterSelectStartButton;
	public EndingCircle endingCircle;
	public Transform backToShelf;
    /// <summary>
    /// Indexed by slot; Awake reads every entry, and SetPlaceHolderPositions hides the entries past
    /// characterAmount.
    /// </summary>
    public CharacterSelectPlace[] placeHolders = new CharacterSelectPlace[6];
    /// <summary>
    /// One entry per slot, where null means empty; IsStartAvailable needs every entry to be
    /// non-null.
    /// </summary>
    public List<CharacterScript> characterList { get; private set; }
    /// <summary>
    /// Weight at index i is for i + 1 players; GetCharacterAmount adds up only the first three or
    /// four weights.
    /// </summary>
    public List<float> playerNumberOdds;
    [Header("Debug")]
    public List<CharacterScript> debugPlayers;
    public static CharacterSelectMenu instance;
    /// <summary>
    /// Starts with an empty delegate, so StartButton can invoke it without a null check.
    /// </summary>
    public static event System.EventHandler onStartButton = delegate { };
    private int characterAmount;
    /// <summary>
    /// Each poll passes the previous value back into MapGenerator.GetChunkIndex.
    /// </summary>
    private int cameraChunkIndex;
    private Canvas canvas;
    private Animator containerAnimator;
    private bool activeSelect;
    private bool activeTutorial;
    /// <summary>
    /// Compared with the stored difficulty average divided by 100; at or above it, up to four
    /// players can be rolled.
    /// </summary>
    public float fourPlayerDifficultyTreshold = 0.5f;

    /// <summary>
    /// Stays true through the tutorial after selection ends, until EndOfTutorial clears
    /// activeTutorial.
    /// </summary>
    public bool active { get { return activeSelect || activeTutorial; } }

    /// <summary>
    /// Held in fields so OnDestroy removes the same delegate instances that Start added.
    /// </summary>
    System.EventHandler onRestartGame, backToGame;

    void Awake()
    {
        instance = this;

        canvas = GetComponent<Canvas>();
        if (canvas == null)
            Debug.LogError("Canvas is missing", gameObject);
        if (container == null)
            Debug.LogError("container is null", gameObject);
        if (characterSelectStartButton == null)
            Debug.LogError("characterSelectStartButton is null", gameObject);
        containerAnimator = container.GetComponent<Animator>();
        if (containerAnimator == null)
            Debug.LogError("Animator is missing", container);
        if (endingCircle == null)
            Debug.LogError("endingCircle is null", gameObject);

        // The container stays hidden until TurnOn, which Start calls.
        container.SetActive(false);
        activeSelect = false;
        activeTutorial = false;

        characterList = new List<CharacterScript>();

		// Fully transparent white; the code below only toggles the enabled flag of these graphics,
		// never their colour.
		Color empty = new Color(1f, 1f, 1f, 0f);
		foreach(CharacterSelectPlace sc in placeHolders){
			sc.highlight.color = empty;
			sc.empty.color = empty;
		}
	}

	void Start()
	{
        // One roll sets both the time scale and the slot count.
        int amount = GetCharacterAmount();
        SetGameSpeed(amount);

        // With a ToyManager the slots wait for players. Otherwise they are filled at once: from
        // debugPlayers when that list is non-empty, where its size sets the slot count but the
        // time scale still uses the rolled count, or else with random distinct characters.
        if (ToyManager.instance != null)
	        TurnOn(amount);
	    else
	    {
	        if (debugPlayers.Count > 0)
	        {
	            TurnOn(debugPlayers.Count);
                for(int i = 0; i < debugPlayers.Count;  i++)
                    AddPlayer(i, debugPlayers[i]);
            }
	        else
	        {
	            TurnOn(amount);
	            SpawnRandomCharacters(amount);
	        }
            // The slots are already filled in this branch, so the selection animation that TurnOn
            // just enabled is switched off again.
            containerAnimator.SetBool("selectEnabled", false);
	    }

        // On restart a new count is rolled and selection reopens; without a ToyManager it is
        // refilled at random.
        SceneController.onRestartGame += onRestartGame = (sender, e) => 
        {
            int playerCount = GetCharacterAmount();
            SetGameSpeed(playerCount);
            TurnOn(playerCount);
            if (ToyManager.instance == null)
            {
                SpawnRandomCharacters(playerCount);
                containerAnimator.SetBool("selectEnabled", false);
            }

        };

        SelectManager.backToGame += backToGame = (sender, e) => 
        {
            containerAnimator.SetBool("selectEnabled", true);
        };
    }

    void OnDestroy()
    {
        SceneController.onRestartGame -= onRestartGame;
        SelectManager.backToGame -= backToGame;
    }

    void Update()
    {
        // Written every frame, so the start button follows the slot state as soon as it changes.
        if (activeSelect && IsStartAvailable())
            characterSelectStartButton.SetBool("startEnabled", true);
        else
            characterSelectStartButton.SetBool("startEnabled", false);

        // A camera at z = -10 gives a plane distance of 10, so the canvas stays 10 units in front
        // of it as it moves.
        canvas.planeDistance = -CameraScript.instance.cachedTransform.position.z;
    }

    void OnEnable()
    {
		endingCircle.Open();
    }

    /// <summary>
    /// Moves the highlight from the current slot to the pressed one. Slots are laid out in reverse,
    /// so with 3 players and distance 2, slot 0 targets the spawner x + 4.
    /// </summary>
    public void PlaceHolderPress(int index)
    {
        if(ToyUIManager.instance != null)
        {
            placeHolders[ToyUIManager.instance.highlightPos].highlight.enabled = false;
            placeHolders[index].highlight.enabled = true;

            ToyUIManager.instance.highlightPos = index;

            CharacterSpawner spawner = Op.instance.characterSpawner;
            float pos = spawner.transform.position.x + spawner.distance * (characterAmount - 1 - ToyUIManager.instance.highlightPos);
            // Applied at the end of the frame, with a correction for movement since the last fixed
            // step.
            StartCoroutine(SetHighlightPosition(pos));
        }
    }

    public void EndOfTutorial()
    {
        activeTutorial = false;
    }

    /// <summary>
    /// prepeares all things for the characterSelect
    /// and activates it
    /// </summary>
    /// <param name="characterAmount">the amount of character to be selected</param>
    public void TurnOn(int characterAmount)
    {
        // A second call only warns; all state below is reset anyway.
        if (active)
            Debug.LogWarning("CharacterSelect is alredy turned on", gameObject);

        activeSelect = true;
        cameraChunkIndex = 0;
        // Keeps polling for as long as active stays true.
        StartCoroutine(CallMapgeneratorGetChunkIndex());

        // Must come before any AddPlayer, because CharacterSpawner.AddPlayer places characters
        // using this amount.
        Op.instance.characterSpawner.SetAmountOfPlayers(characterAmount);
        this.characterAmount = characterAmount;
        // Rebuilds the list as characterAmount empty slots, and earlier entries are discarded.
        characterList.Clear();
        for (int i =0; i < characterAmount; i++)
            characterList.Add(null);

        characterSelectStartButton.gameObject.SetActive(true);
        characterSelectStartButton.SetBool("startEnabled", false);

        container.SetActive(true);
        
        if (ToyUIManager.instance != null)
            ToyUIManager.instance.highlightPos = 0;
        containerAnimator.SetBool("selectEnabled", true);

        // Placeholder layout is delayed by a fixed step and the end of the frame.
        StartCoroutine(SetPlaceHolderPositions());
    }

    /// <summary>
    /// begins the game if enough character is selected
    /// <para/>
    /// either starts or tutorialManager or mapGenerator 
    /// </summary>
    public void StartButton()
    {
        if (!active)
            Debug.LogWarning("CharacterSelect is not turned on", gameObject);

        // If a slot is still empty, the call only logs.
        if (IsStartAvailable())
        {
            activeSelect = false;
            Op.instance.SetCharacterList(characterList);
            // IsStartAvailable has just confirmed that every entry is non-null.
            foreach(CharacterScript i in characterList)
                i.TouchEnable();

            // The tutorial path sets activeTutorial, which keeps active true after selection ends,
            // until EndOfTutorial.
            if (TutorialManager.ActiveInThisRun())
            {
                Interface.instance.TutorialBackground(true);
                activeTutorial = true;

                foreach (CharacterScript i in characterList)
                    TutorialManager.instance.AddCharacter(i);
            }
            else
                MapGenerator.instance.StartGame();

			// Moves the circle far above the scene.
			endingCircle.transform.localPosition = Vector3.up * 10000;
			CameraScript.instance.CancelLockToSpawner();

			// The container is deactivated 2 seconds later, after the selectEnabled = false
			// animation set on the next line has had time to play.
			StartCoroutine(TurnOffContainer());
			containerAnimator.SetBool("selectEnabled", false);

            onStartButton(null, System.EventArgs.Empty);

            if(MenuButtonSoundHandler.instance != null)
            {
                MenuButtonSoundHandler.instance.StopMenuTheme();
                MenuButtonSoundHandler.instance.PlayStartButtonSound();
            }
            // Frame rate is sampled 10 seconds after the start.
            StartCoroutine(CheckQuality());
        }
        else
        {
            Debug.LogWarning("not enough players selected", gameObject);
        }
    }

    /// <summary>
    /// returns whether or not enough players are selected
    /// </summary>
    public bool IsStartAvailable()
    {
        // An empty list also counts as available.
        foreach (CharacterScript i in characterList)
        {
            if (i == null)
                return false;
        }

        return true;
    }

    /// <summary>
    /// adds a Character<paramref name="character"/> to a position <paramref name="position"/> in the characterList
    /// <para/>
    /// registers it in Op and Interface
    /// </summary>
    /// <param name="position">the position in the characterList</param>
    /// <param name="character">the CharacterScript to be added</param>
    public void AddPlayer(int position, CharacterScript character)
    {
        // A character already in another slot is first removed from there, so it never holds two
        // slots.
        if (characterList.Contains(character))
        {
            int removePos = characterList.FindIndex(sc => character == sc);
            Debug.LogWarning(character + " is alredy in the characterList at " + removePos, gameObject);
            RemovePlayer(removePos);
        }
        
        // An out-of-range position only logs, and the key assignment below still runs for it.
        if (position >= characterAmount)
        {
            Debug.LogError("characterList is only " + characterAmount + " long", gameObject);
        }
        else
        {
            // Clearing the occupied slot first lets the spawner and Interface drop the character
            // that was there.
            if (characterList[position] != null)
                RemovePlayer(position);

            characterList[position] = character;
            Op.instance.characterSpawner.AddPlayer(position, character);
            Interface.instance.RegisterPlayer(character, position);
            
            placeHolders[position].empty.enabled = false;

            if (ToyUIManager.instance != null)
            {
                // The highlight moves on to the next slot unless it is already on the last one.
                // With 3 players, a highlight at 1 moves to 2, and a highlight at 2 stays.
                if (ToyUIManager.instance.highlightPos < characterAmount - 1)
                {
                    placeHolders[ToyUIManager.instance.highlightPos].highlight.enabled = false;
                    placeHolders[ToyUIManager.instance.highlightPos + 1].highlight.enabled = true;

                    ToyUIManager.instance.highlightPos++;
                    CharacterSpawner spawner = Op.instance.characterSpawner;
                    float pos = spawner.transform.position.x + spawner.distance * (characterAmount - 1 - ToyUIManager.instance.highlightPos);
                    // Unlike PlaceHolderPress, this sets the position at once, with no
                    // end-of-frame correction.
                    SelectManager.instance.SetHighlightPosition(pos);
                }
            }
        }

        // Slots 0 to 3 get keys R, E, W and Q; slots 4 and 5 keep whatever charKey the character
        // already had.
        if (position == 0)
            character.charKey = CharacterScript.kkey.R;
        else if (position == 1)
            character.charKey = CharacterScript.kkey.E;
        else if (position == 2)
            character.charKey = CharacterScript.kkey.W;
        else if (position == 3)
            character.charKey = CharacterScript.kkey.Q;

    }

    /// <summary>
    /// removes all Players from their CharacterSelectPlaces
    /// </summary>
    public void RemoveAllPlayers()
    {
        // Every slot below characterAmount is passed on, filled or not.
        for (int i = 0; i < characterAmount; i++)
            RemovePlayer(i);
    }

    /// <summary>
    /// removes one Player from its CharacterSelectPlace
    /// </summary>
    /// <param name="position">the position of the Player in the characterList</param>
    public void RemovePlayer(int position)
    {
        // The spawner deactivates the character's GameObject.
        Op.instance.characterSpawner.RemovePlayer(characterList[position]);
        characterList[position] = null;
        Interface.instance.RemovePlayer(position);
        placeHolders[position].empty.enabled = true;
    }

    /// <summary>
    /// removes one Player from its CharacterSelectPlace
    /// </summary>
    /// <param name="name">the name of the Player to be removed</param>
    public void RemovePlayerByName(string name)
    {
        // Every slot whose character has this name is cleared, not only the first.
        for (int i = 0; i < characterList.Count; i++)
        {
            if (characterList[i] != null && characterList[i].name == name)
                RemovePlayer(i);
        }
    }

    /// <summary>
    /// picks a specified amount of random Characters from the CharacterContainer
    /// and adds them to the CharacterSelectPlaces
    /// </summary>
    /// <param name="amount">the amount of Characters needed</param>
    public void SpawnRandomCharacters(int amount)
    {
        Debug.LogWarning("SpawnRandomCharacters", gameObject);
        List<CharacterScript> spawners = new List<CharacterScript>();
        // Draws until it has amount distinct characters, so amount must not exceed the distinct
        // entries in allCharacter.
        while (spawners.Count < amount)
        {
            CharacterScript tmp = CharacterContainer.instance.allCharacter[Random.Range(0, CharacterContainer.instance.allCharacter.Count)];
            if (!spawners.Contains(tmp))
                spawners.Add(tmp);
        }
        for(int i = 0; i < spawners.Count; i++)
        {
            AddPlayer(i, spawners[i]);
        }
    }

    /// <summary>
    /// Hides the CharacterSelectMenu, and calls
    /// the BackToMenuDelay() coroutine to go
    /// back to the ShelfScreen of the MenuManager.
    /// </summary>
    public void BackToMenu()
	{
		// The circle closes toward the shelf, and the menu switch follows after a delay.
		EndingCircle.instance.Close(backToShelf.position);
		StartCoroutine(BackToMenuDelay());
	}

    IEnumerator CheckQuality()
    {
        // The frame rate is 1 / smoothDeltaTime rounded; for example, 0.0167 s gives 60.
        yield return new WaitForSeconds(10f);
        AnalyticsControl.Quality(Mathf.RoundToInt(1f / Time.smoothDeltaTime), QualitySettings.GetQualityLevel());
    }

	IEnumerator BackToMenuDelay()
	{
		// The roots are swapped 1.5 seconds after Close was called.
		yield return new WaitForSeconds(1.5f);
		SelectManager.instance.DeSetEnabledToys();
		SceneController.instance.root.SetActive(false);
		MenuManager.instance.gameObject.SetActive(true);
		MenuButtonSoundHandler.instance.PlayBackButtonsSound();
		MenuManager.instance.ChangePanel(CalendarManager.instance.shelfScreenObject);
	}

    /// <summary>
    /// decides how many players 
    /// </summary>
    private int GetCharacterAmount()
    {
        // Stored as an integer percent; 55 becomes 0.55, which with the default threshold of 0.5
        // allows four players.
        int diffAvg = PlayerPrefs.GetInt("diffAvg2", 0);
        float diffAvgF = diffAvg / 100f;

        int maxPlayerCountToy;
        if (diffAvgF >= fourPlayerDifficultyTreshold)
            maxPlayerCountToy = 4;
        else
            maxPlayerCountToy = 3;


        // decides between 1-4 players
        int playerCount;
        float totalWeight = 0;
        for (int i = 0; i < Mathf.Min(maxPlayerCountToy, playerNumberOdds.Count); i++)
        {
            totalWeight += playerNumberOdds[i];
        }

        // Float Random.Range, so randomPoint can equal totalWeight.
        float randomPoint = Random.Range(0, totalWeight);
        int chosenIndex = 0;

        float chance = 0;
        // Picks the first index whose cumulative weight reaches randomPoint. With weights 1, 2, 3
        // and randomPoint 2.5, index 0 is skipped because 2.5 > 1, and the walk stops at index 1
        // because 2.5 <= 3, giving 2 players.
        while (chosenIndex < playerNumberOdds.Count - 1 && randomPoint > chance + playerNumberOdds[chosenIndex])
        {
            chance += playerNumberOdds[chosenIndex];
            chosenIndex++;
        }

        playerCount = chosenIndex + 1;

        // The count is capped at the number of enabled toys when a MenuManager exists.
        if (MenuManager.instance != null && MenuManager.instance.enabledToysCounter < playerCount)
        {
            playerCount = MenuManager.instance.enabledToysCounter;
            if (playerCount < 1)
                Debug.LogError("MenuManager.instance.enabledToysCounter is smaller than 1");
        }


        int minCharacterCount = 1;
        // The first session forces at least 2 players; otherwise the result is raised to at least
        // 1, even when the toy cap was 0.
        if (AppControl.firstSession)
        {
            minCharacterCount = 2;
        }

        return Mathf.Max(minCharacterCount, playerCount);

    }

    /// <summary>
    /// decides and sets the gameSpeed at the beginning
    /// of the game with a linear transision
    /// </summary>
    private void SetGameSpeed(int characterAmount)
    {
        // With the defaults, 1 player gives 1.2, 2 players give 1.1 and 4 players give 0.9; 5
        // players would extrapolate to 0.8.
        float lerpMul = (characterAmount - 1) / 3.0f;
        Time.timeScale = gameSpeedOnePlayer + (gameSpeedFourPlayer - gameSpeedOnePlayer) * lerpMul;
    }

    /// <summary>
    /// hides container after a specified ammount of time
    /// <para/>
    /// used for transission animations
    /// </summary>
    IEnumerator TurnOffContainer()
    {
        yield return new WaitForSeconds(2f);
        container.SetActive(false);
    }

    IEnumerator SetHighlightPosition(float pos)
    {
        yield return new WaitForEndOfFrame();
        // The spawner moves right by characterSpeed times fixedDeltaTime on each fixed step, so
        // the target is shifted by characterSpeed times (Time.time - Time.fixedTime -
        // Time.fixedDeltaTime).
        SelectManager.instance.SetHighlightPosition(pos + (Time.time - Time.fixedTime - Time.fixedDeltaTime) * Op.instance.characterSpeed);
    }

    IEnumerator SetPlaceHolderPositions()
    {
        // The spawner position is read only after a fixed step and the end of the frame.
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        
        for (int i = 0; i < characterAmount; i++)
        {
            placeHolders[i].gameObject.SetActive(true);

            // Slot 0 gets the highlight, matching the highlightPos = 0 set in TurnOn.
            if (i == 0)
                placeHolders[i].highlight.enabled = true;
            else
                placeHolders[i].highlight.enabled = false;

            placeHolders[i].empty.enabled = true;

            Vector3 tmp = Vector3.zero;
            tmp.x = Op.instance.characterSpawner.transform.position.x + Op.instance.characterSpawner.distance * i;
            tmp.y = Op.instance.characterSpawner.transform.position.y;
            // Layout is reversed: placeholder characterAmount-1-i is placed at spawner x +
            // distance * i, so slot 0 is rightmost. This matches CharacterSpawner.AddPlayer's
            // distance * (amountOfPlayers - 1 - position).
            placeHolders[characterAmount - 1 - i].transform.position = tmp;

        }
        for (int i = characterAmount; i < placeHolders.Length; i++)
        {
            placeHolders[i].gameObject.SetActive(false);
        }

        if (ToyUIManager.instance != null)
        {
            CharacterSpawner spawner = Op.instance.characterSpawner;
            float pos = spawner.transform.position.x + spawner.distance * (characterAmount - 1 -
                ToyUIManager.instance.highlightPos);
            SelectManager.instance.SetHighlightPosition(pos);
        }
    }

    IEnumerator CallMapgeneratorGetChunkIndex()
    {
        do
        {
            // The body runs once even if active is already false, then once per second while
            // active stays true.
            cameraChunkIndex = MapGenerator.instance.GetChunkIndex(CameraScript.instance.cachedTransform.position.x, cameraChunkIndex);
            yield return new WaitForSeconds(1f);
        }
        while(this.active);
    }
}
