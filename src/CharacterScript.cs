/*
 * Drives one runner character on a grid map. FixedUpdate moves it right at
 * Op.instance.characterSpeed and applies gravity scaled to the current jump arc. It then probes
 * MapGenerator cells below, above and ahead of the collider to land, stop, break blocks or take
 * damage. Update turns touches, the mouse and a per-character key into Jump calls, and buffers
 * presses made in the air so they fire on landing. LateUpdate interpolates between the last two
 * physics positions for drawing. Init must run before the first physics step, because it caches
 * the transform, collider, animators and ground offset that every other method reads.
 */
using System;
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// The character's sprites sit under a separate container transform, so the drawn position can be
/// smoothed without moving the physics transform.
/// </summary>
public class CharacterScript : MonoBehaviour {
	public enum FloorType {
		candy,
		ice,
		snow,
	}
	
	[Header("Special Abilities")]
	public bool doubleJump = false;
	public SpriteRenderer doubleJumpFx;
	public bool wallBreak = false;
	public ParticleSystem wallBreakParticles;
	public bool coinMagnet = false;
	
	[Header("")]
	public kkey charKey;
	public Animator containerAnimator;
	public ParticleSystem extraParticle;
	[HideInInspector]
	public float vericalSpeedMultiplier = 1f;
	/// <summary>
	/// Size and offset of the rectangle, around the character's position, that a touch or click
	/// must hit to count as a jump press.
	/// </summary>
	public Vector2 touchSurfaceSize = Vector2.one;
	public Vector2 touchSurfaceOffset = Vector2.zero;
	public int maxHealth = 5;
	public float repairTimePerLife = 10f;
	public Vector2 jumpDistance = Vector2.one;
	/// <summary>
	/// Used for every double jump in place of the caller's distance; Jump adjusts its y so the
	/// landing height snaps to a half unit.
	/// </summary>
	public Vector2 doubleJumpDistance = Vector2.right * 4f + Vector2.up * 2.45f;
	public float doubleJumpFxScale = 1f;
	[HideInInspector]
	public FloorType floorType = FloorType.snow;
	public float wallBreakCheckDistance = 4f;
	public float coinMagnetOrigoOffset = 1f;
	
	/// <summary>
	/// Vertical speed in units per physics step, set on each jump before the arc scaling in
	/// FixedUpdate is applied.
	/// </summary>
	private float jumpForce = .24f;
	private float gravityForce = .2f;
	/// <summary>
	/// Reference arc: ratios against actualJumpDistance scale gravity, vertical speed and animator
	/// speed. An x of 5.1 gives a ratio of 1; an x of 10.2 halves gravity, so the arc lasts twice
	/// as long and, at constant horizontal speed, covers twice the distance.
	/// </summary>
	private Vector2 defaultJumpDistance = (Vector2.right * 5.1f) + (Vector2.up * 2.6f);
	/// <summary>
	/// Length of the press buffer: a press in the air within this many seconds of landing becomes a
	/// jump on landing.
	/// </summary>
	private float canJumpBeforeLandingTime = .25f;
	/// <summary>
	/// Serves two timers: how long the ground jump survives after walking off an edge (CanNotJump),
	/// and the minimum gap after a ground jump before a double jump is accepted (Jump).
	/// </summary>
	private float canJumpAfterFallingTime = .3f;
	/// <summary>
	/// Negative infinity means no buffered press; only values above Epsilon count.
	/// </summary>
	private float canJumpBeforeLandingCountdown = float.NegativeInfinity;
	
	
	private CharacterSoundHandler characterSoundHandler;
	
	private Vector3 doubleJumpFxStartLocalPosition;
	private Transform doubleJumpFxTransform;
	private float doubleJumpFxAngle;
	private float doubleJumpFxAlpha;
	private Transform containerTransform;
	private bool canDoubleJump;
	private float lastJumpTime;
	
	private Vector2 speed = Vector2.zero;
	
	/// <summary>
	/// Set when the jump input is let go in the air; Jump demands it for a double jump, so a held
	/// finger or button cannot fire both jumps.
	/// </summary>
	private bool jumpTouchReleased = false;
	public int health { get; private set; }
	private BoxCollider2D boxCollider;
	public Transform cachedTransform { get; private set; }
	public Vector3 interpolatedPosition { get; private set; }
	public bool immortal { get; private set; }
	private float immortalTime = 1f;
	private Color colorImmortal;
	private Animator animator;
	public SpriteRenderer[] spriteRenderers { get; private set; }
	/// <summary>
	/// Vertical offset of the collider's bottom edge from the transform, computed in Init and used
	/// as the base height of all sensors.
	/// </summary>
	private float groundCheckDistance;
	private bool fallingFromEdge = false;
	private Vector2 tmp;
	/// <summary>
	/// Where the character will be after this physics step; the ground and ceiling checks rewrite
	/// it before FixedUpdate commits it to the transform.
	/// </summary>
	private Vector2 nextPosition;
	bool canJump = true;
	public bool jumped { get; private set; }
	private bool touchEnabled = false;
	private Vector2 reSpawnPosition;
	private int prevJumpTouchId = -1;
	
