using UnityEngine;
using UnityEngine.UI;

// This class manages the health bar features (hearts and abilities).
public class HealthBarInterface : MonoBehaviour
{

	public Sprite activeHeartSprite;
	public Sprite inactiveHeartSprite;
	public Sprite coinMagnetAbilitiy;
	public Sprite doubleJumpAbilitiy;
	public Sprite wallBreakAbilitiy;
	
	[HideInInspector] [SerializeField] float offset; // Part of position arithmetic.
	
	public Image [] heartImage = new Image [6]; // The health images.

	// Ability images are recently added variables compare to the fixed size array above. The accesibility over elements of these arrays is a bit more complex.
	public Image [] oneAbilities = new Image [1]; // For one powerup at the same time.
	public Image [] twoAbilities = new Image [2]; // For two powerups at the same time..
	public Image [] threeAbilities = new Image [3]; // For three powerups at the same time..

	public float safetyDistance = 100f; // Place over this lower screen cendition when the character rushes from it.
	public float playerHeight = 2.8f; // From ankles to top of the head.
	public float heartDistance1 = 45f; // Distance between hearts for only one health.
	public float heartDistance5 = 30f; // Distance between hearts for only five health (max).
	public float parabolaParameter = 0.005f;

	int maxHealth;
	int currentHalth;

	Transform playerTransform;
	Transform cachedTransform;
	Transform interfaceTransform;
	CharacterScript player = null;

	void Awake()
	{
		cachedTransform = transform;
		interfaceTransform = cachedTransform.parent;

		for (int i = 0; i < heartImage.Length; i++)
		{
			if (heartImage[i] == null)
			{
				Debug.LogError("One of the heartImage element is null", gameObject);
			}
		}
		if (activeHeartSprite == null)
		{
			Debug.LogError("activeHeartSprite is null", gameObject);
		}
		if (inactiveHeartSprite == null)
		{
			Debug.LogError("inactiveHeartSprite is null", gameObject);
		}
		if (coinMagnetAbilitiy == null)
		{
			Debug.LogError("coinMagnetAbilitiy is null", gameObject);
		}
		if (doubleJumpAbilitiy == null)
		{
			Debug.LogError("doubleJumpAbilitiy is null", gameObject);
		}
		if (wallBreakAbilitiy == null)
		{
			Debug.LogError("wallBreakAbilitiy is null", gameObject);
		}
	}

	// Use LateUpdate because the camera is moving in the LateUpdate.
	void LateUpdate()
	{
		if (player != null)
		{
			Vector2 playerPosition = CameraScript.instance.ScreenPosition(player.interpolatedPosition + Vector3.up * playerHeight);
			Vector2 newPosition = cachedTransform.position;
			newPosition.x = playerPosition.x;
			
			if (player.immortal)
			{
				// While immortal the bar stays at the fixed height, whatever the character's own
				// height on screen.
				newPosition.y = ((720f - safetyDistance) * interfaceTransform.localScale.y) + offset;
			}
			else
			{
				// The bar never goes below (720 - safetyDistance) scaled by the parent canvas, so
				// it stays readable when the character drops low on screen.
				newPosition.y = Mathf.Max((720f - safetyDistance) * interfaceTransform.localScale.y, playerPosition.y) + offset;
			}
			cachedTransform.position = newPosition;

			// Hearts are only redrawn when health changes, not every frame.
			if (currentHalth != player.health)
			{
				UpdateHearts(player.health);
			}
		}
	}

	// Set max health and deactivate old hearts.
	public void SetMaxHealth(int value)
	{
		maxHealth = value;
		currentHalth = maxHealth;

		// Spacing is interpolated from heartDistance1 at one heart to heartDistance5 at five
		// hearts; with 45 and 30, three hearts give 45 - 15 * 0.5 = 37.5.
		float distance = heartDistance1 + (heartDistance5 - heartDistance1) * ((maxHealth - 1f) / 4f);

		for (int i=0; i<heartImage.Length; i++)
		{
			if (i < maxHealth)
			{
				heartImage[i].enabled = true;
				heartImage[i].sprite = activeHeartSprite;
			} else
			{
				heartImage[i].enabled = false;
			}

			Vector3 targetLocalPosition = heartImage[i].transform.localPosition;
			// Centres the enabled hearts on zero: with 3 hearts at 37.5 apart, x comes out as
			// -37.5, 0 and 37.5.
			targetLocalPosition.x = ((i * distance) - ((maxHealth - 1f) * distance / 2f));
			// Drops each heart by x squared times parabolaParameter, so the row bends into an arc;
			// x = 37.5 gives about -7.
			targetLocalPosition.y = - (targetLocalPosition.x * targetLocalPosition.x) * parabolaParameter;
			heartImage[i].transform.localPosition = targetLocalPosition;
		}
	}

