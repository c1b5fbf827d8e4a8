/*
 * A collectible pickup that bobs up and down using a sine table, can fly toward a magnet
 * character, and plays a pickup effect before hiding itself. Init must run once first: it caches
 * the transform, the animated child, the renderers and the particle systems that Reset and TurnOff
 * reuse. Reset readies the coin for reuse and may start a timed window in which FixedUpdate looks
 * for a magnet character. FixedUpdate then steps the flight and Update draws it smoothly. Touching
 * the player collects the coin, and after a delay TurnOff hides everything until the next Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coin : Item {
  // is it a coin or is it a present
  public int amount = 1;
  /// <summary>
  /// Chooses the pickup path: presents and cashbags use an Animator, and all other types use a
  /// legacy Animation; cookies add to the cookie count instead of the coin count.
  /// </summary>
  public PickupSoundHandler.PickupType coinType;
  public SpriteRenderer glowSprite;
  /// <summary>
  /// Pickup effects, kept switched off until collection switches them on and plays them.
  /// </summary>
  public List<ParticleSystem> particleSystems;
  /// <summary>
  /// Seconds between pickup and TurnOff, which gives the pickup animation and effects time to run.
  /// </summary>
  public float disableWaitForSeconds = 1.0f;
  public bool corrigatePositionOnCollide = true;
  Animation animation;
  Animator animator;
  Transform cachedTransform;
  Transform childTransform;
  /// <summary>
  /// True from Init or Reset until pickup; it blocks a second collection and stops the magnet
  /// flight once the coin is collected.
  /// </summary>
  bool collectable;
  SpriteRenderer[] spriteRenderers;
  Collider2D collider;
  bool initCalled;
  Vector3 startLocalPosition;
  /// <summary>
  /// Child particle systems not listed in particleSystems; Reset switches them on and TurnOff
  /// switches them off.
  /// </summary>
  List<ParticleSystem> otherparticleSystems;
  /// <summary>
  /// Open only during the time window set by ActivateCoinMagnet, or again after a target turns
  /// immortal.
  /// </summary>
  bool coinmagnetCheckEnabled;
  bool coinmagnetActive;
  CharacterScript coinMagnetTarget;
  float coinmagnetSpeed;
  /// <summary>
  /// Position at the last physics step and the move for the next step; Update extrapolates between
  /// them.
  /// </summary>
  Vector3 fixedUpdatePosition;
  Vector3 diffPosition;
  float coinMagnetScale;
  Vector3 startLocalScale;

  /// <summary>
  /// Bob phase in radians, kept in [0, 2π).
  /// </summary>
  float sinAngle;

  void OnTriggerEnter2D(Collider2D coll) {
    // collectable is cleared first, so a second trigger contact during the same pickup does
    // nothing.
    if(coll.CompareTag("Player") && collectable) {
      collectable = false;
      if(coinType == PickupSoundHandler.PickupType.cookie) {
        AppControl.AddCookies(1);
      } else {
        Op.instance.CollectCoin(amount);
      }

      // Moves the root by the child's current bob offset, scaled by the root's scale, so the root
      // and everything under it start from where the coin is seen.
      if(corrigatePositionOnCollide) {
        var p = cachedTransform.localPosition;
        p.x += cachedTransform.localScale.x * childTransform.localPosition.x;
        p.y += cachedTransform.localScale.y * childTransform.localPosition.y;
        cachedTransform.localPosition = p;
      }

      foreach(var p in particleSystems) {
        p.gameObject.SetActive(true);
        p.Play();
      }

      PickupSoundHandler.instance.PlayPickupItemSound(coinType);
      if(coinType == PickupSoundHandler.PickupType.present || coinType == PickupSoundHandler.PickupType.cashbag) {
        animator.SetTrigger("PickUp");
      } else {
        animation.Play();
      }

      StartCoroutine(DisableAfterEndOfAnimation());
    }
  }

  void FixedUpdate() {
    if(initCalled) {
      // Only single-value coins are pulled. The first non-immortal magnet character whose magnet
      // origin (coinMagnetOrigoOffset above it) lies within coinMagnetRadius becomes the target;
      // comparing squared distances avoids a square root.
      if(coinmagnetCheckEnabled && !coinmagnetActive && amount == 1) {
        foreach(var cmt in Op.instance.coinmagnetCharList) {
          if(!coinmagnetActive && !cmt.immortal) {
            float dx = cachedTransform.position.x - cmt.cachedTransform.position.x;
            float dy = cachedTransform.position.y - (cmt.cachedTransform.position.y + cmt.coinMagnetOrigoOffset);
            if(dx * dx + dy * dy <= Op.instance.coinMagnetRadius * Op.instance.coinMagnetRadius) {
              coinmagnetActive = true;
              coinMagnetTarget = cmt;
              coinmagnetSpeed = 0;
              fixedUpdatePosition = cachedTransform.position;
              diffPosition = Vector3.zero;
              coinMagnetScale = 1f;
            }
          }
        }
      }

      if(coinmagnetActive && collectable) {
        // A target that turns immortal is dropped and the search reopens, even if the timed window
        // has already closed.
        if(coinMagnetTarget.immortal) {
          coinmagnetActive = false;
          coinmagnetCheckEnabled = true;
          return;
        }

        // Speed grows by 0.7 per second of physics time and is a distance per step: with a 0.02 s
        // step it is 0.014 after one step and 0.028 after two, so the coin accelerates. The stored
        // position advances by the last step's move before a new move is aimed at the target.
        coinmagnetSpeed += Time.fixedDeltaTime * 0.7f;
        fixedUpdatePosition += diffPosition;
        Vector3 targetPosition = coinMagnetTarget.cachedTransform.position + Vector3.up * coinMagnetTarget.coinMagnetOrigoOffset;
        diffPosition = (targetPosition - cachedTransform.position).normalized * coinmagnetSpeed;
      }
    }
  }

  void Update() {
    if(initCalled) {
      if(coinmagnetActive && collectable) {
        // Extrapolates between physics steps: the last fixed-step position plus the per-step move
        // scaled by the part of a step since then, so the flight looks smooth at any frame rate.
        cachedTransform.position = fixedUpdatePosition + diffPosition * ((Time.time - Time.fixedTime) / Time.fixedDeltaTime);
        // Shrinks by half of the start scale per second and stops at half size, which it reaches
        // after one second.
        cachedTransform.localScale = startLocalScale * coinMagnetScale;
        coinMagnetScale -= 0.5f * Time.deltaTime;
        if(coinMagnetScale < 0.5f) {
          coinMagnetScale = 0.5f;
        }
      }

      // Wraps by whole turns so the phase stays in [0, 2π) even after a long frame.
      sinAngle += Op.instance.coinSpeed * Time.deltaTime;
      while(sinAngle >= Mathf.PI * 2f - Mathf.Epsilon) {
        sinAngle -= Mathf.PI * 2f;
      }

      var vector = childTransform.localPosition;
      // Maps the phase to a table index; for example, phase π with sinResolution 64 gives index
      // 32. Dividing by the root's y scale keeps the bob height at coinAmpl in world units while
      // the coin shrinks.
      vector.y = Op.sinList[Mathf.FloorToInt(sinAngle / (Mathf.PI * 2f) * Op.instance.sinResolution + Mathf.Epsilon)] * Op.instance.coinAmpl / cachedTransform.localScale.y;
      childTransform.localPosition = vector;
    }
  }

  // init called only once
  public override void Init() {
    if(!gameObject.activeSelf) {
      Debug.LogWarning("Coin object is turned off", gameObject);
    }

    // Presents and cashbags need an Animator child and other types an Animation child; the child
    // that holds it becomes childTransform, the part that bobs.
    if(coinType == PickupSoundHandler.PickupType.present || coinType == PickupSoundHandler.PickupType.cashbag) {
      animator = GetComponentInChildren<Animator>();
      if(animator == null) {
        Debug.LogError("Animator is missing from the children", gameObject);
      }
    } else {
      animation = GetComponentInChildren<Animation>();
      if(animation == null) {
        Debug.LogError("Animation is missing from the children", gameObject);
      }
    }

    collider = GetComponent<Collider2D>();
    if(collider == null) {
      Debug.LogError("Collider2D is missing", gameObject);
    }
    if(!collider.isTrigger) {
      Debug.LogError("Collider2D is not a trigger", gameObject);
    }

    // used in Reset ()
    spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    if(glowSprite != null) {
      glowSprite.enabled = false;
      glowSprite.color = Color.white;
    }

    // Pickup effects start switched off, and a warning flags any that are set to play on awake.
    foreach(var p in particleSystems) {
      if(p.playOnAwake) {
        Debug.LogWarning("playOnAwake is true", p.gameObject);
      }
      p.gameObject.SetActive(false);
    }

    // these particleSystem also need to be reset
    otherparticleSystems = new List<ParticleSystem>();
    var allParticleSystem = GetComponentsInChildren<ParticleSystem>();
    foreach(var aps in allParticleSystem) {
      if(!particleSystems.Contains(aps)) {
        otherparticleSystems.Add(aps);
        if(!aps.playOnAwake) {
          Debug.LogWarning("playOnAwake is false", aps.gameObject);
        }
      }
    }

    cachedTransform = transform;
    startLocalScale = cachedTransform.localScale;
    startLocalPosition = cachedTransform.localPosition;
    if(coinType == PickupSoundHandler.PickupType.present || coinType == PickupSoundHandler.PickupType.cashbag) {
      childTransform = animator.transform;
    } else {
      childTransform = animation.transform;
    }

    initCalled = true;
    collectable = true;

    // Seeds the bob phase from world position so that neighbouring coins bob out of step: s = 7
    // gives 7 − 2π ≈ 0.717, and Floor also brings a negative s into [0, 2π).
    float s = cachedTransform.position.x * Op.instance.coinOffsetScale.x +
               cachedTransform.position.y * Op.instance.coinOffsetScale.y;
    sinAngle = s - (Mathf.Floor(s / (Mathf.PI * 2f)) * Mathf.PI * 2f);
  }

  public override void Reset() {
    if(!initCalled) {
      Debug.LogError("Init () is not called yet", gameObject);
    }

    // Restores the position and scale that pickup and the magnet flight changed.
    collectable = true;
    cachedTransform.localPosition = startLocalPosition;
    cachedTransform.localScale = startLocalScale;

    foreach(var p in otherparticleSystems) {
      p.gameObject.SetActive(true);
    }
    // Shows every sprite except the glow sprite and removes any tint.
    foreach(var sr in spriteRenderers) {
      if(sr.Equals(glowSprite)) {
        sr.enabled = false;
      } else {
        sr.enabled = true;
      }
      sr.color = Color.white;
    }

    // Starts the magnet timing only when a magnet character exists and this object is active,
    // because coroutines need an active object. The check stays off until that coroutine opens it.
    if(Op.instance.firstCoinmagnetChar != null && gameObject.activeInHierarchy) {
      StartCoroutine(ActivateCoinMagnet());
    }
    coinmagnetCheckEnabled = false;
    coinmagnetActive = false;

    float s = cachedTransform.position.x * Op.instance.coinOffsetScale.x +
               cachedTransform.position.y * Op.instance.coinOffsetScale.y;
    sinAngle = s - (Mathf.Floor(s / (Mathf.PI * 2)) * Mathf.PI * 2);
  }

  public override void TurnOff() {
    if(!initCalled) {
      Debug.LogError("Init () is not called yet", gameObject);
    }

    // Clearing collectable stops the magnet flight; the pickup animation is reset, and all sprites
    // and effects are hidden.
    collectable = false;
    coinMagnetTarget = null;

    if(coinType == PickupSoundHandler.PickupType.present || coinType == PickupSoundHandler.PickupType.cashbag) {
      animator.SetTrigger("Reset");
    } else {
      animation.Stop();
    }
    foreach(var p in particleSystems) {
      p.Stop();
      p.gameObject.SetActive(false);
    }
    foreach(var p in otherparticleSystems) {
      p.gameObject.SetActive(false);
    }
    foreach(var sr in spriteRenderers) {
      sr.color = Color.white;
      sr.enabled = false;
    }
  }

  /// <summary>
  /// Turns x distances into times at characterSpeed. The window opens when the first magnet
  /// character's radius should reach the coin and closes when the last character's radius should
  /// pass it. For example, with the coin at x 30, the first character at 10, the last at 6, radius
  /// 2 and speed 4, it opens after 18/4 = 4.5 s and closes 8/4 = 2 s later.
  /// </summary>
  IEnumerator ActivateCoinMagnet() {
    float firstDistance = cachedTransform.position.x - (Op.instance.firstCoinmagnetChar.cachedTransform.position.x + Op.instance.coinMagnetRadius);
    float lastDistance = cachedTransform.position.x - (Op.instance.lastCoinmagnetChar.cachedTransform.position.x - Op.instance.coinMagnetRadius);

    yield return new WaitForSeconds(firstDistance / Op.instance.characterSpeed);
    coinmagnetCheckEnabled = true;

    yield return new WaitForSeconds((lastDistance - firstDistance) / Op.instance.characterSpeed);
    coinmagnetCheckEnabled = false;
  }

  IEnumerator DisableAfterEndOfAnimation() {
    yield return new WaitForSeconds(disableWaitForSeconds);
    TurnOff();
  }
}
