/*
 * Relays PlayFootstepSound to the CharacterSoundHandler on this object or a parent, so an
 * animation on a child object can trigger the sound.
 */
using UnityEngine;

public class AnimationSoundHandler : MonoBehaviour {

    CharacterSoundHandler characterSoundHander;

    void Awake() {
        characterSoundHander = GetComponentInParent<CharacterSoundHandler>();
        if (characterSoundHander == null) {
            Debug.LogError("no charactersoundhandler were found in parent!", gameObject);
        }
    }

    public void PlayFootstepSound() {
        characterSoundHander.PlayFootstepSound();
    }
}
