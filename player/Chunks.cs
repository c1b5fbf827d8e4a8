/*
 * Builds every MapGenerator chunk from text grids and wires the chunk folders into the map. Fill
 * first creates the folders and a shared snowman asset, because Cell's spawner case reads the
 * static snowman field, and then calls Make for each chunk. Make turns each character into an
 * object through Cell, flipping rows so that the last text row is y 0. It also records the chunk's
 * size and takes the enter and exit heights from the first and last columns. Group creates named
 * subfolders lazily and caches them per chunk, so all 'a' coins of a chunk share one folder.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's chunks, each from rows of text (top row first), one character a cell:
// # snow  I ice  - candy one-way  ~ thin ice  X enemy  T trampoline (t: its second cell)  B breakable
// o coin  O large coin  c cookie  p present  $ cash bag  * star  a/b coin of one of two picks (RandomSelect)
// q coin that may be off (RandomTurnOff)  r route  C camera point  S decoration spawner  F flag
public static class Chunks {

	/// <summary>
	/// Assigned by Fill before any chunk is built; Cell's 'S' case uses it as every spawner's
	/// prefab.
	/// </summary>
	static GameObject snowman;

	public static void Fill (MapGenerator map) {
		Transform t = map.transform;
		// The first start chunk sits directly under the map, not in startFolder, and is 30 cells
		// wide.
		map.startChunk = Make (t, "Start 0", "StartChunk", 0, Flat (30));
		map.startFolder = Folder (t, "start");
		map.fillerFolder = Folder (t, "filler");
		map.goldFolder = Folder (t, "gold");
		map.obstacleFolder = Folder (t, "obstacle");
		map.normalFolder = Folder (t, "normal");
		map.environmentFolder = Folder (t, "environment");
		snowman = Build.Obj ("Snowman");
		snowman.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("snowman");
		Idle (snowman.AddComponent<Animator> ());
		snowman.AddComponent<AnimationStartPosition> ();
		Engine.MakeAsset (snowman);

		Make (map.startFolder, "Start 1", "StartChunk", 0, Flat (12));
		Make (map.startFolder, "Start 2", "StartChunk", 0, Flat (16));
		// Fillers 11 to 13 are one to three cells wide and three rows high, a route row over two
		// snow rows, so Top gives both their enter and exit heights as 1.
		for (int w = 1; w <= 3; w++)
			Make (map.fillerFolder, "Filler " + (10 + w), "FillerChunk", 0, new string ('r', w), new string ('#', w), new string ('#', w));
		Make (map.goldFolder, "Gold 21", "GoldChunk", 0,
			"....................",
			"......ooooo.........",
			"C...o.......o......C",
			"..o...........o.....",
			"rrrrrrrrrrrrrrrrrrrr",
			"####################",
			"####################");
		// Placed at x 30; its a and b coins go to the two children of one RandomSelect folder, and
		// its q coins go to the Maybe folder.
		Make (map.goldFolder, "Gold 22", "GoldChunk", 30, Flat (20, "...aaa.....bbb......", "..O..c..p..$..*..qq."));
		Make (map.obstacleFolder, "Obstacle 31", "ObstacleChunk", 0,
			"..................",
			"........ooo.......",
			"C.......o.o......C",
			"..................",
			"rrrrrrrrXrrrrrrrrr",
			"##################",
			"##################");
		// The breakable wall fills x 9 at y 2 and 3, on the route row and the row above it; 'T'
		// puts the trampoline at x 14, while 't' matches no case in Cell and leaves x 15 empty.
		Make (map.obstacleFolder, "Obstacle 32", "ObstacleChunk", 20,
			"......................",
			"..............ooo.....",
			"C....................C",
			".........B............",
			"rrrrrrrrrBrrrrrrrrrrrr",
			"##############Tt######",
			"######################");
		// Candy one-way cells at x 6 to 9 and thin ice at x 12 to 15 bridge holes with nothing
		// below them, and the route row breaks over both spans.
		Make (map.obstacleFolder, "Obstacle 33", "ObstacleChunk", 40,
			"......................",
			"......................",
			"C....................C",
			"..........o....o......",
			"rrrrrr....rr....rrrrrr",
			"######----##~~~~######",
			"######....##....######");
		// A four-cell pit at x 6 to 9 with no ground or route cells in any row.
		Make (map.obstacleFolder, "Obstacle 34", "ObstacleChunk", 60,
			"..................",
			".......ooo........",
			"C................C",
			"......o...o.......",
			"rrrrrr....rrrrrrrr",
			"######....########",
			"######....########");
		// Ice at y 4 floats with no route under it; a snow step at x 10 to 15, y 2, carries its
		// own route at y 3.
		Make (map.normalFolder, "Normal 41", "NormalChunk", 0,
			"........................",
			"........................",
			"C...IIII...............C",
			"..........rrrrrr........",
			"rrrrrrrrrr######rrrrrrrr",
			"########################",
			"########################");
		// Enter height is 1, because the top solid cell of column 0 is the ice row; exit height is
		// 2, because column 21's top solid cell is the snow under the raised route.
		Make (map.normalFolder, "Normal 42", "NormalChunk", 40,
			"......................",
			"......................",
			"C...........o.o......C",
			"...........rrrrrrrrrrr",
			"rrrrrrrrrrr###########",
			"IIIIII################",
			"######################");
		// The complex chunk is a plain object with ComplexChunk rather than one made by Make, so
		// it gets no Chunk component, size or enter and exit heights; its pieces are 8-wide flat
		// chunks.
		var complex = Build.Obj ("Complex 43", map.normalFolder, 20, 0);
		complex.tag = "NormalChunk";
		var cc = complex.AddComponent<ComplexChunk> ();
		cc.startFolder = Folder (complex.transform, "start");
		cc.middleFolder = Folder (complex.transform, "middle");
		cc.endFolder = Folder (complex.transform, "end");
		Make (cc.startFolder, "Piece 61", "ComplexChunkChild", 0, Flat (8, null, "...o.o.."));
		Make (cc.middleFolder, "Piece 62", "ComplexChunkChild", 0, Flat (8, null, "..ooo..."));
		Make (cc.middleFolder, "Piece 63", "ComplexChunkChild", 0, Flat (8, ".O....c.", null));
		Make (cc.endFolder, "Piece 64", "ComplexChunkChild", 0, Flat (8));
		Make (map.environmentFolder, "Environment 51", "EnvironmentChunk", 0, Flat (20, null, "...S....F.....S.qq.."));
	}

	// A flat chunk of width w: air, the high row (5), camera points (4), the low row (3), routes and two rows of snow.
	static string[] Flat (int w, string high = null, string low = null) {
		// Camera points go at both ends of row 2; a w below 2 gives a negative length, and the
		// string constructor throws.
		string air = new string ('.', w);
		return new[] { air, high ?? air, "C" + new string ('.', w - 2) + "C", low ?? air, new string ('r', w), new string ('#', w), new string ('#', w) };
	}

	static Transform Folder (Transform parent, string name) {
		return Build.Obj (name, parent).transform;
	}

	/// <summary>
	/// The first row sets the width; every row must be at least that long, and any extra characters
	/// are ignored.
	/// </summary>
	public static Chunk Make (Transform folder, string name, string tag, float x, params string[] rows) {
		var go = Build.Obj (name, folder, x, 0);
		go.tag = tag;
		Transform ground = Folder (go.transform, "ground"), other = Folder (go.transform, "other");
		var chunk = go.AddComponent<Chunk> ();
		// Set through Build.Set, which also reaches non-public fields declared on base classes.
		Build.Set (chunk, "groundParent", ground);
		int h = rows.Length, w = rows [0].Length;
		// The chunk's size in cells, e.g. (20, 7) for Gold 21.
		chunk.rightTop = new Vector2 (w, h);
		var groups = new Dictionary<string, Transform> ();
		// y counts up from the bottom, so text row h-1-y holds cell row y, and the last text row
		// becomes y 0.
		for (int y = 0; y < h; y++)
			for (int i = 0; i < w; i++)
				Cell (rows [h - 1 - y] [i], ground, other, groups, i, y);
		chunk.enterPosition = Top (rows, 0);
		chunk.exitPosition = Top (rows, w - 1);
		return chunk;
	}

	/// <summary>
	/// Scans column x from the top text row and returns the height of the first snow, ice, candy,
	/// thin-ice or breakable cell; routes, spikes and trampolines don't count, and a column without
	/// any solid cell gives 0.
	/// </summary>
	static int Top (string[] rows, int x) {
		for (int i = 0; i < rows.Length; i++)
			if ("#I-~B".IndexOf (rows [i] [x]) >= 0) return rows.Length - 1 - i;
		return 0;
	}

	// A cell of the ground folder; a snow block's sprite is the editor's marker, which DefaultBlock hides.
	static GameObject Block (string name, string tag, Transform parent, int x, int y) {
		var go = Build.Obj (name, parent, x, y);
		go.tag = tag;
		go.AddComponent<SpriteRenderer> ().sprite = Build.Sprite (name.ToLower () + " block");
		return go;
	}

	static Transform Group (Dictionary<string, Transform> groups, Transform other, string name) {
		Transform g;
		if (groups.TryGetValue (name, out g)) return g;
		// A and B sit under one Pick folder, which receives RandomSelect only once, however many a
		// and b cells the chunk has.
		if (name == "A" || name == "B") {
			Transform pick = Group (groups, other, "Pick");
			if (pick.GetComponent<RandomSelect> () == null) pick.gameObject.AddComponent<RandomSelect> ();
			g = Folder (pick, name);
		} else {
			g = Folder (other, name);
			// Only the Maybe folder gets RandomTurnOff; Decor gets no extra component.
			if (name == "Maybe") g.gameObject.AddComponent<RandomTurnOff> ();
		}
		// groups is new for each Make call, so the cache is per chunk, and a chunk without a, b,
		// q, S or F cells gets none of these folders.
		return groups [name] = g;
	}

	static void Cell (char c, Transform ground, Transform other, Dictionary<string, Transform> groups, int x, int y) {
		switch (c) {
		case '#': Block ("Snow", "Ground_Snow", ground, x, y).AddComponent<DefaultBlock> (); break;
		case 'I': Block ("Ice", "Ground_Ice", ground, x, y); break;
		case '-': Block ("Candy", "OneWayGround_Candy", ground, x, y); break;
		case '~': Block ("ThinIce", "ThinOneWayGround_Ice", ground, x, y).AddComponent<ThinOneWayGround> (); break;
		// Spikes are a ground-folder block tagged Enemy, with no component beyond the sprite.
		case 'X': Block ("Spikes", "Enemy", ground, x, y); break;
		case 'B': Block ("IceWall", "Breakable", ground, x, y).AddComponent<Breakable> (); break;
		case 'T':
			var spring = Block ("Trampoline", "Trampoline", ground, x, y);
			spring.AddComponent<Trampoline> ();
			Clip (spring.AddComponent<Animation> (), "bounce");
			break;
		case 'r':
			// A route has no sprite, only its tag and its Route component.
			var route = Build.Obj ("Route", ground, x, y);
			route.tag = "Route";
			route.AddComponent<Route> ();
			break;
		case 'C':
			var point = Build.Obj ("CameraPoint", other, x, y);
			// Camera points sit at z -10, the same depth the main camera is given in GameScene.
			point.transform.localPosition = new Vector3 (x, y, -10);
			point.AddComponent<CameraLinePoint> ();
			break;
		case 'S':
			var spawner = Build.Obj ("SnowmanSpawner", Group (groups, other, "Decor"), x, y);
			spawner.tag = "PrefabSpawner";
			spawner.AddComponent<PrefabSpawner> ().prefab = snowman;
			break;
		case 'F':
			var flag = Build.Obj ("Flag", Group (groups, other, "Decor"), x, y);
			flag.AddComponent<SpriteRenderer> ().sprite = Build.Sprite ("flag");
			Idle (flag.AddComponent<Animator> ());
			flag.AddComponent<AnimationRandom> ().maxSpeed = 1.5f;
			break;
		// Amounts: small coin and cookie give 1, star 3, large coin 5, present 10 and cash bag 20;
		// a, b and q are small coins placed in their group folders.
		case 'o': Coin (other, x, y, PickupSoundHandler.PickupType.smallCoin, 1); break;
		case 'O': Coin (other, x, y, PickupSoundHandler.PickupType.largeCoin, 5); break;
		case 'c': Coin (other, x, y, PickupSoundHandler.PickupType.cookie, 1); break;
		case 'p': Coin (other, x, y, PickupSoundHandler.PickupType.present, 10); break;
		case '$': Coin (other, x, y, PickupSoundHandler.PickupType.cashbag, 20); break;
		case '*': Coin (other, x, y, PickupSoundHandler.PickupType.star, 3); break;
		case 'a': Coin (Group (groups, other, "A"), x, y, PickupSoundHandler.PickupType.smallCoin, 1); break;
		case 'b': Coin (Group (groups, other, "B"), x, y, PickupSoundHandler.PickupType.smallCoin, 1); break;
		case 'q': Coin (Group (groups, other, "Maybe"), x, y, PickupSoundHandler.PickupType.smallCoin, 1); break;
		}
	}

	static void Idle (Animator animator) {
		// A looping two-second idle clip, made the default state so the animator starts in it.
		var clip = Build.Anim ("idle", 2);
		clip.wrapMode = WrapMode.Loop;
		animator.AddState ("idle", clip);
		animator.defaultState = "idle";
	}

	static void Clip (Animation animation, string name) {
		animation.clip = Build.Anim (name, 0.5f);
		// playAutomatically is off, so the clip does not start on its own when the object
		// activates.
		animation.playAutomatically = false;
	}

	static void Coin (Transform parent, int x, int y, PickupSoundHandler.PickupType type, int amount) {
		var go = Build.Obj (type.ToString (), parent, x, y);
		var box = go.AddComponent<BoxCollider2D> ();
		box.isTrigger = true;
		box.size = new Vector2 (0.8f, 0.8f);
		var coin = go.AddComponent<Coin> ();
		coin.coinType = type;
		coin.amount = amount;
		var body = Build.Obj ("Body", go.transform);
		body.AddComponent<SpriteRenderer> ().sprite = Build.Sprite (type.ToString ());
		// Present and cash bag bodies get an Animator with no states, while every other pickup
		// gets an Animation holding a half-second "pickup" clip.
		if (type == PickupSoundHandler.PickupType.present || type == PickupSoundHandler.PickupType.cashbag)
			body.AddComponent<Animator> ();
		else
			Clip (body.AddComponent<Animation> (), "pickup");
		var glow = Build.Obj ("Glow", go.transform);
		coin.glowSprite = glow.AddComponent<SpriteRenderer> ();
		coin.glowSprite.sprite = Build.Sprite ("glow");
		var sparkle = Build.Obj ("Sparkle", go.transform).AddComponent<ParticleSystem> ();
		// particleSystems holds only this one sparkle, which does not play on awake.
		sparkle.playOnAwake = false;
		coin.particleSystems = new List<ParticleSystem> { sparkle };
	}
}
