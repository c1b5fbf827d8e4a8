/*
 * Builds the whole game scene in a fixed order under a root object named Game. Objects needed by
 * later steps are made first: the camera's ending circle is handed to character select, the main
 * camera to the cartoony ending, and the map receives its chunks from Chunks.Fill. Characters come
 * from ToyManager's toys when that instance exists, otherwise from defaultToys. Private serialized
 * data of PickupSoundHandler and BackgroundSpawner is filled through Build.Struct, Build.List and
 * Build.Set, so the nested type and field names used here must match those classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Scene 2: the game. SceneController and its root with Op, the camera, the map, the toys' characters, the HUD,
// character select, tutorial, pause, the ending, pickup sounds and backgrounds.
public static class GameScene {

	// The characters when no menu is loaded (the scene alone): name, double jump, wall break, coin magnet.
	static readonly object[][] defaultToys = {
		new object[] { "Teddy", false, false, false }, new object[] { "Robot", true, false, false },
		new object[] { "Soldier", false, true, false }, new object[] { "Bunny", false, false, true } };

	public static void Create () {
		var root = Build.Obj ("Game");
		// SceneController is a separate root object outside Game and is given Game as its root.
		Build.Obj ("SceneController").AddComponent<SceneController> ().root = root;
		Transform r = root.transform;

		var dlog = Build.Obj ("DLog", r).AddComponent<DLog> ();
		dlog._showLogsInBuild = dlog._analytics = true;

		var opGo = Build.Obj ("Op", r);
		var op = opGo.AddComponent<Op> ();
		op._gold = op._obstacle = op._normal = 1;
		// The difficulty climbs through the chunks' range (x 0..60) in a minute, its end value noted just before the
		// end (Op adds it each time its own timer passes the clip's length); the trigger "reset" restarts it.
		var rise = Build.Anim ("difficulty", 60, Build.Event (59.5f, "SetEndOfAnimationDifficultyRaw"));
		// Looping restarts the curve at 0 every 60 seconds.
		rise.wrapMode = WrapMode.Loop;
		rise.SetCurve ("", typeof (Op), "difficultyRaw", AnimationCurve.Linear (0, 0, 60, 0.06f));
		var opAnimator = opGo.AddComponent<Animator> ();
		Play (opAnimator, rise);
		opAnimator.AddState ("reset", rise);
		opGo.AddComponent<OpGizmos> ();

		var camGo = Build.Obj ("Main Camera", r);
		camGo.tag = "MainCamera";
		// The camera starts at (7, 3), looking from z -10.
		camGo.transform.position = new Vector3 (7, 3, -10);
		var cam = camGo.AddComponent<Camera> ();
		camGo.AddComponent<CameraScript> ();
		camGo.AddComponent<Colorful.BleachBypass> ().Amount = 0.3f;
		var circleGo = Build.Obj ("GameEndingCircle", camGo.transform);
		// Local z 10 under a camera at z -10 puts the circle at world z 0, the plane of the
		// chunks' objects.
		circleGo.transform.localPosition = new Vector3 (0, 0, 10);
		circleGo.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("ending circle");
		circleGo.AddComponent<Animator> ();
		var circle = circleGo.AddComponent<EndingCircle> ();

		var ferrGo = Build.Obj ("FerrController", r);
		var ferr = ferrGo.AddComponent<FerrController> ();
		// Each Ferr2D list holds one path on an inactive object.
		ferr.rockyFill = Paths (ferrGo, "RockyFill");
		ferr.rockyEdge = Paths (ferrGo, "RockyEdge");
		ferr.icyFill = Paths (ferrGo, "IcyFill");
		ferr.icyEdge = Paths (ferrGo, "IcyEdge");
		ferr.rockyEdgeFixImage = Build.Sprite ("rocky edge fix");
		ferr.rockyEdgeFixImage2 = Build.Sprite ("rocky edge fix 2");
		// The edge-fix object starts inactive and shows the first rocky-edge-fix sprite.
		var fix = Build.Obj ("RockyEdgeFix", ferrGo.transform, false);
		fix.AddComponent<SpriteRenderer> ().sprite = ferr.rockyEdgeFixImage;
		ferr.rockyEdgeFix = new List<Transform> { fix.transform };

		var map = Build.Obj ("MapGenerator", r).AddComponent<MapGenerator> ();
		// Fill both builds the chunks and assigns every chunk folder of the map.
		Chunks.Fill (map);

		var spawner = Build.Obj ("CharacterSpawner", r, 4, 1).AddComponent<CharacterSpawner> ();
		spawner.startCameraPosition = new Vector3 (0, 2, -10);

		// One character a toy of the kept menu, named and gifted as the toy's prefab.
		var container = Build.Obj ("CharacterContainer", r);
		// When ToyManager.instance is set, each toy's character prefab supplies the name,
		// abilities, health and repair time; default toys get 3 health and a repair time of 60.
		if (ToyManager.instance != null)
			foreach (Toy toy in ToyManager.instance.myToys) {
				CharacterScript p = toy.characterPrefab;
				Character (container.transform, p.name, p.doubleJump, p.wallBreak, p.coinMagnet, p.maxHealth, p.repairTimePerLife);
			}
		else
			foreach (object[] t in defaultToys)
				Character (container.transform, (string)t [0], (bool)t [1], (bool)t [2], (bool)t [3], 3, 60);
		// Added only after the characters already exist as children of the container.
		container.AddComponent<CharacterContainer> ();

		Hud (r);
		// Built under the camera and given the circle made above.
		CharacterSelect (camGo.transform, circle);

		var tutorial = Build.Obj ("TutorialManager", r).AddComponent<TutorialManager> ();
		tutorial.handAnimators = new List<Animator> ();
		// Five tutorial hands, Hand0 to Hand4, whose animators are stored in handAnimators in that
		// same order.
		for (int i = 0; i < 5; i++) {
			var hand = Build.Obj ("Hand" + i, tutorial.transform);
			hand.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("tutorial hand");
			tutorial.handAnimators.Add (hand.AddComponent<Animator> ());
		}

		Pause (r);

		var endCam = Build.Obj ("EndingCamera", r);
		endCam.AddComponent<Camera> ();
		var endGo = Build.Obj ("CartoonyEnding", endCam.transform);
		endGo.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("cartoony ending");
		var endAnim = endGo.AddComponent<Animator> ();
		// Unscaled time keeps the ending clip running when Time.timeScale is zero.
		endAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
		// The 2-second clip fires CartoonyEndingDieEnd at its very end.
		Play (endAnim, Build.Anim ("ending", 2, Build.Event (2, "CartoonyEndingDieEnd")));
		// The ending targets the main camera, not the ending camera it sits under.
		endGo.AddComponent<CartoonyEndingDie> ().targetCamera = cam;

		Pickups (r);
		Backgrounds (r);

		var mouse = Build.Obj ("DesktopMouse", r);
		mouse.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("cursor");
		mouse.AddComponent<DesktopMouse> ().pressedSprite = Build.Sprite ("cursor pressed");
	}

	// The animator plays clip from its start (a scene's controller with one state).
	static void Play (Animator animator, AnimationClip clip) {
		// The state is named after the clip, e.g. "difficulty" for Op's rise, and becomes the
		// default state.
		animator.AddState (clip.name, clip);
		animator.defaultState = clip.name;
	}

	static List<Ferr2D_Path> Paths (GameObject parent, string name) {
		return new List<Ferr2D_Path> { Build.Obj (name, parent.transform, false).AddComponent<Ferr2D_Path> () };
	}

	static ParticleSystem Particles (Transform parent, string name) {
		var ps = Build.Obj (name, parent).AddComponent<ParticleSystem> ();
		ps.playOnAwake = false;
		return ps;
	}

	static List<AudioClip> Clips (string name, int count) {
		var list = new List<AudioClip> ();
		// Names are numbered from 1, e.g. Clips("footstep snow", 2) gives "footstep snow 1" and
		// "footstep snow 2", each 0.3 s long.
		for (int i = 1; i <= count; i++) list.Add (Build.Clip (name + " " + i, 0.3f));
		return list;
	}

	static AudioSource Source (GameObject go, AudioClip clip) {
		var source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		return source;
	}

	static void Character (Transform parent, string name, bool doubleJump, bool wallBreak, bool coinMagnet, int maxHealth, float repairTime) {
		var go = Build.Obj (name, parent);
		go.tag = "Player";
		go.AddComponent<Animator> ();
		var box = go.AddComponent<BoxCollider2D> ();
		// The collider is 0.8 wide and 1.4 tall, raised by 0.2, so it spans y -0.5 to 0.9 around
		// the pivot.
		box.size = new Vector2 (0.8f, 1.4f);
		box.offset = new Vector2 (0, 0.2f);
		var c = go.AddComponent<CharacterScript> ();
		c.doubleJump = doubleJump;
		c.wallBreak = wallBreak;
		c.coinMagnet = coinMagnet;
		c.maxHealth = maxHealth;
		c.repairTimePerLife = repairTime;
		c.jumpDistance = new Vector2 (5.1f, 2.6f);
		// The jump animation's curve value: with it a jump rises the 2.6 units of defaultJumpDistance.
		c.vericalSpeedMultiplier = 0.36f;
		// The touch area is 1.6 by 2.4, raised by 0.5, so it spans y -0.7 to 1.7.
		c.touchSurfaceSize = new Vector2 (1.6f, 2.4f);
		c.touchSurfaceOffset = new Vector2 (0, 0.5f);
		var visual = Build.Obj ("Container", go.transform);
		c.containerAnimator = visual.AddComponent<Animator> ();
		// Named after the character: the toy in the menu has the character's own name.
		Build.Art (visual.transform, name + " Body", name + " body");
		// The globe and the wall-break particles are made only for characters with those
		// abilities; for the others these fields stay unset.
		if (c.doubleJump) c.doubleJumpFx = Build.Art (go.transform, "DoubleJumpGlobe", "double jump globe");
		if (c.wallBreak) c.wallBreakParticles = Particles (go.transform, "WallBreakParticles");
		c.extraParticle = Particles (go.transform, "SnowTrail");
		var sound = go.AddComponent<CharacterSoundHandler> ();
		sound.jump = Build.Clip (name + " jump", 0.4f);
		sound.jumpDouble = Build.Clip (name + " double jump", 0.4f);
		sound.damage = Build.Clip (name + " damage", 0.6f);
		sound.footstepsCandy = Clips ("footstep candy", 2);
		sound.footstepsIce = Clips ("footstep ice", 2);
		sound.footstepsSnow = Clips ("footstep snow", 2);
		sound.jumpLandingCandy = Clips ("landing candy", 2);
		sound.jumpLandingSnow = Clips ("landing snow", 2);
		// Each source starts with its own clip or the first clip of its list; Clips builds two per
		// list, so index 0 always exists here.
		sound.jumpAudioSource = Source (go, sound.jump);
		sound.jumpDoubleAudioSource = Source (go, sound.jumpDouble);
		sound.jumpLandCandyAudioSource = Source (go, sound.jumpLandingCandy [0]);
		sound.jumpLandSnowAudioSource = Source (go, sound.jumpLandingSnow [0]);
		sound.deathAudioSource = Source (go, sound.damage);
		sound.footstepsCandyAudioSource = Source (go, sound.footstepsCandy [0]);
		sound.footstepsSnowAudioSource = Source (go, sound.footstepsSnow [0]);
	}

	static void Hud (Transform r) {
		var hud = Build.Ui ("Interface", r);
		hud.AddComponent<Canvas> ();
		// Scales the canvas by screen height over 720: a 1440-pixel screen doubles it, and a
		// 360-pixel one halves it.
		hud.transform.localScale = Vector3.one * (Screen.height / 720f);
		var ui = hud.AddComponent<Interface> ();
		ui.tutorialBackground = Build.Image ("TutorialBackground", hud.transform, "tutorial background").gameObject;
		ui.tutorialBackground.SetActive (false);
		// healthBars, heartImage and the ability sets are used at their existing lengths, so they
		// must already be allocated; these loops only fill the slots.
		for (int i = 0; i < ui.healthBars.Length; i++) {
			var bar = Build.Ui ("HealthBar" + i, hud.transform).AddComponent<HealthBarInterface> ();
			bar.activeHeartSprite = Build.Sprite ("heart");
			bar.inactiveHeartSprite = Build.Sprite ("heart empty");
			bar.coinMagnetAbilitiy = Build.Sprite ("coin magnet ability");
			bar.doubleJumpAbilitiy = Build.Sprite ("double jump ability");
			bar.wallBreakAbilitiy = Build.Sprite ("wall break ability");
			for (int h = 0; h < bar.heartImage.Length; h++) bar.heartImage [h] = Build.Image ("Heart" + h, bar.transform);
			foreach (Image[] set in new[] { bar.oneAbilities, bar.twoAbilities, bar.threeAbilities })
				for (int a = 0; a < set.Length; a++) set [a] = Build.Image ("Ability" + set.Length + "_" + a, bar.transform);
			ui.healthBars [i] = bar;
		}
		var score = Build.Ui ("Score", hud.transform).AddComponent<ScoreInterface> ();
		score.digitObjects = new List<Image> ();
		// Four digit images, plus sprites for digits 0 to 9 stored at the matching index of
		// digitSprirtes.
		for (int i = 0; i < 4; i++) score.digitObjects.Add (Build.Image ("Digit" + i, score.transform));
		for (int i = 0; i < 10; i++) score.digitSprirtes [i] = Build.Sprite ("digit " + i);
	}

	// A canvas on the camera's plane: it moves with the camera.
	static void CharacterSelect (Transform camera, EndingCircle circle) {
		var go = Build.Ui ("CharacterSelect", camera);
		// Local z 10 under the camera at z -10 puts the canvas at world z 0.
		go.transform.localPosition = new Vector3 (0, 0, 10);
		go.AddComponent<Canvas> ();
		var menu = go.AddComponent<CharacterSelectMenu> ();
		var box = Build.Ui ("SelectContainer", go.transform);
		box.AddComponent<Animator> ();
		menu.container = box;
		var start = Build.Button ("CharacterSelectStartButton", box.transform, menu.StartButton);
		menu.characterSelectStartButton = start.gameObject.AddComponent<Animator> ();
		menu.backToShelf = Build.Button ("BackToShelfButton", box.transform, menu.BackToMenu).transform;
		menu.endingCircle = circle;
		for (int i = 0; i < menu.placeHolders.Length; i++) {
			// slot copies i so that each button's lambda keeps its own index instead of the loop
			// variable's final value.
			int slot = i;
			var place = Build.Button ("PlaceHolder" + i, box.transform, () => menu.PlaceHolderPress (slot)).gameObject.AddComponent<CharacterSelectPlace> ();
			place.empty = Build.Art (place.transform, "Empty", "empty place");
			place.highlight = Build.Art (place.transform, "Highlight", "place highlight");
			menu.placeHolders [i] = place;
		}
		// Four equal odds entries; debugPlayers starts empty.
		menu.playerNumberOdds = new List<float> { 1, 1, 1, 1 };
		menu.debugPlayers = new List<CharacterScript> ();
	}

	static void Pause (Transform r) {
		var go = Build.Ui ("PauseMenu", r);
		var pause = go.AddComponent<PauseMenu> ();
		// The container starts inactive and holds the resume and record buttons, while the
		// stop-record and pause buttons sit directly on the menu, outside it.
		pause.container = Build.Ui ("PauseContainer", go.transform, false);
		Build.Button ("ResumeButton", pause.container.transform, pause.Resume);
		var record = Build.Button ("RecordButton", pause.container.transform, pause.ReplaykitStart);
		// replaykitStartButton points to the record icon under the record button, not to the
		// button itself.
		pause.replaykitStartButton = Build.Image ("RecordIcon", record.transform, "record").gameObject;
		pause.replaykitStopButton = Build.Button ("StopRecordButton", go.transform, () => pause.ReplaykitStop ()).gameObject;
		Build.Button ("PauseButton", go.transform, pause.TogglePause);
	}

	static void Pickups (Transform r) {
		var go = Build.Obj ("PickupSoundHandler", r);
		go.AddComponent<AudioSource> ();
		var p = go.AddComponent<PickupSoundHandler> ();
		p.largeCoinSound = Build.Clip ("large coin", 0.5f);
		p.presentSound = Build.Clip ("present", 0.8f);
		p.cookieSound = Build.Clip ("cookie", 0.5f);
		p.cashbagSound = Build.Clip ("cash bag", 0.8f);
		p.starSound = Build.Clip ("star", 0.8f);
		var melodies = new object[2];
		// Two Melody values, each holding four tunes named like "coin melody 1 tune 1" to "coin
		// melody 1 tune 4", are wrapped in a List<Melody> so Set can store them in the private
		// melodies field.
		for (int m = 0; m < 2; m++) melodies [m] = Build.Struct (typeof (PickupSoundHandler), "Melody", "tunes", Clips ("coin melody " + (m + 1) + " tune", 4));
		Build.Set (p, "melodies", Build.List (typeof (PickupSoundHandler), "Melody", melodies));
		// coinSource starts with a separate "coin melody" clip, not one of the tunes.
		p.coinSource = Source (go, Build.Clip ("coin melody", 0.3f));
		p.largeCoinSource = Source (go, p.largeCoinSound);
		p.presentSource = Source (go, p.presentSound);
		p.cookieSource = Source (go, p.cookieSound);
		p.cashbagSource = Source (go, p.cashbagSound);
		p.starSource = Source (go, p.starSound);
	}

	static BackgroundLock Background (Transform parent, string name) {
		var go = Build.Obj (name, parent);
		// Every background is scaled 12 by 6, uses a sprite named with its lower-cased name, and
		// gets a maximumYOffset of 1.
		go.transform.localScale = new Vector3 (12, 6, 1);
		go.AddComponent<SpriteRenderer> ().sprite = Build.Sprite (name.ToLower ());
		var bg = go.AddComponent<BackgroundLock> ();
		bg.maximumYOffset = 1;
		return bg;
	}

	static void Backgrounds (Transform r) {
		var go = Build.Obj ("BackgroundSpawner", r);
		foreach (string name in new[] { "Mountains", "Trees", "Houses" }) Background (go.transform, name);
		// Castle sits under UniqueBackgrounds, apart from the spawner's object, and is the only
		// unique background, with spawnTime 5.
		var castle = Background (Build.Obj ("UniqueBackgrounds", r).transform, "Castle");
		var spawner = go.AddComponent<BackgroundSpawner> ();
		spawner.copiedBackgrounds = Build.Obj ("CopiedBackgrounds", r).transform;
		spawner.backgroundMutiplier = 24;
		Type t = typeof (BackgroundSpawner);
		Build.Set (spawner, "uniqueBackgrounds", Build.List (t, "Background", Build.Struct (t, "Background", "background", castle, "spawnTime", 5f)));
		// startBackgroundBursts takes a single burst value rather than a list; the later bursts
		// split at difficulty 30, Trees and Houses from 0 to 30 and all three from 30 to 100.
		Build.Set (spawner, "startBackgroundBursts", Burst (4, 0, 100, "Mountains", "Trees"));
		Build.Set (spawner, "backgroundBursts", Build.List (t, "BackgroundBurst", Burst (3, 0, 30, "Trees", "Houses"), Burst (2, 30, 100, "Mountains", "Houses", "Trees")));
	}

	static object Burst (float time, float min, float max, params string[] names) {
		// time, min and max arrive as float parameters and are therefore boxed as floats, which
		// SetValue needs for float fields; backgrounds gets its own copy of the names.
		return Build.Struct (typeof (BackgroundSpawner), "BackgroundBurst", "backgrounds", new List<string> (names), "burstTime", time, "minimumDifficulty", min, "maximumDifficulty", max);
	}
}