	/// <summary>
	/// Setting this also sets the body animator's speed to defaultJumpDistance.x / value.x, so the
	/// jump animation lasts as long as the arc; value.x must be non-zero.
	/// </summary>
	private Vector2 actualJumpDistance {
		get {
			return _actualJumpDistance;
		}
		set {
			_actualJumpDistance = value;
			animator.speed = defaultJumpDistance.x / value.x;
		}
	}
	private Vector2 _actualJumpDistance;
	
	/// <summary>
	/// Passed back into GetChunkIndex as a starting hint and used for every MapGenerator lookup in
	/// the step.
	/// </summary>
	private int chunkIndexCache;
	
	private Vector2 correctedSpeed = Vector2.zero;
	
	/// <summary>
	/// Routes marked temporaryDisabled while the character waits to respawn on them; FixedUpdate
	/// re-enables them on arrival.
	/// </summary>
	private Route reSpawnRoute, reSpawnRoute2;
	
	bool nearToBreakable = false;
	
	/// <summary>
	/// Position before the last physics step and the step taken, read by LateUpdate to interpolate.
	/// </summary>
	private Vector2 prevPosition, diffPosition;
	
	/// <summary>
	/// Chunk-crossing bookkeeping for the analytics report in FixedUpdate; diedInThisChunk is set
	/// by Damage and cleared on each chunk change.
	/// </summary>
	private int lastChunkIndex;
	private bool diedInThisChunk = false;
	
	private bool grounded;
	
	private Transform[] allContainerChild;
	
	private float jumpAnimationSpeed, defaultJumpAnimationSpeed;
	
	/// <summary>
	/// Caches components and resets the state that FixedUpdate and the checks rely on. Missing
	/// parts are only logged, so execution carries on to the lines that use them.
	/// </summary>
	public void Init() {
		cachedTransform = transform;
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		boxCollider = GetComponentInChildren<BoxCollider2D>();
		animator = GetComponentInChildren<Animator>();
		characterSoundHandler = GetComponent<CharacterSoundHandler>();
		if(spriteRenderers.Length == 0) {
			Debug.LogError("SpriteRenderer is missing from the children", gameObject);
		}
		if(boxCollider == null) {
			Debug.LogError("BoxCollider2D is missing", gameObject);
		}
		if(animator == null) {
			Debug.LogError("Animator is missing", gameObject);
		}
		if(containerAnimator == null) {
			Debug.LogError("containerAnimator is null", gameObject);
		}
		containerTransform = containerAnimator.transform;
		if(doubleJump) {
			if(doubleJumpFx != null) {
				doubleJumpFx.gameObject.SetActive(true);
				doubleJumpFxTransform = doubleJumpFx.transform;
				doubleJumpFxStartLocalPosition = doubleJumpFxTransform.localPosition;
			} else {
				Debug.LogWarning("doubleJump is enabled but doubleJumpFx is missing", gameObject);
			}
		}
		immortal = false;
		nextPosition = cachedTransform.position;
		// Opaque black, applied to every sprite by Damage while the character waits to respawn.
		colorImmortal = new Color(0, 0, 0, 1);
		// Bottom of the box relative to the transform: an offset.y of 0.5 with size.y 1 gives 0,
		// and an offset of 0 gives -0.5.
		groundCheckDistance = boxCollider.offset.y - (boxCollider.size.y / 2f);
		jumped = false;
	}
	
	/// <summary>
	/// Starts the particle system once with emission off, so later code can switch the trail on and
	/// off through enableEmission alone.
	/// </summary>
	void Start() {
		if(wallBreakParticles != null) {
			if(wallBreakParticles.playOnAwake) { Debug.LogWarning("wallBreakParticles.playOnAwake is true", gameObject);}
			wallBreakParticles.Play();
			wallBreakParticles.enableEmission = false;
		}
		if(extraParticle != null && extraParticle.playOnAwake) { Debug.LogWarning("extraParticle.playOnAwake is true", extraParticle.gameObject);}
		
	}
	
	void OnEnable() {
		if(containerAnimator != null) {
			containerAnimator.SetBool("menu", false);
		}
		if(extraParticle != null) {
			extraParticle.Play();
			extraParticle.enableEmission = true;
		}
	}
	
