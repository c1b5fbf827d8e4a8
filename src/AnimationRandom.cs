/*
 * Starts the object's current animation at a random point and a random speed between minSpeed and
 * maxSpeed, so copies of one animation fall out of step.
 */
using UnityEngine;

public class AnimationRandom : MonoBehaviour {

    Animator animator;
    public float minSpeed = 1;
    public float maxSpeed = 1;
    void Awake() {
        animator = GetComponent<Animator>();
        if (animator == null) {
            Debug.LogError("Animator component is missing", gameObject);
        }
    }

    void Start() {
        Rndm();
    }

    void Rndm() {
        int state = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        // Random.value gives a normalized start time in the 0 to 1 range.
        animator.Play(state, -1, Random.value);
        animator.speed = Random.Range(minSpeed, maxSpeed);
    }
}
