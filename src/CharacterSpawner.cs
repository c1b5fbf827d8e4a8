using UnityEngine;

public class CharacterSpawner : MonoBehaviour 
{
    
    public Vector3 startCameraPosition;

    /// <summary>
    /// Adds the fraction of a physics step that rendering has run ahead, so origo moves smoothly
    /// between FixedUpdate steps.
    /// </summary>
    public Vector3 origo { get { return cachedTransform.position + startCameraPosition + centerOfMass + Vector3.right * Op.instance.characterSpeed * (Time.time - Time.fixedTime); } }


    public bool gizmosAlwasEnabled = true;
    public float distance = 2.0f;

    private Transform cachedTransform;
    private int amountOfPlayers;
    private int gizmosCharacterPlaceholderAmount = 5;
	private Vector3 startLocalPosition;
    private Vector3 centerOfMass = Vector3.zero;

    void Awake()
    {
        cachedTransform = transform;
        startLocalPosition = cachedTransform.localPosition;
        if (Mathf.Abs(cachedTransform.position.z) > Mathf.Epsilon)
            Debug.LogWarning("position.z is not 0", gameObject);

        Op.instance.RegisterCharacterSpawner(this);
    }

    void Start()
    {
		cachedTransform.localPosition = startLocalPosition;
		CameraScript.instance.SetPosition(cachedTransform.position.x);
    }

    void FixedUpdate()
    {
        // Moves at characterSpeed in physics time, so its motion follows Time.timeScale.
        cachedTransform.position += Vector3.right * Op.instance.characterSpeed * Time.fixedDeltaTime;
    }

    /// <summary>
    /// sets amount of players and calculates <see cref="centerOfMass"/>
    /// </summary>
    /// <param name="amount">amount of players</param>
    public void SetAmountOfPlayers(int amount)
    {
        amountOfPlayers = amount;
		// Resets to the start before the camera is placed, so every run begins at the same spot.
		cachedTransform.localPosition = startLocalPosition;
        // Half the total slot spread. For 4 players at distance 2 this is 3, the middle between
        // slot offsets 0 and 6.
        centerOfMass = Vector3.right * (distance * (amount - 1) / 2.0f);
        
        CameraScript.instance.SetPosition(cachedTransform.position.x);
		CameraScript.instance.LockToSpawner (this);
    }

    /// <summary>
    /// sets a character to the spawner in the
    /// center of the <paramref name="position"/>. the spot
    /// <para/>
    /// sets the character to active and resets values
    /// </summary>
    /// <param name="position">position of the space one is interested in</param>
    public void AddPlayer(int position, CharacterScript character)
    {
        // Only logs; the character is still placed, at a negative offset.
        if (position >= amountOfPlayers)
            Debug.LogError("amountOfPlayers too small", gameObject);
        // Slot 0 is furthest right, at offset distance * (amountOfPlayers - 1), which matches
        // CharacterSelectMenu's placeholders.
        Vector2 pos = (Vector2)cachedTransform.position + Vector2.right * (distance * (amountOfPlayers - 1 - position));

        character.CharacterSelectSelect(pos);
    }

    /// <summary>
    /// removes the player from <paramref name="character"/>
    /// <para/>
    /// sets the character to deactive
    /// </summary>
    /// <param name="character">character</param>
    public void RemovePlayer(CharacterScript character)
    {
        // A null only logs; the next line then throws.
        if (character == null)
            Debug.LogError("RemovePlayer() - character parameter is null", gameObject);
        character.gameObject.SetActive(false);
    }
}
