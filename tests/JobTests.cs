using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

// One test a job of ../shared/jobs.md, started as the player starts it: scene 0 loaded, buttons clicked, taps,
// keys and frames run. Each starts from empty PlayerPrefs and a seeded Random.
public class JobTests : IDisposable {

	public JobTests () {
		PlayerPrefs.DeleteAll ();
		Random.InitState (1);
	}

	public void Dispose () {
		Screen.Setup (1920, 1080, 96);
		UnityEngine.Advertisements.Advertisement.ready = true;
		Assert.Empty (Engine.exceptions);
	}

	// The player's start: scene 0, the menu, the start button and the calendar a second later.
	static MenuManager Calendar () {
		Host.Start ();
		Host.Wait (0.5f);
		Assert.Equal ("clicked StartButton", Host.Click ("StartButton"));
		Host.Wait (1.1f);
		return MenuManager.instance;
	}

	static void Click (string name, float wait = 0.1f) {
		Assert.Equal ("clicked " + name, Host.Click (name));
		Host.Wait (wait);
	}

	static bool Shown (string name) {
		return Host.Find (name) != null;
	}

	// The shelf's play button: the circle closes, scene 0 loads the game scene and its character select (2 slots).
	static void CharacterSelect () {
		Calendar ();
		Click ("ShelfButton");
		Click ("PlayButton", 3);
	}

	// A run past the tutorial: the Snowman (slot 0, key R) and the Penguin (slot 1, key E) picked on the carousel.
	static CharacterScript[] Run () {
		PlayerPrefs.SetInt ("tutorial", 1);
		CharacterSelect ();
		Click ("SelectButton Snowman", 1);
		Click ("SelectButton Penguin", 1);
		Click ("CharacterSelectStartButton");
		return CharacterSelectMenu.instance.characterList.ToArray ();
	}

	// Runs frames until the condition holds, at most the given seconds.
	static void Until (Func<bool> done, float seconds) {
		for (int i = 0; !done () && i < seconds / Host.FrameTime; i++) Engine.Frame (Host.FrameTime);
		Assert.True (done ());
	}

	// A toy with hearts missing: Toy.Awake heals a toy under repair whose end has passed, so the saved end lies ahead.
	static void Hurt (string toy, int health) {
		AppControl.BuyCharacter (toy, health);
		AppControl.SetExpirationTime (toy, 60, true);
	}

	// What the store stand-in and the ads print while the action runs.
	static string Said (Action action) {
		TextWriter old = Console.Out;
		var log = new StringWriter ();
		Console.SetOut (log);
		try { action (); } finally { Console.SetOut (old); }
		return log.ToString ();
	}

	// M1: the loading scene loads the menu; the start button shows the calendar a second later; quality is measured
	// after 3 s (1/60 s frames: 60 fps, level 4) and a 400 dpi screen renders at half resolution.
	[Fact]
	public void M1_BootShowsTheCalendar () {
		Host.SetScreen (1440, 2560, 400);
		MenuManager menu = Calendar ();
		Assert.Equal ("CalendarScreen", menu.activePanel.name);
		Assert.True (Shown ("CalendarScreen") && !Shown ("StartScreen"));
		Host.Wait (2);
		Assert.Equal (4, PlayerPrefs.GetInt ("QualityLevel"));
		Assert.Equal (720, Screen.width);
		// The menu scene loaded again leaves one menu; a first launch measured at 48 fps gets level 3.
		Engine.LoadScene (1);
		Assert.Single (Engine.Roots.FindAll (root => root.name == "MenuCanvas"));
		Assert.Empty (Engine.exceptions);
		PlayerPrefs.DeleteAll ();
		Host.Start ();
		for (int i = 0; i < 160; i++) Engine.Frame (1 / 48f);
		Assert.Equal (3, PlayerPrefs.GetInt ("QualityLevel"));
	}