	/// <summary>
	/// Each step computes the next position, resolves collisions against map cells (or waits out a
	/// respawn), reports chunk changes, then commits the position.
	/// </summary>
	void FixedUpdate() {
		speed.x = Op.instance.characterSpeed * Time.fixedDeltaTime;
		// Gravity is skipped while immortal, so after Damage zeroes speed.y the character slides
		// level toward the respawn point.
		if(!immortal) { speed.y -= gravityForce * Time.fixedDeltaTime * (defaultJumpDistance.x / actualJumpDistance.x);}
		// Vertical speed is stretched by both arc ratios. For doubleJumpDistance (4, 2.45): 5.1/4
		// = 1.275 times 2.45/2.6 ≈ 0.942 gives about 1.2.
		correctedSpeed = Vector2.right * speed.x + Vector2.up * speed.y * vericalSpeedMultiplier * (defaultJumpDistance.x / actualJumpDistance.x) * (actualJumpDistance.y / defaultJumpDistance.y);
		nextPosition = (Vector2)cachedTransform.position + correctedSpeed;
		
		// The chunk is chosen from the collider's left edge.
		chunkIndexCache = MapGenerator.instance.GetChunkIndex(cachedTransform.position.x - (boxCollider.size.x / 2f), chunkIndexCache);
		if(!immortal) {
			// Falling or level steps test the floor; rising steps test the ceiling.
			if(speed.y< Mathf.Epsilon) { //südemagasságban
				GroundCheck();
				
				//meghal ha leesik
				if(cachedTransform.position.y < CameraScript.instance.cachedTransform.position.y - (CameraScript.instance.cameraSize.y / 2f) - 6f && !immortal) {
					AnalyticsControl.FallDie();
					Damage(true);
				}
			} else { //ugrál
				CeilCheck();
			}
			// The wall in front is tested on every mortal step, whether rising or falling.
			WallCheck();
			if(containerAnimator.enabled) { containerAnimator.SetFloat("verticalSpeed", correctedSpeed.y); }
			if(wallBreak) {
				CheckNearWallBreak();
			}
		} else {
			// Respawn ends once the level slide reaches the respawn x; the character is snapped to
			// its height and the grounded, jump and collider state is restored.
			if(cachedTransform.position.x >= reSpawnPosition.x) {
				Vector3 tmpVector3 = cachedTransform.position;
				tmpVector3.y = reSpawnPosition.y;
				cachedTransform.position = tmpVector3;
				
				prevPosition = cachedTransform.position;
				tmpVector3 = nextPosition;
				tmpVector3.y = reSpawnPosition.y;
				nextPosition = tmpVector3;
				
				if(reSpawnRoute != null) { reSpawnRoute.temporaryDisabled = false; }
				if(reSpawnRoute2 != null) { reSpawnRoute2.temporaryDisabled = false; }
				
				
				immortal = false;
				
				containerAnimator.SetBool("menu", false);
				
				containerAnimator.SetBool("grounded", true);
				containerAnimator.SetBool("trampoline", false);
				containerAnimator.SetFloat("verticalSpeed", 0);
				speed.y = 0f;
				animator.SetBool("jump", false);
				
				boxCollider.enabled = true;
				canJump = true;
				// Restores normal gravity scaling and animator speed after whatever arc the
				// character died in.
				actualJumpDistance = defaultJumpDistance;
				grounded = true;
				fallingFromEdge = false;
				
				if(extraParticle != null) { extraParticle.enableEmission = true; }
				foreach(SpriteRenderer spriteRenderer in spriteRenderers) {
					spriteRenderer.color = Color.white;
					spriteRenderer.sortingLayerName = "player";
				}
			}
		}
		
		// On entering a new chunk, the chunk just left is reported, unless it is a filler or start
		// chunk; the flag is true when no damage happened there.
		if(chunkIndexCache != lastChunkIndex) {
			Chunk chunkLower = MapGenerator.instance.generatedChunks[lastChunkIndex];
			if(!chunkLower.CompareTag("FillerChunk") && !chunkLower.CompareTag("StartChunk")) {
				AnalyticsControl.ChunkPassed(MapGenerator.instance.generatedChunks[lastChunkIndex].id, !diedInThisChunk);
			}
			diedInThisChunk = false;
		}
		lastChunkIndex = chunkIndexCache;
		
		// diffPosition becomes exactly this step's movement, which LateUpdate spreads across the
		// frames until the next step.
		prevPosition = cachedTransform.position;
		diffPosition = nextPosition - prevPosition;
		
		cachedTransform.position = nextPosition;
	}
	
	void Update() {
		// Input is ignored while paused (timeScale 0) and until TouchEnable has been called.
		if(Time.timeScale > Mathf.Epsilon && touchEnabled) {
			
			// Counted in unscaled time; once the buffer falls to Epsilon or below, landing ignores
			// it.
			if(canJumpBeforeLandingCountdown > Mathf.Epsilon) { canJumpBeforeLandingCountdown -= Time.unscaledDeltaTime; }
			
			Touch[] touches = Input.touches;
			foreach (Touch touch in touches) {
				// A held finger reports Stationary or Moved every frame and keeps calling Jump;
				// Jump's own guards stop the repeats.
				if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
					if(Op.RectangleInnerPoint((Vector2)cachedTransform.position + touchSurfaceOffset, touchSurfaceSize, CameraScript.instance.WorldPosition(touch.position))) {
						if(canJump || canDoubleJump) {
							Jump(jumpDistance);
						} else {
							// Arms the landing buffer when no jump is available right now.
							canJumpBeforeLandingCountdown = canJumpBeforeLandingTime;
						}
						// Remembers the finger, so only its release counts toward a double jump.
						prevJumpTouchId = touch.fingerId;
					}
				} else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					if(touch.fingerId == prevJumpTouchId && !canJump) { jumpTouchReleased = true; }
				}
			}
			
