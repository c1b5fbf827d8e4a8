/*
 * Builds a scrollable workshop screen each time the object is enabled. For every enabled toy under
 * repair, SetActiveToys clones that toy's UI card, restyles it as a repair board, and pairs it
 * with a cloned worker whose Door child is recorded; it then pads the row with closed tiles and
 * resizes the scroll area. FixedUpdate counts down each repair, restoring health step by step and
 * completing it near zero, while Update opens the matching door and plays the board animation once
 * time runs out. Update reads myDoors by the same index as theseUIs, and OnDisable destroys the
 * clones.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WorksopManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recently awakened component.
	/// </summary>
	public static WorksopManager instance;

	[HideInInspector] public List<Door> myDoors = new List<Door>(); 
	/// <summary>
	/// Only indices up to 8 are ever filled by SetActiveToys.
	/// </summary>
	private GameObject[] closedTilesArray = new GameObject[10];
	private List<ToyUI> theseUIs = new List<ToyUI>();
	private List<GameObject> theseWorkers = new List<GameObject>();

	public GameObject RectArea, closedTile, BoardAndButton;
	public GameObject[] myWorkers;

	/// <summary>
	/// Number of slots placed in the current build. It sets each card's x position and picks which
	/// of the first four worker templates is cloned.
	/// </summary>
	private int workshopCounter;

	private GameObject[] boardsAndButtons;

	private GameObject[] toKill;

	private Vector3 oldPos;
	private float resizeRatio;

	void Awake()
	{
		instance = this;
	}

	void OnEnable(){

		// Screen height over width, divided by 9/16. This gives 1 on a 1920x1080 screen and about
		// 1.33 on 1440x1080, and the whole area is scaled by it.
		resizeRatio = (float)MenuManager.instance.camera.pixelHeight / (float)MenuManager.instance.camera.pixelWidth / (9f/16f);

		RectArea.transform.localScale = Vector3.one * resizeRatio;

		// Reset the scroll content to x = 0 so the view starts at the first slot each time it
		// opens.
		RectTransform refreshRT = RectArea.GetComponent<ScrollRect>().content;
		Vector3 pos  = refreshRT.transform.localPosition;
		pos.x = 0;
		refreshRT.transform.localPosition = pos;


		theseUIs.Clear();
		myDoors.Clear();

		SetActiveToys();

		AnalyticsControl.WorkshopEnter();

	}

	void OnDisable(){

		for(int i = 0; i < closedTilesArray.Length; i++){

			Destroy(closedTilesArray[i]);
		}

		foreach(ToyUI toyUI in theseUIs){
			Destroy(toyUI.gameObject);
		}

		foreach(GameObject worker in theseWorkers){
			Destroy(worker);
		}

		// Re-enables every original card in ToyUIManager.
		for(int i = 0; i < ToyUIManager.instance.myUIs.Length; i++){
			ToyUIManager.instance.myUIs[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Health rises by one when remaining time reaches (maxHealth - currentHealth - 1) *
	/// repairTimePerLife. For example, with maxHealth 5, health 2 and 10 s per life, the threshold
	/// is 20 s, so health becomes 3 once 20 s remain.
	/// </summary>
	void FixedUpdate(){
		for(int i = 0; i < theseUIs.Count; i++){
			if(theseUIs[i] && theseUIs[i].toy.beingRepaired == 1){

				theseUIs[i].timerLabel.text = SelectManager.GetRemTime(theseUIs[i].toy.remainingTime); 

				theseUIs[i].toy.remainingTime -= Time.fixedDeltaTime; 
				if(theseUIs[i].toy.remainingTime <= (theseUIs[i].toy.characterPrefab.maxHealth - theseUIs[i].toy.currentHealth - 1) * theseUIs[i].toy.characterPrefab.repairTimePerLife){
					theseUIs[i].toy.SetHealth(theseUIs[i].toy.currentHealth + 1);
				}

				// The label reads maxHealth/currentHealth (for example 5/3), and the skip button
				// shows the missing health (2).
				theseUIs[i].healthLabel.text = theseUIs[i].toy.characterPrefab.maxHealth + "/" + theseUIs[i].toy.currentHealth; 
				theseUIs[i].skipButton.GetComponentInChildren<Text>().text = (theseUIs[i].toy.characterPrefab.maxHealth - theseUIs[i].toy.currentHealth).ToString();

				// At 0.5 s or less the repair completes: time is zeroed, AppControl is told of
				// full health, the PlayerPrefs flag keyed by prefab name plus "beingRepaired" is
				// reset, and health is set to max.
				if(theseUIs[i].toy.remainingTime <= 0.5f){
					theseUIs[i].toy.remainingTime = 0;
					AppControl.CharacterFastRepair(theseUIs[i].toy.name, theseUIs[i].toy.characterPrefab.maxHealth); 
					theseUIs[i].toy.beingRepaired = 0;
					PlayerPrefs.SetInt(theseUIs[i].toy.characterPrefab.name+"beingRepaired", 0);
					theseUIs[i].toy.SetHealth(theseUIs[i].toy.characterPrefab.maxHealth);
				}
			}
		}
	}

	/// <summary>
	/// This repeats every frame while a card's time stays at or below 0.5 s, which includes after
	/// FixedUpdate has zeroed it.
	/// </summary>
	void Update(){
		for(int i = 0; i < theseUIs.Count; i++){
			if(theseUIs[i] && theseUIs[i].toy.remainingTime <= 0.5f){
				// This assumes myDoors[i] belongs to the worker cloned alongside theseUIs[i],
				// which holds when each worker has one child tagged Door.
				if(myDoors[i].GetComponentInChildren<Door>()){
					myDoors[i].GetComponentInChildren<Door>().moveNow = true; 
				}
				if(theseUIs[i].wsBoard){
					theseUIs[i].wsBoard.GetComponent<Animation>().Play();
				}
			}
		}
	}

	/// <summary>
	/// Walks ToyManager.myToys and uses the same index into ToyUIManager.myUIs, so both arrays must
	/// be ordered alike.
	/// </summary>
	public void SetActiveToys(){

		workshopCounter = 0;

		for(int i = 0; i < ToyManager.instance.myToys.Length; i++){

			Toy toy = ToyManager.instance.myToys[i];

			if(toy && toy.isEnabled && toy.beingRepaired == 1){

				ToyUI toyPrefab = Instantiate(ToyUIManager.instance.myUIs[i]);
				toyPrefab.transform.SetParent(closedTile.transform.parent, false);

				// Slots sit 284.2 apart from x 142, so slot 0 is at 142 and slot 2 at 710.4.
				toyPrefab.transform.localPosition = new Vector3(142 + workshopCounter*284.2f, 200f);
				toyPrefab.transform.localScale = Vector3.one;
				toyPrefab.workshopIndex = workshopCounter;
				toyPrefab.gameObject.SetActive(true);

				theseUIs.Add(toyPrefab);

				// Fetched before the timer label is filled below.
				toyPrefab.toy.remainingTime = AppControl.CharacterRepairRemainingTime(toyPrefab.toy.name);

				Animator anim = null;

				CharacterScript charScript = toyPrefab.gameObject.GetComponentInChildren<CharacterScript>();
				if(charScript){
					anim = charScript.containerAnimator;
				}
				
				// The card becomes a board: the labels and skip button are reparented under
				// wsBoard at fixed offsets, and boardPos is reused as scratch for each offset.
				toyPrefab.wsBoard.SetActive(true);
				Vector3 boardPos = toyPrefab.wsBoard.transform.localPosition;
				boardPos.y = 58f;
				toyPrefab.wsBoard.transform.localPosition = boardPos;

				if(toyPrefab.nameLabel){
					toyPrefab.nameLabel.enabled = true;
					toyPrefab.nameLabel.gameObject.transform.SetParent(toyPrefab.wsBoard.transform, false);
					boardPos.x = 0f;
					boardPos.y = 50f;
					toyPrefab.nameLabel.transform.localPosition = boardPos;
				}
				if(toyPrefab.healthLabel){
					toyPrefab.healthLabel.enabled = true;
					toyPrefab.healthLabel.gameObject.transform.SetParent(toyPrefab.wsBoard.transform, false);
					if(toyPrefab.healthLabel.gameObject.GetComponent<Text>() != null) {
						toyPrefab.healthLabel.gameObject.GetComponent<Text>().fontSize = 28;
					}
					boardPos.x = -76f;
					boardPos.y = -2f;
					toyPrefab.healthLabel.transform.localPosition = boardPos;

				}
				if(toyPrefab.skipButton){
					toyPrefab.skipButton.SetActive(true);
					toyPrefab.skipButton.gameObject.transform.SetParent(toyPrefab.wsBoard.transform, false);
					boardPos.x = 0f;
					boardPos.y = -86f;
					toyPrefab.skipButton.transform.localPosition = boardPos;
					toyPrefab.skipButton.GetComponentInChildren<Text>().enabled = true;
					toyPrefab.skipButton.GetComponentInChildren<Text>().text = (toyPrefab.toy.characterPrefab.maxHealth - toyPrefab.toy.currentHealth).ToString();
				}
				if(toyPrefab.timerLabel){
					toyPrefab.timerLabel.gameObject.SetActive(true);
					toyPrefab.timerLabel.enabled = true;
					toyPrefab.timerLabel.fontSize = 30;
					toyPrefab.timerLabel.gameObject.transform.SetParent(toyPrefab.wsBoard.transform, false);
					boardPos.x = 2f;
					boardPos.y = -3f;
					toyPrefab.timerLabel.transform.localPosition = boardPos;
				}

				toyPrefab.defaultImage.enabled = false;
				toyPrefab.hearth.enabled = false;
				toyPrefab.abilityBreak.enabled = false;
				toyPrefab.abilityJump.enabled = false;
				toyPrefab.abilityMagnet.enabled = false;
				toyPrefab.inactiveGoldButton.SetActive(false);
				toyPrefab.lighting.gameObject.SetActive(false);
				toyPrefab.inverzLighting.gameObject.SetActive(false);
				toyPrefab.defaultBG.enabled = false;
				toyPrefab.repairBG.enabled = false;
				toyPrefab.selectedBG.enabled = false;
				toyPrefab.priceLabel.enabled = false;
				toyPrefab.goldPlate.enabled = false;
				toyPrefab.moneyPlate.enabled = false;
				toyPrefab.ownedPlate.enabled = false;
				toyPrefab.GetComponentInChildren<CharacterScript>().enabled = false;

				if(toyPrefab.timerLabel){
					toyPrefab.timerLabel.text = SelectManager.GetRemTime(toyPrefab.toy.remainingTime); 
				}
				if(toyPrefab.healthLabel){
					toyPrefab.healthLabel.text = toyPrefab.toy.characterPrefab.maxHealth + "/" + toyPrefab.toy.currentHealth; 
				}


				// Worker templates cycle every four slots, so slot 5 clones myWorkers[1]. The
				// clone sits beside its template, at the card's x and the template's y.
				GameObject newWorker = Instantiate(myWorkers[workshopCounter%4]);
				newWorker.SetActive(true);
				newWorker.transform.SetParent(myWorkers[workshopCounter%4].transform.parent, false);

				if(anim){
					// The character's animator moves into the worker's characterContainer with
					// both menu and isDead set.
					anim.transform.SetParent(newWorker.GetComponent<Worker>().characterContainer, false);
					anim.SetBool("menu", true);
					anim.SetBool("isDead", true);
				}	

				theseWorkers.Add(newWorker);

				newWorker.transform.localPosition = new Vector3(toyPrefab.transform.localPosition.x, myWorkers[workshopCounter%4].transform.localPosition.y);

				// Only direct children tagged Door are collected.
				foreach(Transform child in newWorker.transform){
					if(child.tag == "Door"){
						myDoors.Add(child.GetComponent<Door>()); 
					}
				}


				workshopCounter++;
			}

		}

		// With fewer than 7 toys, 9 - count tiles are made; a count of 3 fills indices 5 down to
		// 0, six tiles. Otherwise three are made. The first tile sits count*284.2 + 142.1 right of
		// the template (994.7 for a count of 3), and each next one 284.5 further.
		if(workshopCounter < 7){
			int i = 8-workshopCounter;

			Vector3 closedPos = closedTile.transform.localPosition;
			closedPos.x += (workshopCounter*284.2f + 142.1f);

			for(; i > -1; i--){
				closedTilesArray[i] = Instantiate(closedTile, new Vector3(0f, 0f), Quaternion.identity);
				closedTilesArray[i].gameObject.SetActive(true);
				closedTilesArray[i].transform.SetParent(closedTile.transform.parent, false);
				closedTilesArray[i].transform.localPosition = closedPos;
				closedPos.x += 284.5f;
			}


		}else{
			int i = 2;

			Vector3 closedPos = closedTile.transform.localPosition;
			closedPos.x += (workshopCounter*284.2f + 142.1f);

			for(; i > -1; i--){
				closedTilesArray[i] = Instantiate(closedTile, new Vector3(0f, 0f), Quaternion.identity);
				closedTilesArray[i].gameObject.SetActive(true);
				closedTilesArray[i].transform.SetParent(closedTile.transform.parent, false);
				closedTilesArray[i].transform.localPosition = closedPos;
				closedPos.x += 284.5f;
			}
		}


			

		RectTransform rTransform = RectArea.transform.GetComponent<RectTransform>(); 

		// The first build stores the area width in MenuManager, and later builds restore it before
		// adjusting, so the reduction does not compound across openings.
		if(MenuManager.instance.GetWSOldSize() == 0f){
			MenuManager.instance.SetWSOldSize(rTransform.sizeDelta.x);
		}else{
			rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MenuManager.instance.GetWSOldSize());
		}

		// With more slots than floor(4/resizeRatio), the width becomes sizeDelta.x - (count -
		// 5/resizeRatio)*284.2 - 142.1. At a ratio of 1 and a count of 6, that is sizeDelta.x
		// minus 426.3.
		if(workshopCounter > Mathf.FloorToInt(4f/resizeRatio)){
			rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rTransform.sizeDelta.x - (workshopCounter-(5f/resizeRatio))*284.2f - 142.1f);
		}else{
			rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MenuManager.instance.GetWSOldSize());
		}

	}

}