	// M2: the bar shows the saved gold and cookies; shelf and back (shelf → calendar), return (last panel); a 4:3
	// window pulls the camera back from 10 to 10 / 0.75.
	[Fact]
	public void M2_MenuNavigationAndTheResourceBar () {
		AppControl.AddCoins (120);
		AppControl.AddCookies (7);
		MenuManager menu = Calendar ();
		Assert.Equal ("120", menu.gold.text);
		Assert.Equal ("7", menu.cookies.text);
		Click ("ShelfButton");
		Assert.True (Shown ("ShelfScreen"));
		Click ("BackButton");
		Assert.Equal ("CalendarScreen", menu.activePanel.name);
		Click ("ReturnButton");
		Assert.Equal ("ShelfScreen", menu.activePanel.name);
		Host.SetScreen (1440, 1080, 96);
		Host.Wait (0.1f);
		Assert.Equal (-40 / 3f, menu.camera.transform.position.z, 3);
	}

	// M3: the first gift (150 coins) is saved on the first tap and counted up on the bar; the second tap goes to
	// the shelf and the end animation hides the present; the next opening gives the second gift.
	[Fact]
	public void M3_CalendarGiftCreditsCoins () {
		MenuManager menu = Calendar ();
		Click ("CalendarButton");
		Click ("PresentButton");
		Assert.Equal (150, AppControl.GetCoins ());
		Host.Wait (7.5f);
		Assert.Equal ("150", menu.gold.text);
		Click ("PresentButton", 1.1f);
		Assert.Equal ("ShelfScreen", menu.activePanel.name);
		Assert.False (Shown ("Gift"));
		Assert.Equal (1, PlayerPrefs.GetInt ("giftIndex"));
		// A cookie batch sent while coins fly puts the coins away and flies only its own amount.
		FlyingCoins fly = FlyingCoins.instance;
		fly.MoveCoins (Vector2.zero, Vector2.one, 50, Vector2.one);
		Host.Wait (0.1f);
		fly.MoveCookies (Vector2.zero, Vector2.one, 10, Vector2.one);
		int coins = 0, cookies = 0;
		foreach (SpriteRenderer item in fly.GetComponentsInChildren<SpriteRenderer> ())
			if (item.sprite == fly.coinImage.sprite) coins++; else if (item.sprite == fly.cookieImage.sprite) cookies++;
		Assert.Equal (new[] { 0, 10 }, new[] { coins, cookies });
		// Tapped on before the bar counts up, the gift still ends the bar at the saved total.
		PlayerPrefs.DeleteAll ();
		menu = Calendar ();
		Click ("CalendarButton");
		Click ("PresentButton", 2.5f);
		Click ("PresentButton", 7);
		Assert.Equal ("150", menu.gold.text);
	}

	// M4: the shelf scrolls to the row of the first locked toy (the Soldier's, the last row: 0); buying the Soldier
	// (100) takes the coins and owns it; the Horse (5000) shows the inactive gold button.
	[Fact]
	public void M4_ShelfBuysAToyForGold () {
		AppControl.AddCoins (150);
		MenuManager menu = Calendar ();
		Click ("ShelfButton", 2);
		Assert.Equal (0, Host.Find ("ShelfScreen").GetComponent<ScrollRect> ().verticalNormalizedPosition);
		Click ("GoldButton Soldier");
		Assert.Equal (50, AppControl.GetCoins ());
		Assert.Equal ("50", menu.gold.text);
		Assert.True (AppControl.CharacterIsBuyed ("characterSoldier"));
		Assert.True (Shown ("InactiveGoldButton Horse") && !Shown ("GoldButton Soldier"));
		// A shelf of six cards (the Horse locked in its second row) scrolls to that row too.
		ToyUI[] six = new ToyUI[6];
		Array.Copy (ToyUIManager.instance.myUIs, six, 6);
		ToyUIManager.instance.myUIs = six;
		Click ("BackButton");
		Click ("ShelfButton", 2);
		Assert.Equal (0, Host.Find ("ShelfScreen").GetComponent<ScrollRect> ().verticalNormalizedPosition);
	}

	// M5: the cookie shop grows in with the store's price and the pack's amount; the back button closes it.
	[Fact]
	public void M5_CookieShopOpensAndCloses () {
		MenuManager menu = Calendar ();
		Click ("CookieShopButton", 1);
		Assert.True (menu.cookieShop.transform.localScale.x > 1.08f);
		Assert.Equal ("$0.99", Host.Find ("CookiePack small").GetComponent<SimpleInAppPurchase> ().priceLabel.text);
		Assert.Equal ("15", Host.Find ("CookiePack small").GetComponent<SimpleInAppPurchase> ().amountLabel.text);
		Click ("BackButton", 2);
		Assert.False (menu.cookieShop.activeSelf);
		Assert.Equal ("CalendarScreen", menu.activePanel.name);
		// Closed by the back button, the shop takes only its own entry off the back stack.
		Click ("ShelfButton");
		Click ("WorkshopButton");
		Click ("CookieShopButton", 1);
		Click ("BackButton", 2);
		Click ("ReturnButton");
		Assert.Equal ("ShelfScreen", menu.activePanel.name);
	}