			// The mouse only counts when no touches exist.
			if((Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)) && touches.Length == 0) {
				if(Op.RectangleInnerPoint((Vector2)cachedTransform.position + touchSurfaceOffset, touchSurfaceSize, CameraScript.instance.WorldPosition(Input.mousePosition))) {
					if(canJump || canDoubleJump) {
						Jump(jumpDistance);
					} else {
						canJumpBeforeLandingCountdown = canJumpBeforeLandingTime;
					}
				}
			} else if(touches.Length == 0) {
				// With no mouse button held and no touches, this counts as a release in the air.
				if(!canJump) { jumpTouchReleased = true; }
			}
			
			//pc
			KeyCode pcKey = KeyCode.Space;
			// charKey only has four values, each mapped here, so Space remains only for a value
			// outside them.
			if(charKey == kkey.Q) {
				pcKey = KeyCode.Q;
			} else if(charKey == kkey.W) {
				pcKey = KeyCode.W;
			} else if(charKey == kkey.E) {
				pcKey = KeyCode.E;
			} else if(charKey == kkey.R) {
				pcKey = KeyCode.R;
			}
			if(Input.GetKeyDown(pcKey)) {
				if(canJump || canDoubleJump) {
					Jump(jumpDistance);
				} else {
					canJumpBeforeLandingCountdown = canJumpBeforeLandingTime;
				}
			}
		}
	}
	
	void LateUpdate() {
		// Fraction of the physics step already elapsed: with fixedDeltaTime 0.02 and Time.time
		// 0.01 past fixedTime, half of diffPosition is added. The sprites are drawn half a unit
		// below the transform.
		interpolatedPosition = prevPosition - (Vector2.up * 0.5f) + (diffPosition * ((Time.time - Time.fixedTime) / Time.fixedDeltaTime));
		
		if(!immortal) {
			containerTransform.position = interpolatedPosition;
		} else {
			// While waiting to respawn, the visuals stay parked at the respawn point.
			containerTransform.position = reSpawnPosition - (Vector2.up * 0.6f);
		}
		
		// animate globe
		if(doubleJump) {
			if(canDoubleJump && !immortal) {
				// Eases alpha toward 1, or toward -0.3 when no double jump is available. Aiming
				// below zero lets the clamped alpha reach 0 in finite time. At 60 fps each frame
				// closes about 6.7% of the gap.
				doubleJumpFxAlpha += ((1f - doubleJumpFxAlpha) * Time.deltaTime * 4f);
			} else {
				doubleJumpFxAlpha += ((-.3f - doubleJumpFxAlpha) * Time.deltaTime * 4f);
			}
			float tmpAlpha = Mathf.Max(0f, doubleJumpFxAlpha);
			doubleJumpFxTransform.position = interpolatedPosition + (Vector3.up * 0.5f) + doubleJumpFxStartLocalPosition;
			// Spins the globe at 90 degrees per second.
			doubleJumpFxAngle += Time.deltaTime * 90f;
			doubleJumpFxTransform.eulerAngles = new Vector3(doubleJumpFxTransform.eulerAngles.x, doubleJumpFxTransform.eulerAngles.y, doubleJumpFxAngle);
			// Full alpha gives scale 1.8 and zero alpha gives 2.8, both times doubleJumpFxScale,
			// so the globe swells as it fades.
			doubleJumpFxTransform.localScale = Vector3.one * (1.8f + (1f - tmpAlpha)) * doubleJumpFxScale;
			Color tmpColor = doubleJumpFx.color;
			tmpColor.a = tmpAlpha;
			doubleJumpFx.color = tmpColor;
		}
	}
	
	/// <summary>
	/// Places the character at a start point with grounded, mortal, visible state. Input stays off
	/// until TouchEnable. Health comes from the saved value when a MenuManager exists, otherwise
	/// from maxHealth.
	/// </summary>
	public void CharacterSelectSelect(Vector2 position) {
		touchEnabled = false;
		
		cachedTransform.position = position;
		cachedTransform.localScale = Vector3.one;
		containerTransform.localScale = Vector3.one;
		
		// Chunk lookup restarts from hint 0, since the new position may be anywhere.
		chunkIndexCache = MapGenerator.instance.GetChunkIndex(cachedTransform.position.x - (boxCollider.size.x / 2f), 0);
		lastChunkIndex = chunkIndexCache;
		nextPosition = cachedTransform.position;
		
		prevPosition = nextPosition;
		diffPosition = Vector2.zero;
		
		gameObject.SetActive(true);
		grounded = true;
		canJump = true;
		fallingFromEdge = false;
		
		immortal = false;
		animator.enabled = true;
		animator.SetBool("jump", false);
		containerAnimator.enabled = true;
		containerAnimator.SetBool("menu", false);
		containerAnimator.SetBool("grounded", true);
		containerAnimator.SetFloat("verticalSpeed", Mathf.Epsilon);
		containerAnimator.SetBool("trampoline", false);
		boxCollider.enabled = true;
		actualJumpDistance = defaultJumpDistance;
		
		
		foreach(SpriteRenderer spriteRenderer in spriteRenderers) {
			spriteRenderer.color = Color.white;
			spriteRenderer.sortingLayerName = "player";
		}
		
		if(MenuManager.instance != null) {
			health = AppControl.GetCharacterHealth(gameObject.name);
		} else {
			health = maxHealth;
		}
	}
	
	public void CharacterSelectRemove() {
		Debug.Log(gameObject.name + " removed", gameObject);
	}
	
	public void TouchEnable() {
		touchEnabled = true;
		if(doubleJumpFx != null && doubleJump) {
			doubleJumpFx.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// A ground jump needs canJump. A double jump also needs canDoubleJump, at least
	/// canJumpAfterFallingTime since the last ground jump, and a release since then. The distance
	/// argument only applies to ground jumps.
	/// </summary>
	public void Jump(Vector2 distance, bool fromTrampoline = false) {
		if(canJump || (canDoubleJump && Time.fixedTime > lastJumpTime + canJumpAfterFallingTime && jumpTouchReleased)) {
			if(canDoubleJump) {
				animator.SetTrigger("doubleJump");
				containerAnimator.SetTrigger("doubleJump");
				Vector2 tmpVector2 = doubleJumpDistance;
				// Example: at y 3.3, Round(6.6)/2 = 3.5, so 0.2 is added and the double jump's y
				// distance becomes 2.65.
				tmpVector2.y += Mathf.Round(cachedTransform.position.y * 2f) / 2f - cachedTransform.position.y;
				actualJumpDistance = tmpVector2;
				if(characterSoundHandler != null) { characterSoundHandler.PlayDoubleJumpSound(); }
			} else {
				animator.SetBool("jump", true);
				if(characterSoundHandler != null) { characterSoundHandler.StopFootstepSound(); }
				if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
				// Only ground and trampoline jumps set this, so the double-jump delay is measured
				// from them.
				lastJumpTime = Time.fixedTime;
				Vector2 tmpVector2 = distance;
				// Example: at x 7.3, Round(14.6)/2 = 7.5, so 0.2 + 0.1 is added to the arc length,
				// shifting the landing in line with the half-unit grid.
				tmpVector2.x += .1f + Mathf.Round(cachedTransform.position.x * 2f) / 2f - cachedTransform.position.x;
				actualJumpDistance = tmpVector2;
				if(characterSoundHandler != null && !fromTrampoline) { characterSoundHandler.PlayJumpSound(); }
			}
			containerAnimator.SetBool("grounded", false);
			if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
			jumpTouchReleased = false;
			fallingFromEdge = false;
			speed.y = jumpForce;
			// Only a jump made while canJump holds grants the second jump, and only with the
			// doubleJump ability; a double jump clears it.
			if(canJump && doubleJump) {
				canDoubleJump = true;
			} else {
				canDoubleJump = false;
			}
			canJump = false;
			grounded = false;
			jumped = true;
		}
	}
	
	/// <summary>
	/// While grounded, scans columns in front of the collider's right edge from
	/// wallBreakCheckDistance back to 0 in steps of one, at heights 0 and 1. It stops at the first
	/// active Breakable. With a distance of 4 the columns are 4, 3, 2, 1 and 0.
	/// </summary>
	void CheckNearWallBreak() {
		if(!grounded) {
			if(nearToBreakable) {
				containerAnimator.SetBool("nearToBreakable", false);
				nearToBreakable = false;
			}
		} else {
			float tmpWallBreakCheckDistance = wallBreakCheckDistance;
			bool breakableFound = false;
			do {
				for(int i = 0; i < 2; i++) { 
					Vector2 wallBreakFromPosition = nextPosition + (Vector2.up * i) + (Vector2.right * ((boxCollider.size.x / 2f) + tmpWallBreakCheckDistance));
					GameObject tmpObject = MapGenerator.instance.GetObject(wallBreakFromPosition, chunkIndexCache);
					Op.instance.AddDrawPoint(wallBreakFromPosition);
					if(tmpObject != null) {
						if(tmpObject.tag == "Breakable") {
							Breakable breakable = tmpObject.GetComponent<Breakable>();
							if(breakable.active) {
								breakableFound = true;
								if(!nearToBreakable) {
									containerAnimator.SetBool("nearToBreakable", true);
									nearToBreakable = true;
								}
							}
						}
					}
				}
				tmpWallBreakCheckDistance -= 1f;
			} while(tmpWallBreakCheckDistance > -1 + Mathf.Epsilon && !breakableFound);
			if(!breakableFound && nearToBreakable) {
				containerAnimator.SetBool("nearToBreakable", false);
				nearToBreakable = false;
			}
		}
	}
	
	/// <summary>
	/// A fall death costs no health. With health left, the character is blackened, loses its
	/// collider and vertical speed, and becomes immortal until FixedUpdate brings it to a route
	/// ahead. At zero health the game ends.
	/// </summary>
	void Damage(bool fallDie = false) {
		diedInThisChunk = true;
		if(!fallDie) { health--; }
		grounded = true;
		if(health >= 1) {
			foreach(SpriteRenderer spriteRenderer in spriteRenderers) {
				spriteRenderer.color = colorImmortal;
				spriteRenderer.sortingLayerName = "playerDied";
			}
			tmp = speed;
			tmp.y = 0f;
			speed = tmp;
			containerAnimator.SetBool("menu", true);
			containerAnimator.SetBool("idleActive", false);
			containerAnimator.SetTrigger("die");
			boxCollider.enabled = false;
			reSpawnPosition = FindRespawnPosition();
			immortal = true;
			if(characterSoundHandler != null) { characterSoundHandler.PlayDamageSound(); }
			if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
			if(extraParticle != null) { extraParticle.enableEmission = false; }
		} else {
			
			health = 0;
			Op.instance.GameOver(containerTransform.position + Vector3.up);
		}
	}
	
	/// <summary>
	/// Probes two points at the collider's bottom: the right edge first (tmpIntPosition 1), then
	/// the centre (0). It stops after a probe that hits an enemy or resolves a contact. Landings
	/// zero vertical speed and snap y to a whole unit. If no probe supported a grounded character,
	/// it starts falling from the edge.
	/// </summary>
	void GroundCheck() {
		int tmpIntPosition = 1;
		bool nextSensor = true;
		
		bool correctedPosition = false;
		
		do {
			// With size.x 1 the right probe is 0.5 ahead of the transform and the centre probe is
			// on it.
			Vector2 origo = nextPosition + Vector2.up * groundCheckDistance + Vector2.right * tmpIntPosition * boxCollider.size.x / 2f;

			GameObject tmpObject = MapGenerator.instance.GetObject(origo, chunkIndexCache);
			if(tmpObject != null) {
				if(tmpObject.tag == "Enemy") {
					nextSensor = false;
					if(!immortal) {Damage();}
				} else if (tmpObject.CompareTag("Ground_Snow") || tmpObject.CompareTag("Ground_Ice")) {
					if(tmpObject.CompareTag("Ground_Snow")) {
						floorType = FloorType.snow;
					} else if(tmpObject.CompareTag("Ground_Ice")) {
						floorType = FloorType.ice;
					}
					if(wallBreakParticles != null && !immortal) { 
						wallBreakParticles.enableEmission = true;
					}
					// The landing bookkeeping runs only on the first contact, not on every step
					// spent standing.
					if(!grounded) {
						animator.SetFloat("landingSpeed", correctedSpeed.y);
						animator.SetBool("jump", false);
						containerAnimator.SetBool("grounded", true);
						containerAnimator.SetBool("trampoline", false);
						
						canJump = true;
						canDoubleJump = false;
						actualJumpDistance = defaultJumpDistance;
						grounded = true;
						
						// A press buffered in the last canJumpBeforeLandingTime seconds becomes a
						// jump once this frame ends.
						if(canJumpBeforeLandingCountdown > Mathf.Epsilon) {
							canJumpBeforeLandingCountdown = float.NegativeInfinity;
							StartCoroutine(JumpTimerAssist());
						}
						
						if(characterSoundHandler != null) { characterSoundHandler.PlayJumpLandingSound();}
					}
					nextSensor = false;
					tmp = speed;
					tmp.y = 0f;
					speed = tmp;
					tmp = nextPosition;
					// Floors occupy whole rows, so rounding places the character on top of the
					// cell.
					tmp.y = Mathf.Round(nextPosition.y);
					nextPosition = tmp;
					correctedPosition = true;
					fallingFromEdge = false;
					
				} else if(tmpObject.tag == "Trampoline") {
					// From the air, a trampoline triggers only if the feet were already at least
					// one row above its cell (feet at 3.0 against a probe at 1.8, rounding to 2,
					// passes). While grounded, only the centre probe triggers it.
					if((!grounded && Mathf.RoundToInt(cachedTransform.position.y + groundCheckDistance) >= Mathf.RoundToInt(origo.y) + 1) || (grounded && tmpIntPosition == 0)) {
						
						nextSensor = false;
						fallingFromEdge = false;
						tmp = nextPosition;
						tmp.y = Mathf.Round(nextPosition.y);
						nextPosition = tmp;
						
						containerAnimator.SetBool("trampoline", true);
						if(!grounded) { animator.SetTrigger("trampoline"); }
						
						Trampoline trampoline = tmpObject.GetComponent<Trampoline>();
						trampoline.Impact();
						canJump = true;
						canDoubleJump = false;
						// canJump is forced true so Jump passes its guard and grants a fresh
						// double jump; fromTrampoline suppresses the jump sound.
						Jump(trampoline.jumpDistance, true);
						
					}
				} else if(tmpObject.tag == "OneWayGround_Candy" && speed.y < Mathf.Epsilon && tmpIntPosition == 0) { 
					//egyirányú szilárdtest
					if((!grounded && Mathf.RoundToInt(cachedTransform.position.y + groundCheckDistance) >= Mathf.RoundToInt(origo.y) + 1) || grounded) {
						// One-way platforms catch the character only if its feet were at least a
						// row above them, so rising through from below is never blocked.
						if(tmpObject.tag == "OneWayGround_Candy") {
							floorType = FloorType.candy;
						}
						if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
						
						if(!grounded) {
							animator.SetFloat("landingSpeed", speed.y);
							animator.SetBool("jump", false);
							containerAnimator.SetBool("grounded", true);
							containerAnimator.SetBool("trampoline", false);
							
							canJump = true;
							canDoubleJump = false;
							// Landing on a one-way surface sets the arc to jumpDistance rather
							// than defaultJumpDistance.
							actualJumpDistance = jumpDistance;
							grounded = true;
							
							if(canJumpBeforeLandingCountdown > Mathf.Epsilon) {
								canJumpBeforeLandingCountdown = float.NegativeInfinity;
								StartCoroutine(JumpTimerAssist());
							}
							if(characterSoundHandler != null) { characterSoundHandler.PlayJumpLandingSound();}
						}
						
						tmp = speed;
						tmp.y = 0f;
						speed = tmp;
						tmp = nextPosition;
						tmp.y = Mathf.Round(nextPosition.y);
						nextPosition = tmp;
						fallingFromEdge = false;
						correctedPosition = true;
					}
				} else if (tmpObject.CompareTag("Breakable")) {
					Breakable breakable = tmpObject.GetComponent<Breakable>();
					// An active breakable block is walked on like ice and reports an ice floor.
					if(breakable.active) {
						
						floorType = FloorType.ice;
						if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
						
						if(!grounded) {
							animator.SetFloat("landingSpeed", correctedSpeed.y);
							animator.SetBool("jump", false);
							containerAnimator.SetBool("grounded", true);
							containerAnimator.SetBool("trampoline", false);

							canJump = true;
							canDoubleJump = false;
							actualJumpDistance = defaultJumpDistance;
							grounded = true;
							
							if(canJumpBeforeLandingCountdown > Mathf.Epsilon) {
								canJumpBeforeLandingCountdown = float.NegativeInfinity;
								StartCoroutine(JumpTimerAssist());
							}
							
							if(characterSoundHandler != null) { characterSoundHandler.PlayJumpLandingSound();}
							
						}
						nextSensor = false;
						tmp = speed;
						tmp.y = 0f;
						speed = tmp;
						tmp = nextPosition;
						tmp.y = Mathf.Round(nextPosition.y);
						nextPosition = tmp;
						correctedPosition = true;
						fallingFromEdge = false;
					}
				} else if(tmpObject.CompareTag("ThinOneWayGround_Ice") && speed.y < Mathf.Epsilon && tmpIntPosition == 0) { //egyirányú szilárdtest
					// A thin platform supports the character only while its ThinOneWayGround
					// component is active; on landing it receives the vertical speed through
					// Impact.
					if((!grounded && Mathf.RoundToInt(cachedTransform.position.y + groundCheckDistance) >= Mathf.RoundToInt(origo.y) + 1) || grounded) {
						bool touchedThinOneWayBlock = false;
						ThinOneWayGround tmpThinOneWayGround = tmpObject.GetComponent<ThinOneWayGround>();
						if(tmpThinOneWayGround != null && tmpThinOneWayGround.active) { touchedThinOneWayBlock = true; }
						
						if(touchedThinOneWayBlock) {
							if(tmpObject.CompareTag("ThinOneWayGround_Ice")) {
								floorType = FloorType.ice;
							}
							
							if(!grounded) {
								animator.SetFloat("landingSpeed", speed.y);
								animator.SetBool("jump", false);
								containerAnimator.SetBool("grounded", true);
								containerAnimator.SetBool("trampoline", false);

								canJump = true;
								canDoubleJump = false;
								actualJumpDistance = jumpDistance;
								grounded = true;
								
								if(canJumpBeforeLandingCountdown > Mathf.Epsilon) {
									canJumpBeforeLandingCountdown = float.NegativeInfinity;
									StartCoroutine(JumpTimerAssist());
								}
								tmpThinOneWayGround.Impact(speed.y);
								if(characterSoundHandler != null) { characterSoundHandler.PlayJumpLandingSound();}
							}
							
							tmp = speed;
							tmp.y = 0f;
							speed = tmp;
							tmp = nextPosition;
							tmp.y = Mathf.Round(nextPosition.y);
							nextPosition = tmp;
							fallingFromEdge = false;
							correctedPosition = true;
						}
					}
				}
			}
			tmpIntPosition--;
		} while (tmpIntPosition >= 0 && nextSensor);
		
		// Losing support while grounded starts the edge fall once; CanNotJump then removes the
		// ground jump if the character is still airborne when the grace time ends.
		if(!correctedPosition && grounded && !fallingFromEdge) {
			fallingFromEdge = true;
			grounded = false;
			if(containerAnimator.enabled) {
				containerAnimator.SetBool("grounded", false);
				containerAnimator.SetTrigger("fallFromEdge");
			}
			if(characterSoundHandler != null) { characterSoundHandler.StopFootstepSound();}
			if(wallBreakParticles != null) { wallBreakParticles.enableEmission = false; }
			StartCoroutine(CanNotJump());
		}
	}
	
	/// <summary>
	/// Probes the collider's top edge at the right corner, then the centre. Solid ground ends the
	/// rise by zeroing vertical speed and keeping the current height. An active breakable is
	/// shattered when wallBreak is on and still stops the rise. Enemies damage.
	/// </summary>
	void CeilCheck() {
		int tmpSensorIterator = 1;
		bool nextSensor = true;
		
		
		
		do {
			Vector2 origo = nextPosition + Vector2.up * (groundCheckDistance + boxCollider.size.y) + Vector2.right * tmpSensorIterator * boxCollider.size.x / 2f;
			GameObject tmpObject = MapGenerator.instance.GetObject(origo, chunkIndexCache);
			if(tmpObject != null) {
				if(tmpObject.tag == "Enemy") {
					nextSensor = false;
					if(!immortal) {Damage();}
				} else if(tmpObject.CompareTag("Ground_Snow") || tmpObject.CompareTag("Ground_Ice")) {
					animator.SetBool("jump", false);
					nextSensor = false;
					tmp = speed;
					tmp.y = 0f;
					speed = tmp;
					tmp = nextPosition;
					tmp.y = cachedTransform.position.y;
					nextPosition = tmp;
				} else if (tmpObject.CompareTag("Breakable")) {
					Breakable breakable = tmpObject.GetComponent<Breakable>();
					if(breakable.active) {
						if(wallBreak) { 
							breakable.Impact(); 
						}
						animator.SetBool("jump", false);
						nextSensor = false;
						tmp = speed;
						tmp.y = 0f;
						speed = tmp;
						tmp = nextPosition;
						tmp.y = cachedTransform.position.y;
						nextPosition = tmp;
					}
				}
			}
			tmpSensorIterator--;
		} while (tmpSensorIterator >= 0 && nextSensor);
	}
	
	/// <summary>
	/// Probes up the collider's right edge, 0.25 above its bottom and then every 0.5 while below
	/// its height (0.25 and 0.75 for a height of 1). A solid block or enemy there causes damage
	/// rather than a stop. With wallBreak on, an active breakable is shattered and the scan
	/// continues.
	/// </summary>
	void WallCheck() {
		float wallCheckVerticalResolution = .5f;
		float tmpSensorIterator = wallCheckVerticalResolution / 2;
		bool nextSensor = true;
		Vector2 origo;
		do {
			origo = nextPosition + Vector2.up * (groundCheckDistance + tmpSensorIterator);
			GameObject tmpObject = MapGenerator.instance.GetObject(origo + Vector2.right * boxCollider.size.x / 2f, chunkIndexCache);
			if(tmpObject != null) {
				if(tmpObject.tag == "Enemy") {
					nextSensor = false;
					if(!immortal) {Damage();}
				} else if(tmpObject.CompareTag("Ground_Snow") || tmpObject.CompareTag("Ground_Ice")) {
					nextSensor = false;
					if(!immortal) {Damage();}
				} else if (tmpObject.CompareTag("Breakable")) {
					Breakable breakable = tmpObject.GetComponent<Breakable>();
					if(breakable.active) {
						if(wallBreak) { 
							breakable.Impact();
						} else {
							nextSensor = false;
							if(!immortal) {Damage();}
						}
					}
				}
			}
			tmpSensorIterator += wallCheckVerticalResolution;
		} while (tmpSensorIterator < boxCollider.size.y && nextSensor);
	}
	
	/// <summary>
	/// Logs any container child whose rotation quaternion has a non-zero x or y part, meaning it is
	/// rotated about an axis other than z.
	/// </summary>
	void CheckLocalRotations() {
		if(allContainerChild == null) {
			Debug.LogError("allContainerChild is null", gameObject);
		} else {
			foreach(Transform i in allContainerChild) {
				if(Mathf.Abs(i.localRotation.x) > Mathf.Epsilon) {
					Debug.LogError("localRotation.x in the " + i.name + " is not 0 (" + name + ")", i.gameObject);
				} else if(Mathf.Abs(i.localRotation.y) > Mathf.Epsilon) {
					Debug.LogError("localRotation.y in the " + i.name + " is not 0 (" + name + ")", i.gameObject);
				}
			}
		}
	}
	
	Vector3 FindRespawnPosition() {
		bool routeFound = false;
		// The search starts 3 units ahead, steps from route to route (one unit on where none is
		// found), and accepts the first valid one more than 4 units ahead.
		Vector2 routeTmpPosition = cachedTransform.position + (Vector3.right * 3f);
		while (!routeFound) {
			Transform routeTransform = MapGenerator.instance.GetRouteTransform(routeTmpPosition + Vector2.right, chunkIndexCache);
			if(routeTransform != null) {
				if(routeTmpPosition.x > cachedTransform.position.x + 4f && MapGenerator.instance.IsValidRoute(routeTransform, chunkIndexCache)) {
					routeFound = true;
					Route route = routeTransform.GetComponent<Route>();
					route.temporaryDisabled = true;
					reSpawnRoute = route;
				}
				// The next probe starts one unit to the right of the route just found, so the
				// search walks forward route by route.
				routeTmpPosition = routeTransform.position;
			} else {
				Debug.LogWarning("Route is missing", gameObject);
				routeTmpPosition += Vector2.right;
			}
		}
		
		// The route after the chosen one is disabled too; both are re-enabled when the respawn
		// completes.
		Transform routeTransform2 = MapGenerator.instance.GetRouteTransform(routeTmpPosition + Vector2.right, chunkIndexCache);
		if(routeTransform2 != null) {
			Route route2 = routeTransform2.GetComponent<Route>();
			route2.temporaryDisabled = true;
			reSpawnRoute2 = route2;
		} else {
			Debug.LogWarning("Route is missing", gameObject);
		}
		
		return routeTmpPosition;
	}
	
	/// <summary>
	/// Grace period after walking off an edge. If the character is still airborne afterwards, the
	/// unused ground jump is lost, but it becomes a double jump when that ability is on.
	/// </summary>
	IEnumerator CanNotJump() {
		yield return new WaitForSeconds(canJumpAfterFallingTime);
		if(!grounded) {
			if(canJump && doubleJump) {
				canDoubleJump = true;
			}
			canJump = false;
		}
	}
	
	/// <summary>
	/// Runs the buffered jump after the landing frame ends, restoring canJump first so Jump's guard
	/// passes even if something cleared it in between.
	/// </summary>
	IEnumerator JumpTimerAssist() {
		yield return new WaitForEndOfFrame();
		canJump = true;
		Jump(jumpDistance);
	}
	
	/// <summary>
	/// Selects the keyboard key that Update maps to a jump for this character.
	/// </summary>
	public enum kkey {
		Q,
		W,
		E,
		R
	}
}
