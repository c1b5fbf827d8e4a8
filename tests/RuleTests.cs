using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The rules the jobs rest on, grouped by part. Each test starts from an empty engine and empty PlayerPrefs.
public abstract class Rules : System.IDisposable {

	protected Rules () {
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		Random.InitState (1);
	}

	// A script error that the engine loop caught fails the test too.
	public void Dispose () {
		Assert.Empty (Engine.exceptions);
	}

	// The game scene alone (no menu), awake but not yet started, with the given start chunk (Start 0), one more
	// start chunk (Start 1, 12 wide), fillers 1, 2 and 3 wide and obstacle chunks of difficulty 0.05, 0.12 and 0.2.
	protected static MapGenerator Map (string[] start = null) {
		Engine.RegisterScene (2, () => {
			GameScene.Create ();
			var map = Host.Find ("MapGenerator").GetComponent<MapGenerator> ();
			foreach (Transform folder in new[] { map.startFolder, map.fillerFolder, map.obstacleFolder })
				while (folder.childCount > 0) Object.DestroyImmediate (folder.GetChild (0).gameObject);
			Object.DestroyImmediate (map.startChunk.gameObject);
			map.startChunk = Chunks.Make (map.transform, "Start 0", "StartChunk", 0, start ?? Flat ());
			Chunks.Make (map.startFolder, "Start 1", "StartChunk", 0, Flat (12));
			for (int w = 1; w <= 3; w++)
				Chunks.Make (map.fillerFolder, "Filler " + (80 + w), "FillerChunk", 0, new string ('r', w), new string ('#', w), new string ('#', w));
			int[] xs = { 50, 120, 200 };
			for (int i = 0; i < 3; i++) Chunks.Make (map.obstacleFolder, "Obstacle " + (71 + i), "ObstacleChunk", xs [i], Flat ());
		});
		Engine.LoadScene (2);
		return MapGenerator.instance;
	}

	// The game scene with the given start chunk and toys (slot 0 first, key R), run to just after the start button.
	protected static CharacterScript[] Run (string[] start, params string[] toys) {
		PlayerPrefs.SetInt ("tutorial", 1);
		Map (start);
		var list = new List<CharacterScript> ();
		foreach (string toy in toys) list.Add (CharacterContainer.instance.FindCharaterByName (toy));
		CharacterSelectMenu.instance.debugPlayers = list;
		Host.Wait (0.1f);
		Assert.Equal ("clicked CharacterSelectStartButton", Host.Click ("CharacterSelectStartButton"));
		return list.ToArray ();
	}

	// A flat chunk: air, the given high (y 5) row, camera points (y 4), the low (y 3) row, routes (y 2) and two rows of
	// snow; as the start chunk it lies at y -1, so the toys run at y 1.
	protected static string[] Flat (int width = 30, string high = null, string low = null, string route = null) {
		string air = new string ('.', width);
		return new[] { air, high ?? air, "C" + new string ('.', width - 2) + "C", low ?? air, route ?? new string ('r', width), new string ('#', width), new string ('#', width) };
	}

	// Runs frames until the condition holds (at most the given seconds).
	protected static void Until (System.Func<bool> done, float seconds = 10) {
		bool ok;
		for (int i = 0; !(ok = done ()) && i < seconds / Host.FrameTime; i++) Engine.Frame (Host.FrameTime);
		Assert.True (ok);
	}

	protected static void Near (Vector2 expected, Vector2 actual, float tolerance = 1e-4f) {
		Assert.True (Mathf.Abs (expected.x - actual.x) <= tolerance && Mathf.Abs (expected.y - actual.y) <= tolerance,
			"expected " + expected + " ±" + tolerance + ", got " + actual);
	}
}

public class MapGeneratorRules : Rules {

	// Start 0 covers x 0..30; a second start chunk (Start 1, 12 wide) is placed at 30..42. The right edge belongs to
	// the next chunk once x rounds onto it, the search goes on from the cached index, and an x past the exit
	// generates chunks.
	[Theory]
	[InlineData (29.4f, 0, 0)]
	[InlineData (29.6f, 0, 1)]
	[InlineData (10f, 1, 1)]
	[InlineData (50f, 0, 2)]
	public void GetChunkIndexFindsTheChunkReachingPastX (float x, int cachedIndex, int expected) {
		var map = Map ();
		map.GenerateChunk ();
		Assert.Equal (expected, map.GetChunkIndex (x, cachedIndex));
		Assert.True (map.exitPosition.x - 1 >= x);
		Assert.Equal (x < 42 ? 2 : 3, map.generatedChunks.Count);
	}

