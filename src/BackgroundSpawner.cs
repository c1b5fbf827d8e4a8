/*
 * Spawns parallax backgrounds from a pool of BackgroundLock objects built from this object's
 * children. Awake caches each child's sprite size and clones it so each name has
 * backgroundMutiplier entries. OnEnable resets the pool and starts SpawnBurst. Every burstTime,
 * SpawnBurst picks the start burst until the start button fires, then a random burst whose
 * difficulty range covers the current difficulty. For each listed name it places a free entry past
 * the camera's right edge at a random depth. Each unique background is spawned by SpawnDelayed
 * after the start button once its spawnTime passes, and hidden on restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSpawner : MonoBehaviour
{
    public float yOffset;
    [Header("")]
    [SerializeField]
    private List<Background> uniqueBackgrounds;

    public Vector2 backgroundIntensityZ = Vector2.up * 50;
    public bool backgroundIntensityInvert = true;
    public float yOffsetByZ = 1;

    [SerializeField]
    private BackgroundBurst startBackgroundBursts;

    [SerializeField]
    private List<BackgroundBurst> backgroundBursts;

    public Transform copiedBackgrounds;

    public int backgroundMutiplier = 10;

    public int debugBackgroundIndex = -1;

    /// <summary>
    /// Pool of originals and copies, searched by object name.
    /// </summary>
    private List<BackgroundLock> backgrounds;
    private List<BackgroundBurst> backgroundBurstsWithMatchingDifficulty;


    /// <summary>
    /// True until the start button handler runs; selects the start burst in SpawnBurst.
    /// </summary>
    private bool startChunks = true;

    /// <summary>
    /// Handlers are stored so OnDestroy removes the same delegates from the static events.
    /// </summary>
    System.EventHandler onStartButton, onRestartGame;

    #region Init
    void Awake()
    {
        backgrounds = new List<BackgroundLock>();
        backgroundBurstsWithMatchingDifficulty = new List<BackgroundBurst>();

        startChunks = true;

        foreach (Transform tr in transform)
        {
            BackgroundLock temp_bgLock = tr.GetComponent<BackgroundLock>();
            if (temp_bgLock != null)
            {
                temp_bgLock.spriteSize = temp_bgLock.GetSize();
                temp_bgLock.gameObject.SetActive(false);
                backgrounds.Add(temp_bgLock);

                //Background copies
                for (int i = 1; i < backgroundMutiplier; i++)
                {
                    BackgroundLock temp_bgLock_copy = Instantiate(temp_bgLock);

                    if (copiedBackgrounds != null)
                        temp_bgLock_copy.transform.parent = copiedBackgrounds;

                    // Instantiate appends "(Clone)" to names; restoring the child's name lets
                    // SpawnBurst match copies by name.
                    temp_bgLock_copy.gameObject.name = tr.name;
                    temp_bgLock_copy.spriteSize = temp_bgLock.spriteSize;
                    backgrounds.Add(temp_bgLock_copy);
                }
            }
        }
    }

    void Start()
    {
        foreach (Background bg in uniqueBackgrounds)
        {
            bg.background.gameObject.SetActive(false);
        }

        CharacterSelectMenu.onStartButton += onStartButton = delegate (object sender, System.EventArgs e) {
            foreach (Background bg in uniqueBackgrounds)
                StartCoroutine(SpawnDelayed(bg));
            startChunks = false;
        };

        SceneController.onRestartGame += onRestartGame = delegate (object sender, System.EventArgs e) {
            foreach (Background bg in uniqueBackgrounds)
            {
                bg.background.used = false;
                bg.background.gameObject.SetActive(false);
            }
        };
    }

    void OnDestroy()
    {
        CharacterSelectMenu.onStartButton -= onStartButton;
        SceneController.onRestartGame -= onRestartGame;
    }
    #endregion

    void OnEnable()
    {
        startChunks = true;

        foreach (BackgroundLock bl in backgrounds)
        {
            bl.used = false;
            bl.gameObject.SetActive(false);
        }
        StartCoroutine(SpawnBurst());
    }

    public void BackToThePool(BackgroundLock bgLock)
    {
        bgLock.gameObject.SetActive(false);
    }

    private IEnumerator SpawnBurst()
    {
        yield return new WaitForEndOfFrame();
        // The loop ends once this object is no longer active in the hierarchy.
        while (gameObject.activeInHierarchy)
        {
            BackgroundBurst burst;
            if (startChunks)
            {
                burst = startBackgroundBursts;
            }
            else
            {
                backgroundBurstsWithMatchingDifficulty.Clear();
                for (int i = 0; i < backgroundBursts.Count; i++)
                {
                    BackgroundBurst bb = backgroundBursts[i];
                    // Ranges are percentages divided by 100, so a burst set to 20..60 matches
                    // difficulty 0.2 through 0.6 inclusive.
                    if (Op.instance.difficulty >= bb.minimumDifficulty / 100 && Op.instance.difficulty <= bb.maximumDifficulty / 100)
                        backgroundBurstsWithMatchingDifficulty.Add(bb);
                    else
                    if (bb.minimumDifficulty >= bb.maximumDifficulty - 1)
                        Debug.LogError("minimumDifficulty is larger than maximumDifficulty (" + i + ")", gameObject);
                }

                // With no match, the start burst is used again.
                if (backgroundBurstsWithMatchingDifficulty.Count == 0)
                {
                    Debug.LogWarning("There is no valid burst at " + Op.instance.difficulty + " difficulty", gameObject);
                    burst = startBackgroundBursts;
                }
                else
                    burst = backgroundBurstsWithMatchingDifficulty[Random.Range(0, backgroundBurstsWithMatchingDifficulty.Count)];
            }

            foreach (string bglockName in burst.backgrounds)
            {
                bool finded = false;
                int i = 0;
                // Takes the first unused entry with exactly this name; a name listed twice in a
                // burst takes two entries.
                while (finded == false && i < backgrounds.Count)
                {
                    if (backgrounds[i].name.Equals(bglockName) && backgrounds[i].used == false)
                    {
                        finded = true;
                        float z = Random.Range(backgrounds[i].minimumZ, backgrounds[i].maximumZ);

                        float imageX = backgrounds[i].spriteSize.x;

                        float cameraZ = CameraScript.instance.cachedTransform.position.z;
                        // Half of cameraSize.x scaled by depth: camera z -10, width 20 and z 30
                        // give 10 * 40 / 10 = 40.
                        float cameraRightX = CameraScript.instance.cameraSize.x / 2 * ((z - cameraZ) / -cameraZ);

                        // Places the sprite's left edge 5 units beyond the visible right edge.
                        float extraX = cameraRightX + imageX / 2 + 5;

                        Vector3 cameraPos = CameraScript.instance.cachedTransform.position;

                        Vector3 tmp;

                        tmp.x = cameraPos.x + extraX;
                        // Same depth drop as BackgroundLock.LateUpdate applies.
                        tmp.y = cameraPos.y - yOffsetByZ * (z - cameraZ);
                        tmp.z = z;

                        backgrounds[i].transform.position = tmp;

                        // Maps z linearly from backgroundIntensityZ.x..y to 0..1 and clamps; with
                        // the default 0..50, z 20 gives 0.4, or 0.6 when inverted.
                        backgrounds[i].intensity = (z - backgroundIntensityZ.x) / (backgroundIntensityZ.y - backgroundIntensityZ.x);
                        if (backgrounds[i].intensity < 0)
                            backgrounds[i].intensity = 0;
                        if (backgrounds[i].intensity > 1)
                            backgrounds[i].intensity = 1;

                        if (backgroundIntensityInvert)
                            backgrounds[i].intensity = 1 - backgrounds[i].intensity;

                        // Random delay up to burstTime spreads the burst's spawns across the
                        // interval; Init then adds its rightward shift.
                        StartCoroutine(backgrounds[i].Init(true, this, Random.Range(0, burst.burstTime)));
                    }
                    i++;
                }

                if (!finded)
                {
                    Debug.LogWarning("not enough " + bglockName + " background");
                }
            }
            // The next burst starts after burstTime, independent of the random delays inside it.
            yield return new WaitForSeconds(burst.burstTime);
        }
    }

    /// <summary>
    /// Unlike bursts, sizes are re-measured here, the sprite touches the view edge without the
    /// 5-unit margin, y takes no depth drop, and Init gets poolable false, so TurnOff only
    /// deactivates it.
    /// </summary>
    private IEnumerator SpawnDelayed(Background bg)
    {
        //delay before spawning
        yield return new WaitForSeconds(bg.spawnTime);

        float z = Random.Range(bg.background.minimumZ, bg.background.maximumZ);
        bg.background.spriteSize = bg.background.GetSize();
        float halfImageX = bg.background.spriteSize.x / 2;

        float cameraZ = CameraScript.instance.cachedTransform.position.z;
        float cameraRightX = (CameraScript.instance.cameraSize.x / 2) / -cameraZ * (z - cameraZ);

        Vector3 cameraPos = CameraScript.instance.cachedTransform.position;

        Vector3 tmp;

        tmp.x = cameraPos.x + cameraRightX + halfImageX;
        tmp.y = cameraPos.y;
        tmp.z = z;

        bg.background.cachedTransform.position = tmp;

        bg.background.intensity = (z - backgroundIntensityZ.x) / (backgroundIntensityZ.y - backgroundIntensityZ.x);
        if (bg.background.intensity < 0)
            bg.background.intensity = 0;
        if (bg.background.intensity > 1)
            bg.background.intensity = 1;

        if (backgroundIntensityInvert)
            bg.background.intensity = 1 - bg.background.intensity;

        // Only warns; the background is still repositioned and reused.
        if (bg.background.gameObject.activeSelf)
            Debug.LogWarning("BackgroundLock is alredy used", bg.background.gameObject);

        bg.background.gameObject.SetActive(true);
        StartCoroutine(bg.background.Init(false));
    }

    [System.Serializable]
    private struct Background
    {
        public BackgroundLock background;
    
        public float spawnTime;
    }


    [System.Serializable]
    private struct BackgroundBurst
    {
        public List<string> backgrounds;

        public float burstTime;

        /// <summary>
        /// Percentages, compared after division by 100.
        /// </summary>
        [Range(0, 100)]
        public float minimumDifficulty;

        [Range(0, 100)]
        public float maximumDifficulty;
    }
}
