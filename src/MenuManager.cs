using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MenuManager : MonoBehaviour {

	public static MenuManager instance;
	public static int targetScene = 1;
	public Text gold;
	public Text cookies;
	public Text unlimitedCookies;
	public GameObject shelf;
	public GameObject ShelfPanel;
	public GameObject charSelectPanel;
	public GameObject targetPanel;
	public GameObject prevPanel { get; private set; }
	public GameObject resources;
	public GameObject cookieShop;
	public GameObject workshop;
	public GameObject calendarScreen;
	public GameObject workshopContinue;
	public GameObject activePanel;
	public Image shopAlpha;
	private Vector3 endPos,startPos,screenPos;
	private float wsOldSize;
	private bool isEntering;
	private Vector3 targetScale;
	private Vector3 shelfStartPos;
	private Vector3 camstart;
	public Camera camera { get; private set; }
	private Canvas canvas;
	public EndingCircle cartonyEnding;
	public ParticleSystem buyParticle;
	public int enabledToysCounter { get; private set; }
	private Stack<GameObject> previousPanel = new Stack<GameObject>();
	public int currentGold{get; private set;}
	public int currentCookies{get;private set;}
	private Vector2 prevScreenSize;
	private bool waitingForResize=false;
	private bool androidRestoreCalled;

	void Awake () {
		canvas = GetComponent<Canvas> ();
		camera = GetComponentInChildren<Camera> ();
		camstart=camera.transform.position;
		shelfStartPos = shelf.transform.localPosition;
		// Resize is an iterator, so calling it without StartCoroutine runs none of its body;
		// framing is first applied when Update sees the size differ from prevScreenSize, which
		// starts at zero.
		Resize();
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this);
		} else {
			// The duplicate menu goes with its canvas and camera; the kept one stays.
			DestroyImmediate (gameObject);
			return;
		}
		setAmounts(AppControl.GetCoins(),AppControl.GetCookies());
	}

	void Update () {

		//All the next if is for all the resizing operation
		if(!waitingForResize){
			if(camera.pixelWidth>prevScreenSize.x+Mathf.Epsilon){
				StartCoroutine(Resize());
			}else if(camera.pixelWidth<prevScreenSize.x-Mathf.Epsilon){
				StartCoroutine(Resize());
			}else if(camera.pixelHeight>prevScreenSize.y+Mathf.Epsilon){
				StartCoroutine(Resize());
			}else if(camera.pixelHeight<prevScreenSize.y-Mathf.Epsilon){
				StartCoroutine(Resize());
			}
		}

		//this is for the cookie shop button and canvas activations
		if (isEntering) {
			// The shop grows toward 1.1 and counts as open once past 1.08; Slerp with a deltaTime
			// factor eases in and never lands exactly, so thresholds are used.
			if (cookieShop.transform.localScale.x < 1.08f) {
				targetScale = new Vector3 (1.1f, 1.1f, 1.1f);
				cookieShop.transform.localScale = Vector3.Slerp (cookieShop.transform.localScale, targetScale, Time.deltaTime * 6f);
				SetCookieShopAlphas (true);
			} else if (isEntering) {
				// Runs every frame while open, starting a new raycaster refresh coroutine each
				// time.
				StartCoroutine ("CookieShopCanvas");
			}
		} 
		else if(!isEntering) {
			if (cookieShop.transform.localScale.x > 0.02f) {
				targetScale = new Vector3 (0f, 0f, 0f);
				cookieShop.transform.localScale = Vector3.Slerp (cookieShop.transform.localScale, targetScale, Time.deltaTime * 6f);
				SetCookieShopAlphas (false);
			} 
		}
		// Below 0.02 the shop is treated as closed and hidden together with its backdrop.
		if(cookieShop.transform.localScale.x <= 0.02f){
			cookieShop.SetActive(false);
			shopAlpha.enabled=false;
		}

	}

	void OnEnable(){
		StartCoroutine("ResourceCanvas");
	}


	public void OnBackButton () {
		if (cookieShop.activeInHierarchy) {
			// ExitCookieShop pops the entry that EnterCookieShop pushed.
			targetPanel = previousPanel.Peek ();
			ExitCookieShop ();
		} else {
			prevPanel = activePanel;
			if (activePanel.name == "CalendarScreen") {
				Application.Quit ();
			} else if (activePanel.name == "ShelfScreen") {
				ChangePanel (calendarScreen);
			} else if (activePanel.name == "WorkshopScreen") {
				StartLevel (workshopContinue.transform);
			} else if (previousPanel.Count > 0) {
				LastPanel ();
			}
		}
	}







	public void AddCoins(int amount, float time,float deltaTime, float delay=0){
		StartCoroutine(AddCoinsCoroutine(amount, time, deltaTime, delay));
	}
	private IEnumerator AddCoinsCoroutine(int amount, float time, float deltaTime, float delay = 0)
	{
		int startGold = currentGold;
		yield return new WaitForSeconds (delay);
		// n is the number of visible steps; each step adds amount / n with integer division, so
		// the remainder is lost until the final assignment. Example: amount 100, time 1, deltaTime
		// 0.3 gives n 3, steps of 33 reaching 99, then the total is set to 100.
		int n = Mathf.FloorToInt (time / deltaTime);
		if (n > 0) {
			int deltaAmount = amount / n;	
			for (int i = 0; i < n; i++) {
				setAmounts (currentGold + deltaAmount, currentCookies);
				yield return new WaitForSeconds (deltaTime);
			}
		}

		// The final total comes from the value captured before the delay, so any change made to
		// the gold count while this coroutine runs is overwritten. When time is shorter than
		// deltaTime, n is 0 and the amount is applied at once after the delay.
		setAmounts (startGold + amount, currentCookies);
	}

	public void AddCookies(int amount, float time, float deltaTime, float delay=0){
		// StartCoroutine cannot run on an inactive object, so in that case the amount is applied
		// immediately with no animation.
		if(gameObject.activeInHierarchy){//this is why "Can't start coroutine because it's already inactive"
			StartCoroutine(AddCookiesCoroutine(amount, time, deltaTime, delay));
		}else{
			//if gameobject is inactive, we just do all changes now
			setAmounts (currentGold, currentCookies + amount);
		}
	}
	private IEnumerator AddCookiesCoroutine(int amount, float time, float deltaTime, float delay = 0)
	{
		int startCookies = currentCookies;
		yield return new WaitForSeconds (delay);
		int n = Mathf.FloorToInt (time / deltaTime);
		if (n > 0) {
			int deltaAmount = amount / n;	
			for (int i = 0; i < n; i++) {
				setAmounts (currentGold, currentCookies + deltaAmount);
				yield return new WaitForSeconds (deltaTime);
			}
		}

		// As with gold, the total is rebuilt from the count captured at the start, overwriting
		// changes made meanwhile.
		setAmounts (currentGold, startCookies + amount);
	}

	IEnumerator Resize(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();//the second delay seems to be required, even though its not granted by Unity-docs. without this, complicated frame resitting is to happen.
		// Outside the workshop the camera is pulled back in proportion to how far the window is
		// narrower than 16:9. Example: a 4:3 window gives scaleheight 0.75, so a start z of -10
		// becomes about -13.3, and the canvas plane distance follows to keep the UI filling the
		// view.
		if(activePanel.name!="WorkshopScreen"){//zoom when not in Workshop
			float targetaspect = 16.0f/9.0f;
			float windowaspect = ((float)camera.pixelWidth)/((float)camera.pixelHeight);
			float scaleheight = windowaspect/targetaspect;
			Vector3 tempcam=camstart;
			tempcam.z=tempcam.z/scaleheight;
			camera.transform.position = tempcam;
			// planeDistance is positive while z is negative, hence the sign flip.
			canvas.planeDistance = -tempcam.z;
		}else{
			camera.transform.position=camstart;
			canvas.planeDistance = -camstart.z;
		}
		// Stored only after the waits so Update compares against the size the framing was computed
		// for.
		prevScreenSize=new Vector2(camera.pixelWidth,camera.pixelHeight);
		waitingForResize=false;
	}


	public void DebugResetAllData(){
		PlayerPrefs.DeleteAll ();
		Debug.LogWarning ("DebugResetAllData ()");
	}

	public void SetCookieShopAlphas(bool opening){
		float i;
		if(opening){
			i=0f;
		}
		else{
			i=1f;
		}
		Image[] images=cookieShop.GetComponentsInChildren<UnityEngine.UI.Image>();
		for(int j=0;j<images.Length;j++){
			Color color=images[j].color;
			// Opening targets alpha 1 and closing alpha 0, eased a bit each frame rather than set.
			color.a=-i+1;
			images[j].color=Color.Lerp(images[j].color,color,Time.deltaTime*6f);
		}
		Color colorShop=shopAlpha.color;
		// The backdrop tops out at 0.9 and goes to -0.1 when closing, which clamps to fully
		// transparent.
		colorShop.a=-i+0.9f; //background's opacity is different from other assets
		shopAlpha.color=Color.Lerp(shopAlpha.color,colorShop,Time.deltaTime*6f);
	}
	//this is used when returning to Toys screen from an ingame-triggered tutorial
	public void BackToToysFromGame(){
		previousPanel.Pop ();	
	}


	public void EnterCookieShop(){
		// Pushed so the back button or ExitCookieShop can restore the screen that was showing.
		previousPanel.Push(activePanel);
		cookieShop.SetActive(true);
		isEntering=true;
		shopAlpha.enabled=true;
		MenuButtonSoundHandler.instance.PlaySleighBellsSound();
		AnalyticsControl.CookieShopEnter ();
	}
	public void ExitCookieShop(){
		setAmounts(AppControl.GetCoins(),AppControl.GetCookies());
		if (previousPanel.Count > 0) {
			targetPanel = previousPanel.Pop ();
		}
		isEntering=false;
		MenuButtonSoundHandler.instance.PlayBackButtonsSound();
	}

	public void ChangePanel(GameObject toPanel){
		prevPanel = activePanel;
		setAmounts(AppControl.GetCoins(),AppControl.GetCookies());
		// When the menu was hidden for the game, it is reactivated and the game root turned off
		// before switching.
		if (!gameObject.activeSelf){
			gameObject.SetActive(true);
			SceneController.instance.root.SetActive (false);
		}

		targetPanel=toPanel;
		previousPanel.Push(activePanel);
		resources.SetActive(true);

		//if we are heading to Shelf, no ending circle for Workshop
		if(targetPanel.name=="ShelfScreen"){
			shelf.transform.localPosition = shelfStartPos;
			// The white circle is used only when leaving a visible calendar screen; otherwise the
			// circle is shown closed and opened after one second.
			if(activePanel.name == "CalendarScreen" && activePanel.activeSelf){//coming from calendar screen obviously should show white circle
				EndingCircle.instance.White();
			}else{
				EndingCircle.instance.OneHundred();	
				StartCoroutine(EndingCircleOpenDelay(1f));
			}
			//wake device, set full screen back
			Screen.sleepTimeout=SleepTimeout.SystemSetting;
				Screen.fullScreen=false;

		}
		else if(targetPanel.name=="WorkshopScreen"){//going to Workshop
			EndingCircle.instance.Open();
		}

		activePanel.SetActive(false);
		targetPanel.SetActive(true);
		activePanel=targetPanel;
	}
	IEnumerator EndingCircleOpenDelay(float delay){
		yield return new WaitForSeconds(delay);//Play a circle closing animation followed by resource gain		
		EndingCircle.instance.Open();
	}
	public void SetWSOldSize (float f) {
		wsOldSize = f;	
	}

	public float GetWSOldSize () {
		return wsOldSize;
	}

	public void LastPanel(){
		targetPanel=previousPanel.Pop();
		activePanel.SetActive(false);
		targetPanel.SetActive(true);
		prevPanel = activePanel;
		activePanel=targetPanel;
		// The resource bar is hidden only on the start screen.
		if(targetPanel.name == "StartScreen"){
			resources.SetActive(false);
		}
	}

	public void setAmounts(int targetGold, int targetCookies){
		currentGold=targetGold;
		currentCookies=targetCookies;

		//if cookies (hearts) are set to Infinity
		if (AppControl.IsUnlimitedCookies ()) {
			unlimitedCookies.enabled = true;
			cookies.text = string.Empty;
			cookies.enabled = false;
		} else {
			unlimitedCookies.enabled = false;
			cookies.enabled = true;
			cookies.text = currentCookies + "";
		}
		gold.text = currentGold+"";
	}

	public void StartLevel(Transform endingCircleTarget){
	prevPanel = activePanel;
	if(activePanel.name == "CalendarScreen"){ //on final level, during ending screen, reset toy stats to initial
			for (int i = 0; i < ToyUIManager.instance.myUIs.Length; i++) {
				ToyUIManager.instance.myUIs [i].UpdateImage ();
				// Every toy's abilities are reset to 30 before the level starts from the calendar
				// screen.
				ToyUIManager.instance.myUIs [i].UpdateAbilities (30);
				ToyUIManager.instance.myUIs [i].UpdateHealthLabel ();
				ToyUIManager.instance.myUIs [i].UpdateNameLabel ();
				ToyUIManager.instance.myUIs [i].UpdatePriceLabel ();
			}
		}


		StartCoroutine(LoadLevelWithLoadingScreen (endingCircleTarget));
	}

	private IEnumerator ResourceCanvas() {
		yield return new WaitForSeconds (1f);
		// Toggling the raycaster off and on after a delay makes it pick up the current UI layout;
		// the shop version does the same on its parent canvas.
		resources.gameObject.GetComponent<GraphicRaycaster>().enabled=false;
		resources.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
	}
	private IEnumerator CookieShopCanvas() {
		yield return new WaitForSeconds (0.2f);
		cookieShop.transform.parent.GetComponent<GraphicRaycaster>().enabled=false;
		cookieShop.transform.parent.GetComponent<GraphicRaycaster>().enabled=true;	
	}
	IEnumerator LoadLevelWithLoadingScreen (Transform endingCircleTarget) {

		if(endingCircleTarget != null) {
			EndingCircle.instance.Close(endingCircleTarget.position);//the only place where "Close" is called for EndingCircle
			// Waits for the closing circle before hiding the menu; with a null target the scene
			// switches at once.
			yield return new WaitForSeconds(1.5f);
		}
		previousPanel.Push(activePanel);
		activePanel.SetActive(false);
		gameObject.SetActive(false);
		//it rearched this if right after app-launch directly into "shelf" screen
		if (!SceneController.instance) {
			// Scene 0 is loaded first, and targetScene 2 records that the game should follow the
			// menu.
			targetScene = 2; // load menu then game
			Application.LoadLevel (0);
		} else {
			bool characterSelectActive;
			if (CharacterSelectMenu.instance != null) { //means that a character was set
				characterSelectActive = CharacterSelectMenu.instance.active;
			} else {
				characterSelectActive = false;
			}
			//tier 1  (first launch)
			//when we start the game the very first time, we have no toys, we dont even have s shelf screen. And Op.characterStep = 0, we don't want to meet "Level 1" button before "Level 1" opens
			//CharacterSelectMenu.instance.active is for the case when we just selected a character and want to start a level. We don't use Op.characterStep here, because at this time it will be 1 (means we went to the first level recepie workshop)
			if (Op.isFirstSession || characterSelectActive) {
				SceneController.instance.root.SetActive (true);
			} else { //tier 2
				SceneController.instance.GoToGame ();//the only place where "SceneController.instance.GoToGame()" is called for MenuManager
			}
		}
	}
	public void SetEnabledToysCounter(){
		enabledToysCounter = 0;
		for( var i = 0;i<ToyManager.instance.myToys.GetLength(0);i++){
			if(ToyManager.instance.myToys[i].isEnabled)
				enabledToysCounter++;
		}
	}
	public void FromSelectToShelf(GameObject toPanel){
		setAmounts(AppControl.GetCoins(),AppControl.GetCookies());
		ChangePanel(toPanel);
	}
}