	// A 3x3 block of snow placed after Start 0 sits at (30, -2), cells centred on y -2..0: a point is in it from
	// half a cell below the bottom row to half a cell above the top row, exclusive; x left of the map clamps to column 0.
	[Theory]
	[InlineData (31f, 0.4f, true, 31f, 0f)]
	[InlineData (31f, 0.5f, false, 0f, 0f)]
	[InlineData (31f, -2.4f, true, 31f, -2f)]
	[InlineData (31f, -2.5f, false, 0f, 0f)]
	[InlineData (-3f, 0f, true, 0f, 0f)]
	public void GetObjectReturnsTheCellAtThePosition (float x, float y, bool found, float cellX, float cellY) {
		var map = Map ();
		map.GenerateChunk (Chunks.Make (null, "Block 9", "NormalChunk", 0, "###", "###", "###"));
		GameObject cell = map.GetObject (new Vector2 (x, y));
		if (!found) {
			Assert.Null (cell);
			return;
		}
		Assert.NotNull (cell);
		Near (new Vector2 (cellX, cellY), cell.transform.position);
	}

	// Obstacle chunks have difficulty 0.05, 0.12 and 0.2 (x / 1000). One toy starts at 0.85 of the saved average, and
	// the Cauchy pick mostly takes the chunk nearest to that difficulty.
	[Theory]
	[InlineData (0, "Obstacle 71")]
	[InlineData (14, "Obstacle 72")]
	[InlineData (24, "Obstacle 73")]
	public void CauchyPicksChunksNearTheDifficulty (int savedAverage, string expected) {
		PlayerPrefs.SetInt ("diffAvg2", savedAverage);
		Run (Flat (), "Teddy");
		var op = Op.instance;
		op.goldChunk = op.normalChunk = op.environmentChunk = 0;
		op.obstacleChunk = 1;
		var map = MapGenerator.instance;
		var counts = new Dictionary<string, int> { { "Obstacle 71", 0 }, { "Obstacle 72", 0 }, { "Obstacle 73", 0 } };
		for (int i = 0; i < 200; i++) {
			map.GenerateChunk ();
			Chunk chunk = map.generatedChunks [map.generatedChunks.Count - 1];
			counts [chunk.name]++;
			map.ReturnToPool (chunk);
		}
		foreach (var pair in counts)
			if (pair.Key != expected) Assert.True (counts [expected] > 2 * pair.Value, expected + " " + counts [expected] + ", " + pair.Key + " " + pair.Value);
	}

	// Fillers (1, 2 and 3 wide) placed before a chunk add up to the amount: maximumAmount (5) below minimumDifficulty,
	// minimumAmount (0) above maximumDifficulty, else floor(1 + (1 - s) * 5) with s the difficulty's place between them.
	// The game's difficulty is 0 here; the limits are shifted around it (-0.3..0.3 is 0.1..0.7 at difficulty 0.4: 3).
	[Theory]
	[InlineData (-0.3f, 0.3f, 3)]
	[InlineData (0.1f, 0.7f, 5)]
	[InlineData (-0.5f, -0.1f, 0)]
	[InlineData (0f, 0.7f, 5)]
	public void FillerWidthsAddUpToTheAmountForTheDifficulty (float minimum, float maximum, int width) {
		var map = Map ();
		map.minimumDifficulty = minimum;
		map.maximumDifficulty = maximum;
		map.StartGame ();
		map.SetPrevOutlineType (FerrController.Type.rocky);
		int before = map.generatedChunks.Count;
		map.GenerateChunk ();
		int sum = 0;
		for (int i = before; i < map.generatedChunks.Count - 1; i++) {
			Chunk filler = map.generatedChunks [i];
			Assert.True (filler.CompareTag ("FillerChunk"));
			sum += Mathf.RoundToInt (filler.rightTop.x - filler.leftBottom.x);
		}
		Assert.Equal (width, sum);
	}