	// Register the player and set max health value.
	public void RegisterPlayer(CharacterScript player)
	{
		if (playerTransform != null)
		{
			Debug.LogWarning("There is an another registered player", gameObject);
		}

		// The warning above does not stop registration; the new player replaces the old one.
		playerTransform = player.containerAnimator.transform;
		SetMaxHealth(player.maxHealth);

		this.player = player;

		// The count picks which of the one, two or three slot icon sets is shown.
		int abilitiesCount = 0;
		if (player.coinMagnet)
			abilitiesCount += 1;
		if (player.doubleJump)
			abilitiesCount += 1;
		if (player.wallBreak)
			abilitiesCount += 1;
		
		EnableAbilitySprites(abilitiesCount);
		SetAbilitySprites(abilitiesCount);
	}

	// Remove the player.
	public void RemovePlayer()
	{
		if (playerTransform == null)
		{
			Debug.LogWarning("There is no registered player", gameObject);
		}
		playerTransform = null;
		player = null;
	}

	// Update the health hearts.
	void UpdateHearts(int newValue)
	{
		// Health above the maximum is clamped, so the loops below never index past the enabled
		// hearts.
		if (newValue > maxHealth)
		{
			newValue = maxHealth;
			Debug.LogWarning("newValue is larger than the maxHealth", gameObject);
		}

		// Only the hearts between the old and new value change sprite; the rest already hold the
		// right one.
		if (newValue > currentHalth)
		{
			for (int i=currentHalth; i<newValue; i++)
			{
				heartImage[i].sprite = activeHeartSprite;
			}
		} else
		{
			for (int i=newValue; i<currentHalth; i++)
			{
				heartImage[i].sprite = inactiveHeartSprite;
			}
		}
		currentHalth = newValue;
	}

	// Activate the abilityImage in accordance with the number of abilities available at one time.
	void EnableAbilitySprites(int abilitiesCount)
	{
		// Exactly one set is enabled and the other two are hidden; a count outside 0 to 3 leaves
		// every image as it was.
		if (abilitiesCount == 0)
		{
			foreach (Image image in oneAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in twoAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in threeAbilities)
			{
				image.enabled = false;
			}
		} 
		else if (abilitiesCount == 1)
		{
			foreach (Image image in oneAbilities)
			{
				image.enabled = true;
			}
			foreach (Image image in twoAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in threeAbilities)
			{
				image.enabled = false;
			}
		} 
		else if (abilitiesCount == 2)
		{
			foreach (Image image in oneAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in twoAbilities)
			{
				image.enabled = true;
			}
			foreach (Image image in threeAbilities)
			{
				image.enabled = false;
			}
		} 
		else if (abilitiesCount == 3)
		{
			foreach (Image image in oneAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in twoAbilities)
			{
				image.enabled = false;
			}
			foreach (Image image in threeAbilities)
			{
				image.enabled = true;
			}
		}
	}

	// Set the abilities help corners.
	void SetAbilitySprites(int abilitiesCount)
	{
		if (abilitiesCount == 1)
		{
			if (player.coinMagnet)
			{
				oneAbilities[0].sprite = coinMagnetAbilitiy;
			} 
			else if (player.doubleJump)
			{
				oneAbilities[0].sprite = doubleJumpAbilitiy;
			}
			if (player.wallBreak)
			{
				oneAbilities[0].sprite = wallBreakAbilitiy;
			}
		} 
		else if (abilitiesCount == 2)
		{
			// Icons fill the slots in a fixed order of coin magnet, double jump, wall break,
			// skipping abilities the player lacks.
			int currentAbility = 0;
			if (player.coinMagnet)
			{
				twoAbilities[currentAbility].sprite = coinMagnetAbilitiy;
				currentAbility += 1;
			}
			if (player.doubleJump)
			{
				twoAbilities[currentAbility].sprite = doubleJumpAbilitiy;
				currentAbility += 1;
			}
			if (player.wallBreak)
			{
				twoAbilities[currentAbility].sprite = wallBreakAbilitiy;
				currentAbility += 1;
			}
		} 
		else if (abilitiesCount == 3)
		{
			int currentAbility = 0;
			if (player.coinMagnet)
			{
				threeAbilities[currentAbility].sprite = coinMagnetAbilitiy;
				currentAbility += 1;
			}
			if (player.doubleJump)
			{
				threeAbilities[currentAbility].sprite = doubleJumpAbilitiy;
				currentAbility += 1;
			}
			if (player.wallBreak)
			{
				threeAbilities[currentAbility].sprite = wallBreakAbilitiy;
				currentAbility += 1;
			}
		}
	}
}
