/*
 * Starts the current animation at a phase taken from the object's world position, so objects
 * spaced along the multiplier's axis play staggered.
 */
using UnityEngine;

public class AnimationStartPosition : MonoBehaviour {

    Animator animator;
    public Vector2 multiplier = Vector2.right * 0.1f;

    void Awake() {
        animator = GetComponent<Animator>();
        if (animator == null) {
            Debug.LogError("Animator component is missing", gameObject);
        }
    }

    void Start() {
        Strt();
    }

    void Strt() {
        var trf = transform;
        float pos = trf.position.x * multiplier.x + trf.position.y * multiplier.y;
        int state = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        // Keeps only the fractional part as the normalized time; for example, x = 13 with the
        // default 0.1 multiplier gives 1.3, so playback starts at 0.3.
        animator.Play(state, -1, pos - Mathf.Floor(pos));
    }
}