	// A returned chunk leaves a null slot, goes back to its pool and is placed again (not copied); the index search
	// steps over the null slot. The start chunk is not pooled, only renamed.
	[Fact]
	public void ReturnToPoolReusesTheChunk () {
		var map = Map ();
		map.GenerateChunk ();
		Chunk first = map.generatedChunks [1];
		map.ReturnToPool (first);
		Assert.Null (map.generatedChunks [1]);
		Assert.False (first.gameObject.activeSelf);
		map.GenerateChunk ();
		Assert.Same (first, map.generatedChunks [2]);
		Assert.Equal ("Start 1", first.name);
		Assert.Equal (2, map.GetChunkIndex (45));
		map.ReturnToPool (map.startChunk);
		Assert.Equal ("Start 0 - not used", map.startChunk.name);
	}
}

public class ChunkRules : Rules {

	// Cells are local positions minus leftBottom (here x - (-1)); a trampoline also fills the cell to its right, a
	// breakable width by height cells, and routes take none.
	[Fact]
	public void GroundArrayPlacesBlocksByLeftBottom () {
		Chunk chunk = Chunks.Make (null, "Chunk 5", "NormalChunk", 0, "..B.", ".T..", "r#r#");
		chunk.leftBottom = new Vector2 (-1, 0);
		chunk.GetComponentInChildren<Breakable> ().width = 2;
		GameObject[,] cells = chunk.GetGroundArray ();
		Assert.Equal (5, cells.GetLength (0));
		Assert.Equal (3, cells.GetLength (1));
		Assert.Equal ("Trampoline", cells [2, 1].name);
		Assert.Same (cells [2, 1], cells [3, 1]);
		Assert.Equal ("IceWall", cells [3, 2].name);
		Assert.Same (cells [3, 2], cells [4, 2]);
		Assert.Null (cells [1, 0]);
		Assert.Equal ("Snow", cells [2, 0].name);
		Assert.Equal ("Snow", cells [4, 0].name);
		Assert.Null (cells [0, 0]);
		Assert.Null (cells [2, 2]);
	}

	// The snow outline is traced from the first block above row 0 around the shape through block corners; points on
	// the chunk's left, right or bottom border are exact, inner corners move up to 0.05 and edge points up to 0.2.
	[Fact]
	public void OutlineFollowsTheBlockCorners () {
		Chunk chunk = Chunks.Make (null, "Chunk 7", "NormalChunk", 0, "....", "..##", "####", "####");
		chunk.Init ();
		var expected = new[] {
			new Vector3 (-0.5f, 1.5f, 0), new Vector3 (0.5f, 1.5f, 0.2f), new Vector3 (1.5f, 1.5f, 0.05f), new Vector3 (1.5f, 2.5f, 0.05f),
			new Vector3 (2.5f, 2.5f, 0.2f), new Vector3 (3.5f, 2.5f, 0), new Vector3 (3.5f, -0.5f, 0), new Vector3 (-0.5f, -0.5f, 0) };
		List<Vector2> outline = chunk.outlineColor0;
		Assert.Equal (expected.Length, outline.Count);
		for (int i = 0; i < expected.Length; i++)
			Near (expected [i], outline [i], expected [i].z + 1e-4f);
		Assert.Null (chunk.outlineColor1);
	}

	// Pieces are chained left edge to right edge, each entering at the previous exit height; two middle pieces are
	// needed from one, so it is cloned. A rises 0 to 2 (3 wide), B is flat (2 wide), C falls 1 to 0 (2 wide).
	[Fact]
	public void ComplexChunkChainsItsPieces () {
		Map ();
		var go = new GameObject ("Complex 8");
		go.transform.position = new Vector3 (1000, 0, 0);
		var complex = go.AddComponent<ComplexChunk> ();
		complex.startFolder = new GameObject ("start").transform;
		complex.middleFolder = new GameObject ("middle").transform;
		complex.endFolder = new GameObject ("end").transform;
		foreach (Transform folder in new[] { complex.startFolder, complex.middleFolder, complex.endFolder })
			folder.SetParent (go.transform, false);
		Chunk a = Chunks.Make (complex.startFolder, "Piece 1", "ComplexChunkChild", 0, "..#", ".##", "###");
		Chunks.Make (complex.middleFolder, "Piece 2", "ComplexChunkChild", 0, "##");
		Chunk c = Chunks.Make (complex.endFolder, "Piece 3", "ComplexChunkChild", 0, "#.", "##");
		complex.minimumMiddleAmount = complex.maximumMiddleAmount = 2;
		complex.Init ();
		complex.Restore ();

		Assert.Equal (2, complex.middleFolder.childCount);
		Near (new Vector2 (1000, 0), a.transform.position);
		Near (new Vector2 (1007, 1), c.transform.position);
		Near (new Vector2 (9, 3), complex.rightTop);
		Near (Vector2.zero, complex.leftBottom);
		Assert.Equal (1, complex.exitPosition);
		GameObject[,] cells = complex.GetGroundArray ();
		Assert.Equal (9, cells.GetLength (0));
		Assert.Equal (3, cells.GetLength (1));
		foreach (var cell in new[] { new Vector2 (2, 2), new Vector2 (3, 2), new Vector2 (6, 2), new Vector2 (7, 2), new Vector2 (8, 1) })
			Near (cell + new Vector2 (1000, 0), cells [(int)cell.x, (int)cell.y].transform.position);
		Assert.NotSame (cells [4, 2].transform.parent, cells [5, 2].transform.parent);
		Assert.Null (cells [8, 2]);
		Assert.Null (cells [3, 1]);
		Assert.Null (cells [0, 1]);
	}