	// M6: a toy's money button: the store refuses an unpaid purchase; once paid the toy is owned and its card redrawn.
	[Fact]
	public void M6_RealMoneyToyPurchase () {
		Calendar ();
		Click ("ShelfButton");
		Assert.Contains ("Product Purchase Failed", Said (() => Click ("MoneyButton Teddy")));
		Assert.False (AppControl.CharacterIsBuyed ("characterTeddy"));
		AndroidInAppPurchaseManager.MarkPaid (GameBillingManager.TEDDY);
		Click ("MoneyButton Teddy");
		Assert.True (AppControl.CharacterIsBuyed ("characterTeddy"));
		Assert.False (Shown ("MoneyButton Teddy"));
	}

	// M7: the carousel clones the owned toys' cards and highlights the centred one; a card's click moves the strip,
	// its select button fills the highlighted slot; the shelf button leaves.
	[Fact]
	public void M7_CarouselSelectsAToy () {
		CharacterSelect ();
		Assert.True (Shown ("ToyCard Snowman(Clone)") && Shown ("ToyCard Penguin(Clone)") && !Shown ("ToyCard Teddy(Clone)"));
		Assert.Equal (1, Host.Find ("ToyCard Snowman(Clone)").GetComponent<ToyUI> ().selectedBG.color.a, 3);
		Click ("ClickSelect Penguin", 1);
		Assert.Equal (1, ToyUIManager.instance.toyIndex);
		Assert.Equal (1, Host.Find ("ToyCard Penguin(Clone)").GetComponent<ToyUI> ().selectedBG.color.a, 3);
		Click ("SelectButton Penguin");
		Assert.Equal ("characterPenguin", CharacterSelectMenu.instance.characterList [0].name);
		Click ("FromSelectToShelfButton");
		Assert.Equal ("ShelfScreen", MenuManager.instance.activePanel.name);
	}

	// M8: a damaged Snowman (1 of 3 hearts, 20 s a heart) goes to the workshop; a heart comes back after 20 s; the
	// skip button takes a cookie a missing heart, ends the repair and the door opens.
	[Fact]
	public void M8_RepairInTheWorkshop () {
		Hurt ("characterSnowman", 1);
		AppControl.BuyCharacter ("characterPenguin", 2);
		CharacterSelect ();
		Assert.Equal (2, AppControl.GetCharacterHealth ("characterPenguin"));
		Click ("RepairButton Snowman");
		Assert.Equal ("WorkshopScreen", MenuManager.instance.activePanel.name);
		Host.Wait (20.5f);
		Assert.Equal (2, AppControl.GetCharacterHealth ("characterSnowman"));
		AppControl.AddCookies (5);
		Click ("SkipButton Snowman", 1);
		Assert.Equal (4, AppControl.GetCookies ());
		Assert.Equal (3, AppControl.GetCharacterHealth ("characterSnowman"));
		Assert.Equal (0, PlayerPrefs.GetInt ("characterSnowmanbeingRepaired"));
		Assert.True (Host.Find ("Door").GetComponent<Door> ().moveNow);
	}

