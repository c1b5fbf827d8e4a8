/*
 * Builds the menu scene in code through Create. Each object comes from the Build helpers and gets
 * its components, and their public fields and button callbacks are filled with objects made
 * alongside it. The toy table drives both the kept Toy objects with their character prefabs and
 * the shelf cards. Both are made in table order, so card i shows toy i. Create builds the canvas,
 * screens, shop and overlays itself and passes the objects to helpers for the sounds, toys, cards,
 * workshop, present and carousel. Many callbacks close over locals of Create, so one call builds
 * one connected menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Scene 1: the menu. The canvas (MenuManager, kept across loads) with the start, calendar, shelf and workshop
// screens, resource bar, cookie shop, pop-up and overlays; and a kept root with ToyManager and its toys, billing,
// the sound handlers and the character select carousel.
public static class MenuScene {

	// Toy: name, force-enabled, gold price, real-money id, max health, double jump, wall break, coin magnet.
	// Rows of four on the shelf; the gift list unlocks the Elf.
	static readonly object[][] toys = {
		new object[] { "Snowman", true, 0, null, 3, true, false, false },
		new object[] { "Penguin", true, 0, null, 4, false, false, true },
		new object[] { "Teddy", false, 0, GameBillingManager.TEDDY, 5, true, true, true },
		new object[] { "JackFrost", false, 0, GameBillingManager.JACK, 4, true, true, false },
		new object[] { "Soldier", false, 100, null, 4, false, true, false },
		new object[] { "Horse", false, 5000, null, 5, true, false, true },
		new object[] { "Elf", false, 0, null, 3, false, false, false },
		new object[] { "Piney", false, 0, GameBillingManager.PINEY, 4, false, true, true } };

	// Canvas units are pixels of a 1920x1080 screen, seen by the menu camera 10 units away.
	static readonly float pixel = (float)(20 * Math.Tan (Math.PI / 6) / 1080);

	public static void Create () {
		var canvasGo = Build.Ui ("MenuCanvas", null);
		// pixel is 20·tan 30°/1080, about 0.010692. A camera 10 units away with Unity's default
		// 60° vertical field of view sees 2·10·tan 30° ≈ 11.547 units of height, and 11.547/1080
		// makes one canvas unit one pixel of that height.
		canvasGo.transform.localScale = Vector3.one * pixel;
		var canvas = canvasGo.AddComponent<Canvas> ();
		// Matches the 10 units in pixel; the camera below sits at that same distance.
		canvas.planeDistance = 10;
		canvasGo.AddComponent<GraphicRaycaster> ();
		var menu = canvasGo.AddComponent<MenuManager> ();
		var calendar = canvasGo.AddComponent<CalendarManager> ();
		var uis = canvasGo.AddComponent<ToyUIManager> ();
		Transform c = canvasGo.transform;

		// The kept root: created after the canvas and with the toys before ToyManager, which wake in that order.
		var keep = Build.Obj ("DontDestroyObject");
		var manager = Build.Obj ("Manager", keep.transform);
		manager.AddComponent<GameBillingManager> ();
		manager.AddComponent<AdaptivePerformanceSetting> ();
		Sounds (manager.transform);
		var toyList = new Toy[toys.Length];
		var toysGo = Build.Obj ("Toys", manager.transform);
		// MakeToy reads one row each, so toyList keeps the table's order, and the shelf cards
		// below take toyList [i] by the same index.
		for (int i = 0; i < toys.Length; i++) toyList [i] = MakeToy (toysGo.transform, toys [i]);
		Build.Obj ("ToyManager", manager.transform).AddComponent<ToyManager> ().myToys = toyList;

		var camGo = Build.Obj ("MenuCamera", c);
		// The camera is a child of the scaled canvas, so its local z is in canvas units:
		// -10/0.010692 ≈ -935.3 units, times the canvas scale, puts it 10 world units in front.
		camGo.transform.localPosition = new Vector3 (0, 0, -10 / pixel);
		canvas.worldCamera = camGo.AddComponent<Camera> ();

		var start = Build.Ui ("StartScreen", c);
		// The calendar, shelf and workshop screens pass false to Build.Ui, unlike the start
		// screen, which is the panel menu.activePanel starts on.
		var calendarScreen = Build.Ui ("CalendarScreen", c, false);
		var shelfScreen = Build.Ui ("ShelfScreen", c, false);
		var workshop = Build.Ui ("WorkshopScreen", c, false);
		menu.activePanel = start;
		menu.calendarScreen = calendarScreen;
		menu.workshop = workshop;
		calendar.shelfScreenObject = shelfScreen;

		var startAnim = start.AddComponent<Animation> ();
		// With playAutomatically off, the start camera clip plays only when something calls this
		// Animation.
		startAnim.playAutomatically = false;
		startAnim.clip = Build.Anim ("start camera", 1);
		var startGame = start.AddComponent<StartGame> ();
		// The button sound plays first, then StartNow is handed the calendar screen.
		Build.Button ("StartButton", start.transform, () => {
			MenuButtonSoundHandler.instance.PlayStartButtonSound ();
			startGame.StartNow (calendarScreen);
		});

		// Resource bar and sound options.
		var res = Build.Ui ("Resources", c, false);
		res.AddComponent<GraphicRaycaster> ();
		menu.resources = res;
		menu.gold = At (Build.Text ("GoldText", res.transform), -800, 480);
		menu.cookies = At (Build.Text ("CookiesText", res.transform), -600, 480);
		// The unlimited cookies text sits at exactly the same spot as the cookies count, (-600,
		// 480), so the two overlap.
		menu.unlimitedCookies = At (Build.Text ("UnlimitedCookiesText", res.transform, "∞"), -600, 480);
		At (Build.Button ("CookieShopButton", res.transform, menu.EnterCookieShop), -450, 480);
		At (Build.Button ("BackButton", res.transform, menu.OnBackButton), -880, -460);
		var options = Build.Ui ("Options", c);
		options.transform.localPosition = new Vector3 (850, 480);
		Build.Button ("MusicButton", options.transform, () => {
			// Each option button passes the current muted flag to CommonSoundHandler, then plays
			// the mute click through the option handler.
			CommonSoundHandler.MusicButtonPressed (CommonSoundHandler.isMusicMuted);
			OptionButtonSoundHandler.instance.PlayMuteButtonSound ();
		});
		Build.Button ("SoundButton", options.transform, () => {
			CommonSoundHandler.SoundButtonPressed (CommonSoundHandler.isSoundMuted);
			OptionButtonSoundHandler.instance.PlayMuteButtonSound ();
		});

		// Calendar: the gift button, the tutorial hand and the maps.
		Transform cal = calendarScreen.transform;
		var gifts = calendarScreen.AddComponent<GiftManager> ();
		gifts.giftAlpha = Build.Image ("GiftAlpha", cal, "gift backdrop");
		var place = Build.Ui ("GiftPlace", cal);
		var maps = Build.Obj ("MapManager", cal).AddComponent<MapManager> ();
		maps.myMaps = new Map[3];
		for (int i = 0; i < 3; i++) {
			// Maps are named Map1 to Map3 with the sprites calendar map 1 to 3. active is true for
			// i 0 and 1 and false for i 2, and Map.SetMapActive applies that flag to its object.
			maps.myMaps [i] = Build.Image ("Map" + (i + 1), maps.transform, "calendar map " + (i + 1)).gameObject.AddComponent<Map> ();
			maps.myMaps [i].active = i < 2;
		}
		var hand = Build.Image ("GiftTutorial", cal, "tutorial hand 1");
		var tutorial = hand.gameObject.AddComponent<GiftTutorial> ();
		tutorial.image = hand;
		// sprite1 is the sprite the hand image was built with; sprite2 is a second sprite loaded
		// by name.
		tutorial.sprite1 = hand.sprite;
		tutorial.sprite2 = Build.Sprite ("tutorial hand 2");
		// One click opens the gift at GiftPlace and then calls the tutorial's In.
		Build.Button ("CalendarButton", cal, () => {
			gifts.OpenGift (place);
			tutorial.In ();
		});
		At (Build.Button ("ShelfButton", cal, () => menu.ChangePanel (shelfScreen)), 700, -400);
		// ReturnButton goes back through menu.LastPanel instead of naming a fixed screen.
		At (Build.Button ("ReturnButton", cal, menu.LastPanel), -700, -400);

		// Shelf: the toy cards, scrolled by the shelf animation, and the way to the game and the workshop.
		var shelf = shelfScreen.AddComponent<ShelfScreen> ();
		var scroll = shelfScreen.AddComponent<ScrollRect> ();
		((RectTransform)shelfScreen.transform).sizeDelta = new Vector2 (1200, 600);
		var content = Build.Ui ("Shelf", shelfScreen.transform);
		((RectTransform)content.transform).sizeDelta = new Vector2 (1200, 900);
		content.AddComponent<ShelfImage> ();
		scroll.content = (RectTransform)content.transform;
		shelf.scrollRect = scroll;
		shelf.image = scroll.content;
		menu.shelf = content;
		shelf.animation = shelfScreen.AddComponent<Animation> ();
		shelf.animation.playAutomatically = false;
		shelf.animation.clip = Build.Anim ("shelf scroll", 1);
		// The empty path binds the curve to the ShelfScreen on the screen object itself. Its ratio
		// goes linearly from 0 at 0 s to 1 at 1 s while the clip plays.
		shelf.animation.clip.SetCurve ("", typeof (ShelfScreen), "ratio", AnimationCurve.Linear (0, 0, 1, 1));
		var cards = new ToyUI[toys.Length];
		// Cards go four to a row, 300 units apart. x = -450 + 300·(i % 4) gives -450, -150, 150
		// and 450, and y = 150 - 300·(i / 4) gives 150, then -150. Horse, i = 5, lands at (-150,
		// -150).
		for (int i = 0; i < toys.Length; i++)
			cards [i] = Card (toyList [i], content.transform, -450 + 300 * (i % 4), 150 - 300 * (i / 4), workshop);
		uis.myUIs = cards;
		// play is declared before the lambda that reads it. The lambda runs only on a click, after
		// the assignment, so play.transform is the button's own transform.
		Button play = null;
		play = At (Build.Button ("PlayButton", shelfScreen.transform, () => menu.StartLevel (play.transform)), 800, -400);
		At (Build.Button ("WorkshopButton", shelfScreen.transform, () => menu.ChangePanel (workshop)), -800, -400);

		Workshop (workshop, menu);

		// Cookie shop: one card per cookie pack, under a raycaster that the shop refreshes.
		var shopCanvas = Build.Ui ("ShopCanvas", c);
		shopCanvas.AddComponent<GraphicRaycaster> ();
		menu.shopAlpha = Build.Image ("ShopBackdrop", shopCanvas.transform, "shop backdrop");
		menu.shopAlpha.enabled = false;
		var shop = Build.Ui ("CookieShop", shopCanvas.transform, false);
		// The shop starts at zero scale, and after its cards are built every Image under it gets
		// alpha 0, so nothing of it shows until its scale and alphas are changed.
		shop.transform.localScale = Vector3.zero;
		menu.cookieShop = shop;
		string[] packs = { GameBillingManager.COOKIE_SMALL, GameBillingManager.COOKIE_MEDIUM, GameBillingManager.COOKIE_LARGE, GameBillingManager.COOKIE_ULTIMATE };
		for (int i = 0; i < packs.Length; i++) {
			// size is each product id from its twelfth character on, and it names both the card
			// object and its sprite. An id shorter than 11 characters makes Substring throw.
			string size = packs [i].Substring (11);
			var pack = Build.Image ("CookiePack " + size, shop.transform, "cookie pack " + size).gameObject.AddComponent<SimpleInAppPurchase> ();
			// The four packs sit at x -450, -150, 150 and 450, the same spacing as the shelf
			// cards.
			pack.transform.localPosition = new Vector3 (-450 + 300 * i, 0);
			pack.productID = packs [i];
			pack.priceLabel = Build.Text ("Price", pack.transform);
			pack.amountLabel = Build.Text ("Amount", pack.transform);
			pack.buyButton = Build.Button ("BuyButton " + size, pack.transform, pack.InitiatePurchase);
		}
		Build.Button ("ExitCookieShopButton", shop.transform, menu.ExitCookieShop);
		RestorePurchases restore = null;
		// Same pattern as the play button: restore is assigned before any click can read it.
		restore = Build.Button ("RestorePurchasesButton", shop.transform, () => restore.Restore ()).gameObject.AddComponent<RestorePurchases> ();
		// The true argument includes inactive children. The backdrop is not under shop, so it
		// keeps its color and is hidden through enabled instead.
		foreach (var image in shop.GetComponentsInChildren<Image> (true)) image.color = new Color (1, 1, 1, 0);

		// The present, shown over the screens by GiftManager.OpenGift.
		var gift = MakeGift (c);
		gifts.thisGift = gift;
		// myGifts is filled by field name through Build.Set, with a list that Build.List makes of
		// the GiftData type nested in GiftManager. There are six gifts in this order, and the
		// third unlocks characterElf, the name MakeToy gives the Elf's prefab.
		Build.Set (gifts, "myGifts", Build.List (typeof (GiftManager), "GiftData",
			GiftData (Gift.GiftType.coin, 150, null),
			GiftData (Gift.GiftType.cookie, 5, null),
			GiftData (Gift.GiftType.character, 0, "characterElf"),
			GiftData (Gift.GiftType.coin, 100, null),
			GiftData (Gift.GiftType.cookie, 10, null),
			GiftData (Gift.GiftType.coin, 300, null)));

		var fly = Build.Obj ("FlyingCoins", c).AddComponent<FlyingCoins> ();
		fly.coinImage = Build.Art (fly.transform, "FlyingCoin", "coin");
		fly.cookieImage = Build.Art (fly.transform, "FlyingCookie", "cookie");

		var pop = Build.Ui ("PopUp", c).AddComponent<PopUpManager> ();
		pop.container = Build.Image ("PopUpContainer", pop.transform, "pop-up").gameObject;
		// The pop-up container starts inactive, and its three buttons are its children, so they
		// show only with it.
		pop.container.SetActive (false);
		pop.ShowVideoButton = Build.Button ("WatchAdButton", pop.container.transform, pop.WatchAdVideo);
		Build.Button ("CookieShopFromPopUpButton", pop.container.transform, pop.CookieShopFromPopUp);
		Build.Button ("ExitPopUpButton", pop.container.transform, pop.ExitPopUp);

		var wait = Build.Ui ("PleaseWait", c).AddComponent<PleaseWait> ();
		wait.container = Build.Ui ("PleaseWaitContainer", wait.transform);
		wait.backGround = Build.Image ("PleaseWaitBackground", wait.container.transform, "please wait backdrop");
		wait.backGround.color = new Color (0, 0, 0, 0.8f);
		wait.text = Build.Text ("PleaseWaitText", wait.container.transform, "Please wait...");

		var ads = Build.Ui ("AdsBackground", c).AddComponent<AdsBackground> ();
		ads.image = Build.Image ("AdsBackdrop", ads.transform, "ads backdrop");
		ads.image.color = new Color (0, 0, 0, 0.9f);
		ads.text = Build.Text ("AdsText", ads.transform, "Loading...");

		var circle = Build.Image ("EndingCircle", c, "ending circle").gameObject;
		circle.AddComponent<Animator> ();
		menu.cartonyEnding = circle.AddComponent<EndingCircle> ();
		var particle = Build.Obj ("BuyParticle", c).AddComponent<ParticleSystem> ();
		// With playOnAwake off, the particles play only when menu.buyParticle is started.
		particle.playOnAwake = false;
		menu.buyParticle = particle;

		// The carousel is built last, under the kept root rather than the canvas, with the menu
		// and shelf screen its button needs.
		Carousel (keep.transform, menu, shelfScreen);
	}

	/// <summary>
	/// Sets the local position in canvas units and returns the same component, so a Build call can
	/// be placed inline and still be stored or passed on.
	/// </summary>
	static T At<T> (T component, float x, float y) where T : Component {
		component.transform.localPosition = new Vector3 (x, y);
		return component;
	}

	static void Sounds (Transform parent) {
		var menuGo = Build.Obj ("MenuSounds", parent);
		// The two sources are added before the handler, so GetComponents in its Awake finds them:
		// sources [0] for sounds and [1] for the theme.
		menuGo.AddComponent<AudioSource> ();
		menuGo.AddComponent<AudioSource> ();
		var m = menuGo.AddComponent<MenuButtonSoundHandler> ();
		m.sleighBellsSound = Build.Clip ("sleigh bells", 1.2f);
		m.backButtonsSound = Build.Clip ("back button", 0.3f);
		m.startButtonSound = Build.Clip ("start button", 0.8f);
		m.gameOverSound = Build.Clip ("game over", 2.5f);
		m.selectDialSound = Build.Clip ("select dial", 0.2f);
		m.repairFailedSound = Build.Clip ("repair failed", 0.6f);
		m.getButtonSound = Build.Clip ("get button", 0.6f);
		m.repairSound = Build.Clip ("repair", 0.8f);
		m.selectCharacterSound = Build.Clip ("select character", 0.5f);
		m.menuTheme = Build.Clip ("menu theme", 40);

		var musicGo = Build.Obj ("Music", parent);
		musicGo.AddComponent<AudioSource> ();
		musicGo.AddComponent<AudioSource> ();
		var music = musicGo.AddComponent<MusicHandler> ();
		// themes is set by field name with two Theme values of the type nested in MusicHandler,
		// each an intro clip and a loop clip.
		Build.Set (music, "themes", Build.List (typeof (MusicHandler), "Theme",
			Build.Struct (typeof (MusicHandler), "Theme", "intro", Build.Clip ("theme 1 intro", 8), "loop", Build.Clip ("theme 1 loop", 16)),
			Build.Struct (typeof (MusicHandler), "Theme", "intro", Build.Clip ("theme 2 intro", 6), "loop", Build.Clip ("theme 2 loop", 12))));

		var optionGo = Build.Obj ("OptionSounds", parent);
		optionGo.AddComponent<AudioSource> ();
		optionGo.AddComponent<OptionButtonSoundHandler> ().muteButtonSound = Build.Clip ("mute button", 0.2f);
	}

	static Toy MakeToy (Transform parent, object[] d) {
		// The prefab name is character plus the toy name, for example characterSnowman; GiftData's
		// toyToUnlock uses the same form.
		string name = "character" + d [0];
		var prefab = Build.Obj (name);
		prefab.AddComponent<Animator> ();
		var c = prefab.AddComponent<CharacterScript> ();
		// The casts follow the table's column order, and a value of another type in a column
		// throws InvalidCastException. repairTimePerLife is 20 for every toy and is not a table
		// column.
		c.maxHealth = (int)d [4];
		c.repairTimePerLife = 20;
		c.doubleJump = (bool)d [5];
		c.wallBreak = (bool)d [6];
		c.coinMagnet = (bool)d [7];
		var box = Build.Obj ("Container", prefab.transform);
		c.containerAnimator = box.AddComponent<Animator> ();
		// The body art goes under Container, whose Animator is separate from the prefab's own
		// Animator.
		Build.Art (box.transform, "Body", d [0] + " body");
		// The prefab has no parent, unlike the Toy object below, which goes under Toys.
		Engine.MakeAsset (prefab);

		var toy = Build.Obj (name, parent).AddComponent<Toy> ();
		toy.toyName = (string)d [0];
		toy.forceEnabled = (bool)d [1];
		toy.price = (int)d [2];
		toy.realMoneyID = (string)d [3];
		// A null real-money id means the toy is not sold for money. Soldier gives price 100 and
		// forRealMoney false; Teddy gives price 0 and forRealMoney true.
		toy.forRealMoney = d [3] != null;
		toy.characterPrefab = c;
		return toy;
	}

	// One shelf card; the workshop and the carousel copy it.
	static ToyUI Card (Toy toy, Transform parent, float x, float y, GameObject workshop) {
		string n = toy.toyName;
		var go = Build.Ui ("ToyCard " + n, parent);
		go.transform.localPosition = new Vector3 (x, y);
		Transform t = go.transform;
		var ui = go.AddComponent<ToyUI> ();
		ui.toy = toy;
		ui.defaultBG = Build.Image ("DefaultBG", t, "card background");
		ui.repairBG = Build.Image ("RepairBG", t, "card repair background");
		ui.repairBG.enabled = false;
		ui.selectedBG = Build.Image ("SelectedBG", t, "card selected");
		ui.defaultImage = Build.Image ("ToyImage", t, n);
		ui.defaultImage.transform.localPosition = new Vector3 (0, 20);
		ui.defaultAnim = toy.characterPrefab.gameObject;
		ui.ownedPlate = Build.Image ("OwnedPlate", t, "owned plate");
		ui.goldPlate = Build.Image ("GoldPlate", t, "gold plate");
		ui.moneyPlate = Build.Image ("MoneyPlate", t, "money plate");
		ui.lighting = Build.Art (t, "Lighting", "card lighting");
		ui.inverzLighting = Build.Art (t, "InverseLighting", "card inverse lighting");
		ui.nameLabel = Build.Text ("NameLabel", t);
		ui.healthLabel = Build.Text ("HealthLabel", t);
		ui.priceLabel = Build.Text ("PriceLabel", t);
		ui.timerLabel = Build.Text ("TimerLabel", t);
		// The timer icon is a child of the timer label, so hiding the label just below hides both.
		Build.Image ("TimerIcon", ui.timerLabel.transform, "timer");
		ui.timerLabel.gameObject.SetActive (false);
		ui.hearth = Build.Image ("Heart", t, "heart");
		ui.damagedHeart = Build.Sprite ("heart damaged");
		ui.cloneHearts = Build.Ui ("Hearts", t);
		ui.abilityBreak = Build.Image ("AbilityBreak", t, "wall break ability");
		ui.abilityJump = Build.Image ("AbilityJump", t, "double jump ability");
		ui.abilityMagnet = Build.Image ("AbilityMagnet", t, "coin magnet ability");
		ui.hammerTime = Build.Obj ("Hammer", t, false).AddComponent<Animation> ();
		ui.hammerTime.clip = Build.Anim ("hammer", 0.5f);
		// Once started, the hammer clip loops until stopped.
		ui.hammerTime.clip.wrapMode = WrapMode.Loop;
		ui.wsBoard = Build.Image ("WorkshopBoard", t, "workshop board").gameObject;
		ui.wsBoard.SetActive (false);
		var board = ui.wsBoard.AddComponent<Animation> ();
		board.playAutomatically = false;
		board.clip = Build.Anim ("board done", 0.5f);

		ui.goldButton = Hidden (Build.Button ("GoldButton " + n, t, ui.BuyForGold));
		// The inactive gold button has the same callback but is made non-interactable, so clicks
		// on it do nothing; like every card button it starts hidden.
		var dear = Build.Button ("InactiveGoldButton " + n, t, ui.BuyForGold);
		dear.interactable = false;
		ui.inactiveGoldButton = Hidden (dear);
		ui.moneyButton = Hidden (Build.Button ("MoneyButton " + n, t, ui.InitiateRealMoneyPurchase));
		ui.selectButton = Hidden (Build.Button ("SelectButton " + n, t, ui.SelectToyToPlay));
		ui.selectForCookieButton = Hidden (Build.Button ("CookieSelectButton " + n, t, ui.SelectToyToPlayForCookies));
		Build.Text ("Label", ui.selectForCookieButton.transform, "cookies");
		// The repair button calls through a RepairCall on the card instead of a lambda, so the
		// card and workshop travel with the card's components when it is copied.
		var repair = go.AddComponent<RepairCall> ();
		repair.card = ui;
		repair.workshop = workshop;
		ui.repairButton = Hidden (Build.Button ("RepairButton " + n, t, repair.Repair));
		ui.skipButton = Hidden (Build.Button ("SkipButton " + n, t, ui.SkipRepairInWorkShop));
		Build.Text ("Label", ui.skipButton.transform);
		ui.clickSelect = Hidden (Build.Button ("ClickSelect " + n, t, ui.ClickSelect));
		return ui;
	}

	/// <summary>
	/// Deactivates the button's object and returns that object, which is what the ToyUI button
	/// fields hold.
	/// </summary>
	static GameObject Hidden (Button button) {
		button.gameObject.SetActive (false);
		return button.gameObject;
	}

	static void Workshop (GameObject screen, MenuManager menu) {
		var ws = screen.AddComponent<WorksopManager> ();
		var area = Build.Ui ("WorkshopArea", screen.transform);
		((RectTransform)area.transform).sizeDelta = new Vector2 (2560, 600);
		var content = Build.Ui ("WorkshopContent", area.transform);
		area.AddComponent<ScrollRect> ().content = (RectTransform)content.transform;
		ws.RectArea = area;
		ws.closedTile = Build.Image ("ClosedTile", content.transform, "closed tile").gameObject;
		ws.closedTile.SetActive (false);
		ws.myWorkers = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			// There are four workers, all placed at (0, -120) and built with the false flag. Each
			// has a container for a character and a door image.
			var worker = Build.Ui ("Worker" + (i + 1), content.transform, false);
			worker.transform.localPosition = new Vector3 (0, -120);
			worker.AddComponent<Worker> ().characterContainer = Build.Ui ("CharacterContainer", worker.transform).transform;
			var door = Build.Image ("Door", worker.transform, "workshop door " + (i + 1)).gameObject;
			// Unity throws if the tag Door is not defined in the project's tags.
			door.tag = "Door";
			door.AddComponent<Door> ();
			ws.myWorkers [i] = worker;
		}
		Button go = null;
		// go is assigned before any click, like play on the shelf, and is also kept in
		// menu.workshopContinue.
		go = At (Build.Button ("WorkshopContinueButton", screen.transform, () => menu.StartLevel (go.transform)), 800, -400);
		menu.workshopContinue = go.gameObject;
		At (Build.Button ("ReturnButton", screen.transform, menu.LastPanel), -800, -400);
	}

	static Gift MakeGift (Transform parent) {
		var go = Build.Ui ("Gift", parent, false);
		var gift = go.AddComponent<Gift> ();
		gift.anim = go.AddComponent<Animator> ();
		// Animation events call methods of these names on the Gift object. The 2 s open clip fires
		// the fall sound at 0 s, shake sounds with arguments 0 and 1 at 0.5 and 0.9 s, the opening
		// at 1.3 s and CreateResources at 1.5 s. The end clip fires AnimEnd at 1 s, its last
		// instant.
		gift.anim.AddState ("open", Build.Anim ("present open", 2, Build.Event (0, "FallSoundStart"), Build.Event (0.5f, "PresentShakeSound", 0),
			Build.Event (0.9f, "PresentShakeSound", 1), Build.Event (1.3f, "PresentOpen"), Build.Event (1.5f, "CreateResources")));
		gift.anim.AddState ("end", Build.Anim ("present end", 1, Build.Event (1, "AnimEnd")));
		gift.audioSource = go.AddComponent<AudioSource> ();
		gift.presentOpenFall = Build.Clip ("present fall", 0.5f);
		gift.presentOpenShake1 = Build.Clip ("present shake 1", 0.4f);
		gift.presentOpenShake2 = Build.Clip ("present shake 2", 0.4f);
		gift.presentOpenOpen = Build.Clip ("present open", 0.8f);
		gift.openButton = Build.Button ("PresentButton", go.transform, gift.GiftClick).gameObject;
		gift.coinObject = Build.Ui ("GiftCoins", go.transform, false);
		gift.coin = Build.Image ("Coin", gift.coinObject.transform, "coin");
		gift.coinText = Build.Text ("CoinText", gift.coinObject.transform);
		gift.cookieObject = Build.Ui ("GiftCookies", go.transform, false);
		gift.cookie = Build.Image ("Cookie", gift.cookieObject.transform, "cookie");
		gift.cookieText = Build.Text ("CookieText", gift.cookieObject.transform);
		gift.characterSprite = Build.Art (go.transform, "GiftCharacter", "gift character", false);
		return gift;
	}

	static object GiftData (Gift.GiftType type, int amount, string toy) {
		// Only a character gift loads a sprite, by the toy name. Coin and cookie gifts pass a null
		// toy and get a null sprite.
		return Build.Struct (typeof (GiftManager), "GiftData", "giftType", type, "amount", amount, "toyToUnlock", toy, "characterSprite", toy == null ? null : Build.Sprite (toy));
	}

	// The character select carousel: kept with the toys, shown while the game's character select is on.
	static void Carousel (Transform keep, MenuManager menu, GameObject shelfScreen) {
		var canvas = Build.Ui ("CharacterSelectCanvas", keep);
		// Same pixel scale as the menu canvas, but this canvas lives under the kept root.
		canvas.transform.localScale = Vector3.one * pixel;
		var screen = Build.Ui ("SelectScreen", canvas.transform, false);
		screen.transform.localPosition = new Vector3 (0, 560);
		var select = screen.AddComponent<SelectManager> ();
		select.RectArea = Build.Ui ("RectArea", screen.transform);
		var strip = Build.Image ("Strip", select.RectArea.transform, "select strip");
		((RectTransform)strip.transform).sizeDelta = new Vector2 (150, 300);
		select.getMore = Build.Image ("GetMore", strip.transform, "get more toys").gameObject;
		Build.Button ("FromSelectToShelfButton", screen.transform, () => menu.FromSelectToShelf (shelfScreen));
		// Update of a component on an inactive object never runs, so the switch sits on the kept
		// root rather than on the screen it toggles.
		keep.gameObject.AddComponent<CarouselSwitch> ().carousel = screen;
	}
}

// A repair button's call with its argument, kept on the card so that copies of the card call their own.
public class RepairCall : MonoBehaviour {
	public ToyUI card;
	public GameObject workshop;

	public void Repair () {
		card.RepairToy (workshop);
	}
}

// Shows the carousel while the game's character select is on and the menu is hidden.
public class CarouselSwitch : MonoBehaviour {
	public GameObject carousel;

	void Update () {
		// Recomputed every frame. The carousel shows only while a CharacterSelectMenu instance
		// exists and is active and the menu canvas object is inactive.
		bool show = CharacterSelectMenu.instance != null && CharacterSelectMenu.instance.active && !MenuManager.instance.gameObject.activeSelf;
		// SetActive is called only on a change, so frames with no change leave the carousel alone.
		if (carousel.activeSelf != show) carousel.SetActive (show);
	}
}