	// A copy of the complex chunk (its pool doubled) sets up its switched-off pieces too, with their routes.
	[Fact]
	public void CopiedComplexChunkSetsUpItsPieces () {
		MapGenerator map = Map ();
		map.DuplicateChunks ();
		ComplexChunk copy = System.Array.Find (map.normalFolder.GetComponentsInChildren<ComplexChunk> (true), c => c.name.EndsWith ("(Clone)"));
		copy.gameObject.SetActive (true);
		copy.Restore ();
		Near (copy.transform.position + new Vector3 (3, 1), copy.GetRoutePosition (copy.transform.position + Vector3.right * 3).position);
	}
}

public class CharacterRules : Rules {

	static bool DoubleJumped (CharacterScript c) {
		return c.GetComponent<CharacterSoundHandler> ().jumpDoubleAudioSource.isPlaying;
	}

	static void Press (params KeyCode[] keys) {
		foreach (KeyCode key in keys) Input.SetKeyDown (key);
		Engine.Frame (Host.FrameTime);
	}

	// A double jump needs the ability and a jump from the ground more than 0.3 s before, and is spent by itself.
	[Fact]
	public void DoubleJumpOnlyAfterAGroundJump () {
		CharacterScript[] toys = Run (Flat (), "Robot", "Teddy");
		Host.Wait (0.2f);
		Press (KeyCode.R, KeyCode.E);
		Assert.True (toys [0].jumped && toys [1].jumped);
		Host.Wait (0.1f);
		Press (KeyCode.R);
		Assert.False (DoubleJumped (toys [0]));
		Host.Wait (0.3f);
		Press (KeyCode.R, KeyCode.E);
		Assert.True (DoubleJumped (toys [0]));
		Assert.False (DoubleJumped (toys [1]));
		Host.Wait (0.5f);
		Press (KeyCode.R);
		Assert.False (DoubleJumped (toys [0]));
	}