	// M9: a skip without cookies opens the pop-up; while the ad plays (5 s) its backdrop covers the menu and time
	// stands; watched to the end it gives 5 cookies, saved and shown.
	[Fact]
	public void M9_PopUpWatchesAnAdForCookies () {
		Hurt ("characterSnowman", 1);
		PlayerPrefs.SetInt ("characterSnowmanbeingRepaired", 1);
		MenuManager menu = Calendar ();
		Click ("ShelfButton");
		Click ("WorkshopButton");
		Click ("SkipButton Snowman");
		Assert.True (Shown ("PopUpContainer"));
		Click ("WatchAdButton", 1);
		Assert.False (Shown ("PopUpContainer"));
		Assert.True (Host.Find ("AdsBackdrop").GetComponent<Image> ().enabled);
		Assert.Equal (0, Time.timeScale);
		Host.Wait (6);
		Assert.Equal (1, Time.timeScale);
		Assert.Equal (5, AppControl.GetCookies ());
		Assert.Equal ("5", menu.cookies.text);
		// While the next ad loads the pop-up's ad button is off; an ad lost after it opened shows "please wait".
		AppControl.TakeCookies (5);
		Click ("SkipButton Snowman");
		Assert.Equal ("WatchAdButton is not interactable", Host.Click ("WatchAdButton"));
		Host.Wait (20);
		Click ("ExitPopUpButton");
		Click ("SkipButton Snowman");
		UnityEngine.Advertisements.Advertisement.ready = false;
		Click ("WatchAdButton", 1);
		Assert.True (Shown ("PleaseWaitContainer"));
	}

	// M10: the music button mutes the themes and the menu theme, the sound button the effects; the option click plays.
	[Fact]
	public void M10_SoundSettingsMute () {
		Calendar ();
		Click ("MusicButton");
		Click ("SoundButton");
		Assert.True (CommonSoundHandler.isMusicMuted && CommonSoundHandler.isSoundMuted);
		foreach (AudioSource source in Host.Find ("Music").GetComponents<AudioSource> ()) Assert.True (source.mute);
		Assert.True (Host.Find ("MenuSounds").GetComponents<AudioSource> () [1].mute);
		Assert.True (Host.Find ("OptionSounds").GetComponent<AudioSource> ().isPlaying);
		Click ("CookieShopButton");
		Assert.False (Host.Find ("MenuSounds").GetComponent<AudioSource> ().isPlaying);
	}

	// M11: the maps show their own active state (the third is off) and apply a changed one.
	[Fact]
	public void M11_MapsApplyTheirActiveState () {
		Calendar ();
		Assert.True (Shown ("Map1") && Shown ("Map2") && !Shown ("Map3"));
		MapManager.instance.myMaps [2].active = true;
		MapManager.instance.SetActiveMaps ();
		Assert.True (Shown ("Map3"));
	}

	// G1: the shelf's play button loads scene 2 through scene 0 (targetScene 2), hides the menu and turns on the
	// character select; its back button returns to the shelf.
	[Fact]
	public void G1_PlayLoadsTheGameScene () {
		CharacterSelect ();
		Assert.Equal (2, MenuManager.targetScene);
		Assert.True (SceneController.instance != null && SceneController.instance.root.activeSelf);
		Assert.False (MenuManager.instance.gameObject.activeSelf);
		Assert.True (CharacterSelectMenu.instance.active);
		Click ("BackToShelfButton", 1.6f);
		Assert.True (MenuManager.instance.gameObject.activeSelf && !SceneController.instance.root.activeSelf);
		Assert.Equal ("ShelfScreen", MenuManager.instance.activePanel.name);
	}

	// G2: two slots (seeded pick) at the two-player speed 1.1; start waits for both; the first run shows a tutorial
	// hand a toy, and the map starts once both have jumped; the run's music plays.
	[Fact]
	public void G2_CharacterSelectAndTutorial () {
		CharacterSelect ();
		Assert.True (Shown ("PlaceHolder1") && !Shown ("PlaceHolder2"));
		Assert.Equal (1.1f, Time.timeScale, 4);
		Click ("SelectButton Snowman", 1);
		Click ("CharacterSelectStartButton");
		Assert.Null (CharacterSelectMenu.instance.characterList [1]);
		Click ("SelectButton Penguin", 1);
		Click ("CharacterSelectStartButton");
		Assert.True (Shown ("Hand0") && Shown ("Hand1") && !Shown ("Hand2"));
		Assert.True (MapGenerator.instance.characterSelect);
		Host.Key ("R");
		Host.Key ("E");
		Assert.False (MapGenerator.instance.characterSelect);
		Assert.True (Host.Find ("Music").GetComponent<AudioSource> ().isPlaying);
	}

