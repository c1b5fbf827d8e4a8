/*
 * Shows a hand animation over each character, on the first launch only, as tracked by a
 * PlayerPrefs key. Each AddCharacter call takes the next hand from handAnimators and ties it to
 * that character. LateUpdate keeps each hand on its character and turns its hand off the first
 * time that character has jumped. Once every added hand has been clicked, the character menu, map
 * generator and interface are notified, and the hands are hidden three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {

    public static TutorialManager instance;

    public List<Animator> handAnimators;   
    Dictionary<CharacterScript, bool> pressed;
    Dictionary<CharacterScript, Animator> animator;
    List<CharacterScript> characters;
    int handIndex;
    static int clickedHandAmount;
    /// <summary>
    /// Starts at -1 so allClicked stays false until a character is added, since the click count
    /// starts at 0.
    /// </summary>
    static int activeHandAmount = -1;
    public static bool started { get; private set; }
    public static bool allClicked {
        get {
            return activeHandAmount == clickedHandAmount;
        }
    }
    static bool activeInThisRun;

    void Awake() {
        instance = this;
        foreach (Animator anim in handAnimators) {
            anim.gameObject.SetActive(false);
        }
        // Each AddCharacter takes the next element, so the list needs one hand per character
        // added.
        if (handAnimators.Count < 5) {
            Debug.LogError("Not enough elements in handAnimators", gameObject);
        }
        pressed = new Dictionary<CharacterScript, bool>();
        animator = new Dictionary<CharacterScript, Animator>();
        characters = new List<CharacterScript>();
        handIndex = 0;
        clickedHandAmount = 0;
        activeHandAmount = -1;
        started = false;
        // The key is saved at once, so the tutorial shows only in the first run even if it is left
        // unfinished.
        if (PlayerPrefs.GetInt("tutorial", 0) == 0) {
            PlayerPrefs.SetInt("tutorial", 1);
            activeInThisRun = true;
        }
        else {
            activeInThisRun = false;
            foreach (Animator anim in handAnimators) {
                anim.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable() {
        if (!activeInThisRun && instance != null) {
            foreach (Animator anim in handAnimators) {
                anim.gameObject.SetActive(false);
            }
        }
    }

    void LateUpdate() {
        if (activeInThisRun) {
            // LateUpdate runs after every Update, so a jump made this frame is caught and the hand
            // follows the character's latest position.
            foreach (var charac in characters) {
                if (!pressed[charac] && charac.jumped) {
                    End(charac);
                    pressed[charac] = true;
                }
                animator[charac].transform.position = charac.interpolatedPosition;
            }
        }
    }

    public static bool ActiveInThisRun() {
        return activeInThisRun;
    }

    public void AddCharacter(CharacterScript scr) {
        handAnimators[handIndex].gameObject.SetActive(true);
        handAnimators[handIndex].SetBool("enabled", true);
        pressed.Add(scr, false);
        animator.Add(scr, handAnimators[handIndex]);
        characters.Add(scr);
        handIndex += 1;
        started = true;
        activeHandAmount = characters.Count;
    }

    void End(CharacterScript scr) {
        animator[scr].SetBool("enabled", false);
        clickedHandAmount += 1;
        // Checked on each click; with two characters added, the second jump ends the tutorial.
        if (activeHandAmount == clickedHandAmount) {
            StartCoroutine(TurnOff());
        }
    }

    /// <summary>
    /// Clearing activeInThisRun stops LateUpdate from moving the hands. The wait gives the
    /// animators time to run after their enabled flag is cleared, before the objects are
    /// deactivated.
    /// </summary>
    IEnumerator TurnOff() {
        CharacterSelectMenu.instance.EndOfTutorial();
        MapGenerator.instance.StartGame();
        Interface.instance.TutorialBackground(false);
        activeInThisRun = false;
        yield return new WaitForSeconds(3);
        foreach (Animator anim in handAnimators) {
            anim.gameObject.SetActive(false);
        }
    }
}
