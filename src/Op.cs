/*
 * Holds the run's shared game state: the clamped difficulty, collected coins, the character list
 * and its coin-magnet members, frame-rate averages and a precomputed sine table. Each fixed step
 * it asks MapGenerator for a new chunk once the camera nears the map exit. While a run is live it
 * also raises the difficulty offset each time the animator's state completes a cycle. The
 * start-button event seeds that offset from a running average of past difficulties stored in
 * PlayerPrefs, and GameOver updates that average, so SetCharacterList must run before the start
 * button is pressed and before GameOver.
 */
#define GizmosYes

using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class Op : MonoBehaviour {
    public static Op instance { get; private set; }

    public static bool isFirstSession = true;

    [Header("Default Chunk Values")]
    public float _gold;
    public float _obstacle;
    public float _normal;
    /// <summary>
    /// Working copies of the inspector defaults, filled in Awake, so changes during play leave the
    /// underscore fields untouched.
    /// </summary>
    [HideInInspector]
    public float goldChunk;
    [HideInInspector]
    public float obstacleChunk;
    [HideInInspector]
    public float normalChunk;
    [HideInInspector]
    public float environmentChunk;
    [HideInInspector]
    public static float chunkContentSafetyDistance = 10;

    [HideInInspector]
    public int sinResolution = 120;


    [SerializeField]
    [HideInInspector]
    private float difficultyRaw;
    private List<Vector3> drawPointsA;
    private List<Vector3> drawPointsB;
    private bool listA = true;
    private Animator animator;
    private float animationLength;
    private float animationTimer;
    private float difficultyOffset;
    /// <summary>
    /// Negative infinity marks this as not yet captured; see SetEndOfAnimationDifficultyRaw.
    /// </summary>
    private float endOfAnimationDifficultyRaw = Mathf.NegativeInfinity;
    private List<CharacterScript> characterList;
    private static bool validateCalled;
    private bool waitingForStartButton = true;
    private float sinAngle;

    [Header("fastDebug")]
    public bool skipValidate;
    public bool fastDebug;

    public CharacterScript firstCoinmagnetChar { get; private set; }
    public CharacterScript lastCoinmagnetChar { get; private set; }
    public List<CharacterScript> coinmagnetCharList { get; private set; } 
    public static List<float> sinList { get; private set; }
    public CharacterSpawner characterSpawner { get; private set; }

    public int currentCoins { get; private set; }
    /// <summary>
    /// While waiting for the start button the raw value counts as 0, so only the offset applies.
    /// The sum is clamped to 0..maxDifficulty/100; e.g. with maxDifficulty 100, raw 0.7 and offset
    /// 0.5 give 1.
    /// </summary>
    public float difficulty {
        get {
            float d = difficultyRaw;
            if (waitingForStartButton) d = 0;

            return Mathf.Max (0, Mathf.Min (maxDifficulty / 100f, d + difficultyOffset));
        }
    }
    public float fps { get; private set; }
    public float stableFps { get; private set; }
    public float characterSpeed = 2.2f;
    public float coinMagnetRadius = 3;
    public float coinSpeed = Mathf.PI / 2;
    public float coinAmpl = 0.35f;
    public Vector2 coinOffsetScale = Vector2.right;
    public float _environment = 1;
    [Header("startDifficulty")]
    public float startDiffPercent = 0.85f;
    public float startDiffOffsetPerExtraCharacter = -0.05f;
    public float maxDifficulty = 100;
    public float fastDebugSpeed = 30;

    /// <summary>
    /// Kept as fields so OnDestroy can unsubscribe the same delegates from the static events.
    /// </summary>
    System.EventHandler onRestartGame, onStartButton;

    void Awake () {
        instance = this;
        difficultyRaw = 0;
        currentCoins = 0;
        goldChunk = _gold;
        obstacleChunk = _obstacle;
        normalChunk = _normal;
        environmentChunk = _environment;
        drawPointsA = new List<Vector3> ();
        drawPointsB = new List<Vector3> ();
        // Holds sinResolution + 3 samples of one sine period, entry i being
        // sin(2πi/sinResolution); with 120, entry 30 is 1 and entries 120 to 122 repeat the first
        // three.
        sinList = new List<float> (sinResolution);
        for (int i = 0; i < sinResolution + 3; i++) {
            sinList.Add (Mathf.Sin (2f * Mathf.PI * (i / (float)sinResolution)));
        }
    }

    void Start () {
        animator = GetComponent<Animator> ();
        StartCoroutine (GetAnimationLength ());
        animationTimer = 0;
        difficultyOffset = 0;
        waitingForStartButton = true;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.fullScreen = true;
        SceneController.onRestartGame += onRestartGame = (object sender, System.EventArgs e) => {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Screen.fullScreen = true;
            // Re-arms the wait, so difficulty reads as 0 until the next start button.
            waitingForStartButton = true;
        };

        CharacterSelectMenu.onStartButton += onStartButton = (object sender, System.EventArgs e) => {
            animationTimer = 0;
            animator.SetTrigger ("reset");
            // avg is the stored percentage as a fraction; e.g. stored 50 gives 0.5, times 0.85 is
            // 0.425, and with three characters two extra steps of -0.05 leave an offset of 0.325,
            // floored at 0.
            float avg = PlayerPrefs.GetInt ("diffAvg2", 0) / 100f;
            difficultyOffset = Mathf.Max(0, avg * startDiffPercent + (characterList.Count - 1) * startDiffOffsetPerExtraCharacter);
            waitingForStartButton = false;
            Debug.Log ("startDifficulty " + difficultyOffset + " averageDifficulty " + avg);
        };
    }

    void OnDestroy () {
        SceneController.onRestartGame -= onRestartGame;
        CharacterSelectMenu.onStartButton -= onStartButton;
    }

    void OnEnable () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.fullScreen = true;
    }

    void Update () {
        fps = 1 / Time.unscaledDeltaTime;
        // Exponential moving average weighting each new frame by 1/30; e.g. 60 and a 30 fps frame
        // give (60*29+30)/30 = 59.
        stableFps = (stableFps * 29 + fps) / 30;
    }

    void FixedUpdate () {
        // Right edge of the camera view. At most one chunk is generated per fixed step, with a
        // 64-unit lead in play and only 2 during character select.
        float cameraEndX = CameraScript.instance.cachedTransform.position.x + CameraScript.instance.cameraSize.x / 2; 
        float margin = 64f;
        if (MapGenerator.instance.characterSelect) margin = 2;
        if (cameraEndX + margin > MapGenerator.instance.exitPosition.x) 
            MapGenerator.instance.GenerateChunk ();

        // Skipped until GetAnimationLength has read a nonzero length.
        if (animationLength > Mathf.Epsilon) {
            // The timer follows animator time, so animator.speed scales it.
            animationTimer += Time.fixedDeltaTime * animator.speed;
            if (animationTimer > animationLength - Mathf.Epsilon && !waitingForStartButton) {
                // Subtracting keeps any overshoot past the cycle end. E.g. length 60 and
                // endOfAnimationDifficultyRaw 0.4 raise the offset by 0.4 per 60 seconds of
                // animator time, but not while waiting for the start button.
                animationTimer -= animationLength;
                difficultyOffset += endOfAnimationDifficultyRaw;
            }
        }
        
    }

    /// <summary>
    /// Collects coin-magnet characters in list order; first and last are the first and last such
    /// entries, and the list is set to null rather than left empty when there are none.
    /// </summary>
    public void SetCharacterList (List<CharacterScript> list) {
        characterList = list;
        coinmagnetCharList = new List<CharacterScript> ();
        firstCoinmagnetChar = null;
        lastCoinmagnetChar = null;
        for (int i = 0; i < characterList.Count; i++) {
            if (characterList [i].coinMagnet) {
                if (firstCoinmagnetChar == null)
                    firstCoinmagnetChar = characterList [i];
                lastCoinmagnetChar = characterList [i];
                coinmagnetCharList.Add (characterList [i]);
            }
        }
        if (coinmagnetCharList.Count == 0) {
            coinmagnetCharList = null;
        }
    }

    public void RegisterCharacterSpawner (CharacterSpawner spawner) {
        characterSpawner = spawner;
    }

    /// <summary>
    /// Latches difficultyRaw at the first call; later calls change nothing once the stored value is
    /// at or above -Epsilon.
    /// </summary>
    public void SetEndOfAnimationDifficultyRaw () {
        if (endOfAnimationDifficultyRaw < -Mathf.Epsilon)
            endOfAnimationDifficultyRaw = difficultyRaw;
    }

    public void CollectCoin (int amount = 1) {
        currentCoins += amount;
    }

    public void ResetCoins () {
        currentCoins = 0;
    }

    public void GameOver(Vector2 position) {
        AnalyticsControl.GameOver (Mathf.RoundToInt (difficulty * 100f), currentCoins, characterList.Count);

        // Running average with the prior count capped at 2, so the latest run weighs at least a
        // third; e.g. stored 60 after five runs and difficulty 0.9 give (2*0.6+0.9)/3 = 0.7, saved
        // as 70.
        int i = Mathf.Min(PlayerPrefs.GetInt ("diffAmount", 0),2);
        float d = PlayerPrefs.GetInt ("diffAvg2", 0) / 100f;
        float avg = (i * d + difficulty) / (i + 1);

        // Stored as an integer percentage, so the average keeps two decimal places.
        PlayerPrefs.SetInt ("diffAvg2", Mathf.RoundToInt (avg * 100));
        PlayerPrefs.SetInt ("diffAmount", i + 1);
        if (MenuButtonSoundHandler.instance != null)
            MenuButtonSoundHandler.instance.PlayGameOver ();
        // Freezes gameplay; GameOverAtTheEndOfFrame sets the scale back to 1.
        Time.timeScale = 0;
        CartoonyEndingDie.instance.AnimStart (position);
        SaveHealths ();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public void SaveHealths () {
        if (SelectManager.instance != null)
            SelectManager.instance.SetToyHealth (characterList);
    }

    /// <summary>
    /// Points exactly on an edge count as inside.
    /// </summary>
    public static bool RectangleInnerPoint (Vector2 center, Vector2 size, Vector2 point) {
        if (point.x < center.x - size.x / 2) return false;
        if (point.x > center.x + size.x / 2) return false;
        if (point.y < center.y - size.y / 2) return false;
        if (point.y > center.y + size.y / 2) return false;
        return true;
    }

    /// <summary>
    /// Appends to whichever of the two buffers listA selects.
    /// </summary>
    public void AddDrawPoint (Vector3 position) {
        if (listA) {
            drawPointsA.Add (position);
        } else {
            drawPointsB.Add (position);
        }
    }

    public IEnumerator GameOverAtTheEndOfFrame () {
        Time.timeScale = 1;

        yield return new WaitForEndOfFrame ();

        // Copies the menu's characters into a new list before RemoveAllPlayers is called on that
        // menu, and hands the copy to the game-over scene.
        List<CharacterScript> characterList = new List<CharacterScript> ();

        for (int i = 0; i < CharacterSelectMenu.instance.characterList.Count; i++) {
            characterList.Add (CharacterSelectMenu.instance.characterList [i]); 
        }
        CharacterSelectMenu.instance.RemoveAllPlayers ();

        MapGenerator.instance.Clean ();

        SceneController.instance.GoToGameOver (characterList);
    }

    private IEnumerator GetAnimationLength () {
        // Read after the first frame ends rather than in Start; until then animationLength stays
        // 0.
        yield return new WaitForEndOfFrame ();
        animationLength = animator.GetCurrentAnimatorStateInfo (0).length;
    }

    private IEnumerator MakeMoreChunksFastDebug () {
        yield return new WaitForEndOfFrame ();
        MapGenerator.instance.DuplicateChunks (2);
    }
}