	// G3: the map places filler, gold, normal and complex chunks ahead of the camera, returns passed ones
	// to their pools (the start chunk is only renamed) and gives each chunk its terrain path; the camera follows the
	// camera line.
	[Fact]
	public void G3_EndlessMap () {
		Run ();
		Host.Wait (15);
		MapGenerator map = MapGenerator.instance;
		Assert.Null (map.generatedChunks [0]);
		Assert.Equal ("Start 0 - not used", map.startChunk.name);
		Assert.False (map.startChunk.gameObject.activeSelf);
		string names = "";
		foreach (Chunk chunk in map.generatedChunks) if (chunk != null) names += chunk.name + ",";
		foreach (string kind in new[] { "Filler", "Gold", "Normal", "Complex" }) Assert.Contains (kind, names);
		Transform camera = CameraScript.instance.cachedTransform;
		Assert.True (map.exitPosition.x > camera.position.x + 64);
		Assert.Equal (map.GetCameraPosition (camera.position.x).y, camera.position.y, 3);
		int paths = 0;
		foreach (Ferr2D_Path path in Host.Find ("FerrController").GetComponentsInChildren<Ferr2D_Path> ())
			if (path.builtVerts.Length > 0) paths++;
		Assert.True (paths > 4);
	}

	// G4: R jumps the Snowman; a tap on the Penguin jumps it; both land back on the snow; the first spike or wall hit
	// costs a heart and the toy respawns ahead on the ground.
	[Fact]
	public void G4_RunningJumpingAndRespawn () {
		CharacterScript[] toys = Run ();
		Host.Wait (1);
		Host.Key ("R");
		Host.Tap ((Vector2)Host.ScreenPoint (toys [1].gameObject));
		Host.Wait (0.3f);
		Assert.True (toys [0].transform.position.y > 2 && toys [1].transform.position.y > 2);
		Host.Wait (2);
		Assert.True (toys [0].transform.position.y == 1 && toys [1].transform.position.y == 1);
		Until (() => toys [0].health < 3, 60);
		Assert.True (toys [0].immortal);
		float x = toys [0].transform.position.x;
		Until (() => !toys [0].immortal, 10);
		Assert.True (toys [0].transform.position.x > x);
		Assert.Equal (2, toys [0].health);
	}

	// G5: coins and the cookie of the gold chunks are collected: coins count for the run and show on the digits,
	// the cookie is saved; the health bars show each toy's hearts.
	[Fact]
	public void G5_PickupsAndScore () {
		Run ();
		Until (() => AppControl.GetCookies () == 1, 20);
		Host.Wait (0.5f);
		ScoreInterface score = Interface.instance.GetComponentInChildren<ScoreInterface> ();
		string shown = "";
		foreach (Image digit in score.digitObjects) if (digit.enabled) shown = digit.sprite.name.Substring (6) + shown;
		Assert.True (Op.instance.currentCoins > 0);
		Assert.Equal (Op.instance.currentCoins.ToString (), shown);
		int[] hearts = new int[2];
		for (int i = 0; i < 2; i++)
			foreach (Image heart in Interface.instance.healthBars [i].heartImage) if (heart.enabled) hearts [i]++;
		Assert.Equal (new[] { 3, 4 }, hearts);
	}

	// G6: a saved average of 0.6 with two toys starts at 0.6 * 0.85 - 0.05 = 0.46 and climbs; the bursts then placed are those
	// of 30-100 (with mountains).
	[Fact]
	public void G6_DifficultyAndBackgrounds () {
		PlayerPrefs.SetInt ("diffAvg2", 60);
		Run ();
		float start = Op.instance.difficulty;
		Assert.InRange (start, 0.46f, 0.47f);
		Host.Wait (6);
		Assert.True (Op.instance.difficulty > start);
		int mountains = 0;
		foreach (GameObject go in Host.All (true)) if (go.name == "Mountains" && go.transform.position.x > 75) mountains++;
		Assert.True (mountains > 1);
	}