	// A finger held on the toy after its ground jump does not double jump; lifted and put down again, it does.
	[Fact]
	public void HeldTouchDoublesOnlyAfterRelease () {
		CharacterScript toy = Run (Flat (), "Robot") [0];
		Host.Wait (0.2f);
		Vector2 point = (Vector2)Host.ScreenPoint (toy.gameObject);
		Input.SetTouches (new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
		Engine.Frame (Host.FrameTime);
		Assert.True (toy.jumped);
		for (int i = 0; i < 30; i++) {
			Input.SetTouches (new Touch { fingerId = 0, position = (Vector2)Host.ScreenPoint (toy.gameObject), phase = TouchPhase.Stationary });
			Engine.Frame (Host.FrameTime);
		}
		Assert.False (DoubleJumped (toy));
		Input.SetTouches (new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
		Engine.Frame (Host.FrameTime);
		Input.SetTouches (new Touch { fingerId = 0, position = (Vector2)Host.ScreenPoint (toy.gameObject), phase = TouchPhase.Began });
		Engine.Frame (Host.FrameTime);
		Assert.True (DoubleJumped (toy));
	}

	// A press in the air that cannot jump is kept for 0.25 s: landing within it jumps again, later it is forgotten.
	[Theory]
	[InlineData (0.4f, true)]
	[InlineData (2f, false)]
	public void JumpBufferFiresOnLandingSoonAfter (float heightAboveGround, bool jumpsAgain) {
		CharacterScript toy = Run (Flat (), "Teddy") [0];
		Host.Wait (0.2f);
		float ground = toy.transform.position.y;
		Press (KeyCode.R);
		float y = ground;
		Until (() => {
			bool falling = toy.transform.position.y < y;
			y = toy.transform.position.y;
			return falling && y < ground + heightAboveGround;
		}, 3);
		Press (KeyCode.R);
		Host.Wait (1f);
		if (jumpsAgain)
			Assert.True (toy.transform.position.y > ground + 1);
		else
			Assert.Equal (ground, toy.transform.position.y, 3);
	}

	// Running into an ice wall (Breakable) breaks it with wallBreak; without it costs a heart, shown on the health bar.
	[Theory]
	[InlineData ("Soldier", 3, false)]
	[InlineData ("Teddy", 2, true)]
	public void WallDamageAgainstWallBreak (string name, int health, bool wallStands) {
		string wall = new string ('.', 14) + "B" + new string ('.', 15);
		CharacterScript toy = Run (Flat (30, null, wall, wall.Replace ('.', 'r')), name) [0];
		var bricks = MapGenerator.instance.startChunk.GetComponentsInChildren<Breakable> ();
		Host.Wait (5);
		Assert.True (toy.transform.position.x > 16);
		Assert.Equal (health, toy.health);
		foreach (Breakable brick in bricks) Assert.Equal (wallStands, brick.active);
		int hearts = 0;
		HealthBarInterface bar = Interface.instance.healthBars [0];
		foreach (Image heart in bar.heartImage)
			if (heart.enabled && heart.sprite == bar.activeHeartSprite) hearts++;
		Assert.Equal (health, hearts);
	}

	// A coin out of reach above the path is pulled to a coin magnet toy passing within 3 units and collected.
	[Theory]
	[InlineData ("Bunny", 1)]
	[InlineData ("Teddy", 0)]
	public void CoinMagnetPullsCoinsInReach (string name, int coins) {
		string high = new string ('.', 14) + "o" + new string ('.', 15);
		CharacterScript toy = Run (Flat (30, high), name) [0];
		Coin coin = MapGenerator.instance.startChunk.GetComponentInChildren<Coin> ();
		coin.Reset ();
		Until (() => toy.transform.position.x > 19);
		Assert.Equal (coins, Op.instance.currentCoins);
	}
}

public class MenuRules : Rules {

	static MenuManager Menu () {
		Host.Start ();
		Host.Wait (0.5f);
		return MenuManager.instance;
	}

	static List<string> Watch (Text label, float seconds) {
		var seen = new List<string> { label.text };
		for (int i = 0; i < seconds / Host.FrameTime; i++) {
			Engine.Frame (Host.FrameTime);
			if (seen [seen.Count - 1] != label.text) seen.Add (label.text);
		}
		return seen;
	}

	// The gold count goes up in time / deltaTime equal whole steps, and the last step sets the exact total.
	[Fact]
	public void AddCoinsCountsUpInStepsToTheTotal () {
		AppControl.AddCoins (7);
		MenuManager menu = Menu ();
		menu.AddCoins (100, 1f, 0.3f);
		Assert.Equal (new[] { "7", "40", "73", "106", "107" }, Watch (menu.gold, 1.2f));
	}

	// Cookies count up the same way while the menu is shown; on a hidden menu they are added at once.
	[Fact]
	public void AddCookiesCountsUpOrAddsAtOnceWhenHidden () {
		MenuManager menu = Menu ();
		menu.AddCookies (40, 1.5f, 0.1f);
		List<string> seen = Watch (menu.cookies, 1.8f);
		Assert.Equal (17, seen.Count);
		Assert.Equal ("30", seen [15]);
		Assert.Equal ("40", seen [16]);
		menu.gameObject.SetActive (false);
		menu.AddCookies (5, 1.5f, 0.1f);
		Assert.Equal ("45", menu.cookies.text);
	}

	// Remaining repair time reads as H:MM:SS, hours unpadded, below zero as 0.
	[Theory]
	[InlineData (3725.7f, "1:02:05")]
	[InlineData (36059f, "10:00:59")]
	[InlineData (-5f, "0:00:00")]
	public void GetRemTimeFormatsHoursMinutesSeconds (float seconds, string expected) {
		Assert.Equal (expected, SelectManager.GetRemTime (seconds));
	}

	// A repair ends the given seconds from now and keeps counting while the app is closed; a fast repair ends it
	// now with full health; a toy never repaired has none left.
	[Fact]
	public void AppControlRepairTimes () {
		AppControl.SetExpirationTime ("toyA", 120, true);
		Assert.InRange (AppControl.CharacterRepairRemainingTime ("toyA"), 119f, 120f);
		AppControl.CharacterFastRepair ("toyA", 5);
		Assert.True (AppControl.CharacterRepairRemainingTime ("toyA") <= 0);
		Assert.Equal (5, AppControl.GetCharacterHealth ("toyA"));
		Assert.Equal (0, AppControl.CharacterRepairRemainingTime ("toyB"));
	}

	// On connecting, products already paid for are restored: a cookie pack is consumed and its cookies added, a toy
	// owned, the unlimited pack enabled.
	[Fact]
	public void BillingRestoresPaidProductsOnConnect () {
		Host.Start ();
		AndroidInAppPurchaseManager.MarkPaid (GameBillingManager.COOKIE_SMALL);
		AndroidInAppPurchaseManager.MarkPaid (GameBillingManager.TEDDY);
		AndroidInAppPurchaseManager.MarkPaid (GameBillingManager.COOKIE_ULTIMATE);
		Host.Wait (0.5f);
		Toy teddy = System.Array.Find (ToyManager.instance.myToys, t => t.realMoneyID == GameBillingManager.TEDDY);
		Assert.Equal (GameBillingManager.COOKIEPACKAMOUNT_SMALL, AppControl.GetCookies ());
		Assert.True (AppControl.CharacterIsBuyed (teddy.characterPrefab.name));
		Assert.True (AppControl.IsUnlimitedCookies ());
	}
}

public class HudRules : Rules {

	// The digits show the value without leading zeros and at most all nines; zero still shows one digit.
	[Theory]
	[InlineData (1234, "999")]
	[InlineData (42, "-42")]
	[InlineData (0, "--0")]
	public void ScoreClampsToItsDigits (int value, string shown) {
		var go = new GameObject ("Score");
		go.SetActive (false);
		var score = go.AddComponent<ScoreInterface> ();
		score.digitObjects = new List<Image> ();
		for (int i = 0; i < 3; i++) score.digitObjects.Add (Build.Image ("Digit" + i, go.transform));
		for (int i = 0; i < 10; i++) score.digitSprirtes [i] = Build.Sprite (i.ToString ());
		go.SetActive (true);
		score.SetValue (value);
		string text = "";
		for (int i = 2; i >= 0; i--) text += score.digitObjects [i].enabled ? score.digitObjects [i].sprite.name : "-";
		Assert.Equal (shown, text);
	}

	// maxHealth hearts are shown full, centred on 0 at a spacing between heartDistance1 (45) and heartDistance5 (30),
	// and bent down by x squared times 0.005; the rest are hidden.
	[Fact]
	public void HealthBarLaysOutMaxHealthHearts () {
		var go = new GameObject ("HealthBar");
		go.SetActive (false);
		var bar = go.AddComponent<HealthBarInterface> ();
		for (int i = 0; i < bar.heartImage.Length; i++) bar.heartImage [i] = Build.Image ("Heart" + i, go.transform);
		bar.activeHeartSprite = Build.Sprite ("heart");
		go.SetActive (true);
		bar.SetMaxHealth (3);
		float[] xs = { -37.5f, 0, 37.5f };
		for (int i = 0; i < 6; i++) {
			Assert.Equal (i < 3, bar.heartImage [i].enabled);
			if (i < 3) {
				Assert.Same (bar.activeHeartSprite, bar.heartImage [i].sprite);
				Near (new Vector2 (xs [i], -xs [i] * xs [i] * 0.005f), bar.heartImage [i].transform.localPosition);
			}
		}
	}
}

public class OpRules : Rules {

	// Game over saves the average of the run's difficulty and the saved one, the saved count capped at 2:
	// saved 0.6 with one toy starts at 0.51, so (2 * 0.6 + 0.51) / 3 = 0.57.
	[Fact]
	public void GameOverSavesTheDifficultyAverage () {
		PlayerPrefs.SetInt ("diffAvg2", 60);
		PlayerPrefs.SetInt ("diffAmount", 5);
		Run (Flat (), "Teddy");
		Op.instance.GameOver (Vector2.zero);
		Assert.Equal (57, PlayerPrefs.GetInt ("diffAvg2"));
		Assert.Equal (3, PlayerPrefs.GetInt ("diffAmount"));
	}
}