	// G7: the pause button stops time and mutes the music, resume restores both; the app's pause pauses a few
	// frames later; record arms and its stop button leaves the game paused.
	[Fact]
	public void G7_Pause () {
		CharacterScript[] toys = Run ();
		Click ("PauseButton");
		Assert.True (PauseMenu.instance.paused && Shown ("PauseContainer"));
		Assert.Equal (0, Time.timeScale);
		Assert.True (CommonSoundHandler.isMusicMuted);
		float x = toys [0].transform.position.x;
		Host.Wait (1);
		Assert.Equal (x, toys [0].transform.position.x);
		Click ("ResumeButton");
		Assert.Equal (1.1f, Time.timeScale, 4);
		Assert.False (CommonSoundHandler.isMusicMuted);
		Host.Send ("OnApplicationPause", true);
		Host.Wait (0.1f);
		Assert.True (PauseMenu.instance.paused);
		Click ("RecordButton");
		Click ("ResumeButton");
		Click ("StopRecordButton");
		Assert.True (PauseMenu.instance.paused && !Shown ("StopRecordButton"));
		// Resumed while the theme fades out, the music starts a theme that plays on.
		Click ("ResumeButton");
		AudioSource loop = Host.Find ("Music").GetComponents<AudioSource> () [1];
		Until (() => loop.volume < 1, 40);
		Click ("PauseButton");
		Click ("ResumeButton", 12);
		Assert.True (loop.isPlaying);
	}

	// G8: toys with one heart left: the first hit ends the run: the ending plays, the run's coins are saved, the
	// difficulty average saved, the menu's shelf shown, the hurt toy goes to repair; play again restarts the scene.
	[Fact]
	public void G8_GameOver () {
		Hurt ("characterSnowman", 1);
		Hurt ("characterPenguin", 1);
		CharacterScript[] toys = Run ();
		Until (() => Time.timeScale == 0, 60);
		int coins = Op.instance.currentCoins;
		CharacterScript hurt = toys [0].health == 0 ? toys [0] : toys [1];
		Until (() => MenuManager.instance.gameObject.activeSelf, 3);
		Assert.Equal ("ShelfScreen", MenuManager.instance.activePanel.name);
		Assert.Equal (coins, AppControl.GetCoins ());
		Assert.Equal (1, PlayerPrefs.GetInt ("diffAmount"));
		Assert.Equal (1, PlayerPrefs.GetInt (hurt.name + "beingRepaired"));
		Assert.Equal (0, AppControl.GetCharacterHealth (hurt.name));
		Click ("PlayButton", 2);
		Assert.True (CharacterSelectMenu.instance.active && SceneController.instance.root.activeSelf);
		Assert.Equal (0, Op.instance.currentCoins);
	}

	// G9: DLog shows only the enabled log types; the snow blocks' markers are hidden; the desktop mouse starts
	// hidden and follows the mouse when shown; an environment chunk's flag animates at a random speed (1-1.5) and its
	// spawned snowman from the phase of its x (0.1 x); the camera's bleach bypass blends by Amount, or copies at 0.
	[Fact]
	public void G9_SmallParts () {
		Run ();
		Assert.Equal ("", Said (() => DLog.Log ("hidden", "warning")));
		Assert.Contains ("shown", Said (() => DLog.Log ("shown", "analytics")));
		Assert.False (Host.Find ("Snow").GetComponentInChildren<SpriteRenderer> ().enabled);
		Assert.False (Shown ("DesktopMouse"));
		GameObject mouse = null;
		foreach (GameObject go in Host.All (false)) if (go.name == "DesktopMouse") mouse = go;
		mouse.SetActive (true);
		Input.SetMouse (new Vector3 (960, 540), false);
		Host.Wait (0.1f);
		Assert.Equal (CameraScript.instance.WorldPosition (new Vector3 (960, 540)), mouse.transform.position);
		Op.instance.environmentChunk = 100;
		Until (() => Host.Find ("Flag") != null, 30);
		Host.Wait (0.1f);
		Assert.InRange (Host.Find ("Flag").GetComponent<Animator> ().speed, 1.001f, 1.5f);
		GameObject snowman = Host.Find ("Snowman(Clone)");
		float phase = snowman.transform.position.x * 0.1f % 1;
		Assert.InRange (snowman.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).normalizedTime - phase, 0, 0.1f);
		Camera camera = CameraScript.instance.GetComponent<Camera> ();
		camera.Render ();
		Assert.Equal (0.3f, camera.lastOutput.blitMaterial.GetFloat ("_Amount"));
		camera.GetComponent<Colorful.BleachBypass> ().Amount = 0;
		camera.Render ();
		Assert.Null (camera.lastOutput.blitMaterial);
	}
}
