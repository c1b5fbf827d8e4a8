/*
 * Manages one rectangular level piece whose cells are the children of groundParent, laid on a
 * whole-unit grid between leftBottom and rightTop. Init runs the setup once. It spawns prefabs,
 * collects the routes sorted by x, the items, the random items and the camera points, builds the
 * cell grid through GetGroundArray, reads the block colours at the enter and exit rows and traces
 * one outline per block colour. GetGroundArray fills defaultBlocks and the firstColorNPosition
 * fields, and Init and GetOutlineList read them afterwards. Restore resets the items and starts
 * EnableIfColseEnough, which registers the outlines with FerrController once the camera is near
 * and then hands over to DisableIfNotUsed. When the camera has passed, DisableIfNotUsed removes
 * the outlines and deactivates the chunk or returns it to the pool. Validate only logs layout
 * problems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour
{
	/// <summary>
	/// Holds the grid cells; each child's local position minus leftBottom gives its array index.
	/// </summary>
	[SerializeField] protected Transform groundParent;
	/// <summary>
	/// Bounds in local units; the grid is (rightTop - leftBottom) cells, e.g. leftBottom (0,0) and
	/// rightTop (20,8) give a 20 x 8 array with columns 0..19.
	/// </summary>
	public Vector2 leftBottom;
	public Vector2 rightTop;
	/// <summary>
	/// Local rows (y) read by Init: enterPosition in column 0 and exitPosition in the last column,
	/// to find the edge block colours.
	/// </summary>
	public int enterPosition;
	public int exitPosition;
	
	/// <summary>
	/// Extra units past rightTop.x that the camera must also clear before DisableIfNotUsed releases
	/// the chunk.
	/// </summary>
	[Range (0, 10)] public int extraSize;

	/// <summary>
	/// Set by Init to world x / 10, e.g. a chunk at x = 150 gets 15.
	/// </summary>
	public float difficulty { get; protected set; }
	public Transform cachedTransform { get; protected set; }
	public int id { get; protected set; }
	/// <summary>
	/// Each list stays null unless Init found a block of that colour in row 1 or above and the
	/// chunk is not tagged FillerChunk.
	/// </summary>
	public List<Vector2> outlineColor0 { get; protected set; }
	public List<Vector2> outlineColor1 { get; protected set; }
	public List<Vector2> outlineColor2 { get; protected set; }
	/// <summary>
	/// Values 0..2 come from the enter and exit blocks, and 0 wins over 1 over 2. rightColorIndex
	/// is -1 when both exit cells are empty. leftColorIndex keeps its default of 0 when the enter
	/// cell is empty.
	/// </summary>
	public int leftColorIndex { get; protected set; }
	public int rightColorIndex { get; protected set; }
	
	[HideInInspector] public bool complexChunkChild;
	/// <summary>
	/// While true, DisableIfNotUsed keeps waiting after removing the outlines and does not release
	/// the chunk.
	/// </summary>
	[HideInInspector] public bool disableTurnOff;
	[HideInInspector] public bool backToThePool = true;

	List<GameObject> groundObjects;
	/// <summary>
	/// Lazily built grid, cached after the first GetGroundArray call; later child changes are not
	/// reflected.
	/// </summary>
	GameObject[,] objectList;
	List<Transform> sortedRoutes;
	/// <summary>
	/// Maps each Route child's transform to its Route component for IsValidRoute.
	/// </summary>
	Dictionary<Transform, Route> routeIsValid;
	List<RandomItems> allRandomItems;
	/// <summary>
	/// Set only by a normal Init; Validate's Init(true) leaves it false, so a normal Init still
	/// runs the full setup later.
	/// </summary>
	bool isInitCalled = false;
	/// <summary>
	/// Camera point positions relative to the chunk origin, sorted by x.
	/// </summary>
	List<Vector3> cameraPositionList;
	List<Item> itemList;
	Dictionary<GameObject, DefaultBlock> defaultBlocks;
	
	/// <summary>
	/// Jitter ranges for outline vertices: the edge range for corners and the normal range for
	/// straight steps.
	/// </summary>
	private Vector2 ferrEdgeRandom = Vector2.one * 0.05f;
	private Vector2 ferrNormalRandom = Vector2.one * 0.2f;
	/// <summary>
	/// (0,-1) marks a colour as not found yet, and any y below 0.5 counts as unset. A block in grid
	/// row 0 stores y = 0, which still reads as unset, so a later block can replace it. Init's y
	/// &gt; 0.5 test therefore only accepts a start in row 1 or above.
	/// </summary>
	private Vector2 firstColor0Position = -Vector2.up;
	private Vector2 firstColor1Position = -Vector2.up;
	private Vector2 firstColor2Position = -Vector2.up;
	
	private void Awake()
	{
		if (groundParent == null) {
			Debug.LogError ("groundParent is null", gameObject);
		}
		
		// The id comes from AppControl.GetIdFromName applied to the GameObject's name.
		id = AppControl.GetIdFromName(gameObject.name);
	}

	public virtual GameObject[,] GetGroundArray()
	{
		// Built only on the first call; every later call returns the same array.
		if (objectList == null) {
			// Casting to int truncates, so fractional bounds shrink the grid.
			objectList = new GameObject[(int)(rightTop.x - leftBottom.x), (int)(rightTop.y - leftBottom.y)];
			defaultBlocks = new Dictionary<GameObject, DefaultBlock> ();
			foreach (Transform t in groundParent) {
				// These bounds checks only log and use a half-unit tolerance; the child is still
				// placed below.
				if (t.localPosition.x < leftBottom.x - 0.5f) {
					Debug.LogError ("This object is outside of the chunk", t.gameObject);
				} else if (t.localPosition.y < leftBottom.y - 0.5f) {
					Debug.LogError ("This object is outside of the chunk", t.gameObject);
				} else if (t.localPosition.x > rightTop.x - 0.5f) {
					Debug.LogError ("This object is outside of the chunk", t.gameObject);
				} else if (t.localPosition.y > rightTop.y - 0.5f) {
					Debug.LogError ("This object is outside of the chunk", t.gameObject);
				}
				
				// Route markers are skipped, so they never occupy a cell.
				if (t.CompareTag("Route")) {
					continue;
				}
				
				// Index example: local x 3 with leftBottom.x -2 gives column 5.
				if (objectList[(int)(t.localPosition.x - leftBottom.x), (int)(t.localPosition.y - leftBottom.y)] != null) {
					Debug.LogError ("There is an another object in the same position", t.gameObject);
				}
				
				// Snow blocks are registered in defaultBlocks for colour lookups. The first block
				// of each colour in child order (with y of at least 0.5) becomes the outline
				// starting cell.
				if (t.CompareTag("Ground_Snow")) {
					DefaultBlock block = t.GetComponent<DefaultBlock> ();
					if (block != null) {
						defaultBlocks.Add (t.gameObject, block);
						if (block.color0) {
							if (firstColor0Position.y < 0.5f) {
								firstColor0Position = Vector2.right * (t.localPosition.x - leftBottom.x)
													+ Vector2.up * (t.localPosition.y - leftBottom.y);
							}
						}
						if (block.color1) {
							if (firstColor1Position.y < 0.5f) {
								firstColor1Position = Vector2.right * (t.localPosition.x - leftBottom.x)
													+ Vector2.up * (t.localPosition.y - leftBottom.y);
							}
						}
						if (block.color2) {
							if (firstColor2Position.y < 0.5f) {
								firstColor2Position = Vector2.right * (t.localPosition.x - leftBottom.x)
													+ Vector2.up * (t.localPosition.y - leftBottom.y);
							}
						}
					} else {
						Debug.LogError ("The DefaultBlock component is missing", t.gameObject);
					}
				}
				
				objectList[(int)(t.localPosition.x - leftBottom.x), (int)(t.localPosition.y - leftBottom.y)] = t.gameObject;
				
				// A trampoline fills two cells: its own and the one to its right.
				if (t.CompareTag("Trampoline")) {
					if (objectList[(int)(t.localPosition.x - leftBottom.x) + 1, (int)(t.localPosition.y - leftBottom.y)] != null) {
						Debug.LogError ("There is an another object in the same position", t.gameObject);
					}
					objectList[(int)(t.localPosition.x - leftBottom.x) + 1, (int)(t.localPosition.y - leftBottom.y)] = t.gameObject;
				}
				
				// A breakable fills width x height cells, starting from its own cell at the
				// bottom-left; cell (0,0) was already set above.
				if (t.CompareTag("Breakable")) {
					Breakable br = t.GetComponent<Breakable> ();
					if (br == null) {
						Debug.LogError ("Breakable component is missing", t.gameObject);
					}
					
					for (int i = 0; i < br.width; i++) {
						for (int j = 0; j < br.height; j++) {
							if (i == 0 && j == 0) {
								continue;
							}
							if (objectList[(int)(t.localPosition.x - leftBottom.x) + i, (int)(t.localPosition.y - leftBottom.y) + j] != null) {
								Debug.LogError ("There is an another object in the same position", t.gameObject);
							}
							objectList[(int)(t.localPosition.x - leftBottom.x) + i, (int)(t.localPosition.y - leftBottom.y) + j] = t.gameObject;
						}
					}
				}
			}
		}
		
		return objectList;
	}

	public virtual bool IsValidRoute(Transform routeTransform)
	{
        // Lazily runs Init so the route collections exist.
        if (sortedRoutes == null || routeIsValid == null)
        {
			Init ();
		}
		
		// routeTransform must be one of this chunk's Route transforms; the dictionary indexer
		// throws for any other key.
		Route route = routeIsValid[routeTransform];
		if (route != null)
        {
			return route.valid && !route.temporaryDisabled;
		} 
        else
        {
			return false;
		}
	}

	/// <summary>
	/// Takes a world position and returns the route in the same column (within half a unit in x)
	/// whose y is closest. Needs Init to have run, because it uses sortedRoutes and
	/// cachedTransform.
	/// </summary>
	public virtual Transform GetRoutePosition(Vector2 position)
	{
        // Both range checks only log; the search still runs.
        if (Mathf.RoundToInt(position.x) < cachedTransform.position.x + leftBottom.x) {
			Debug.LogError ("invalid parameter", gameObject);
		}
		if (Mathf.RoundToInt(position.x) > cachedTransform.position.x + rightTop.x) {
			Debug.LogError ("invalid parameter", gameObject);
		}
		
		Transform retVal = null;
		// Finds the first route whose column reaches past position.x. The loop then steps right
		// while routes stay within half a unit and keeps the one with the least y difference.
		// Example: for (10.2, 3) with routes at (10,1), (10,4) and (11,0), the differences are 2,
		// then 1, and the scan stops at x = 11; it returns (10,4).
		int startIndex = sortedRoutes.FindIndex (rt => (position.x < rt.position.x + 0.5f));
		float prevDiff = float.PositiveInfinity;
		do {
			float diff = Mathf.Abs (sortedRoutes [startIndex].position.y - position.y);
			if (diff < prevDiff) {
				prevDiff = diff;
				retVal = sortedRoutes [startIndex];
			}
			startIndex++;
		} while (startIndex < sortedRoutes.Count && position.x > sortedRoutes [startIndex].position.x - 0.5f);
		
		return retVal;
	}

	public virtual List<Vector3> GetCameraPositionList()
	{
		return cameraPositionList;
	}

	public virtual void Validate()
	{
		if (leftBottom.x > rightTop.x) {
			Debug.LogError ("leftBottom.x is larger than rightTop.x", gameObject);
		} else if (leftBottom.y > rightTop.y) {
			Debug.LogError ("leftBottom.y is larger than rightTop.y", gameObject);
		}

        // Runs the full setup without setting isInitCalled, so sortedRoutes and difficulty are
        // filled for the checks below.
        Init (true);
		
		// Start, complex-child and filler chunks are exempt from the difficulty-versus-position
		// check.
		if (!gameObject.CompareTag("StartChunk")
			&& !gameObject.CompareTag("ComplexChunkChild")
			&& !gameObject.CompareTag("FillerChunk")) {
			if (Mathf.Abs (transform.position.x - difficulty * 10) > 20) {
				Debug.LogWarning ("the difficulty is " + difficulty + " but the position is (" + transform.position.x + ", *, *)", gameObject);
			}
		}
		// All four bounds must be whole numbers.
		if (Mathf.Abs (leftBottom.x - Mathf.Round (leftBottom.x)) > Mathf.Epsilon) {
			Debug.LogError ("leftBottom is invalid", gameObject);
		} else if (Mathf.Abs (leftBottom.y - Mathf.Round (leftBottom.y)) > Mathf.Epsilon) {
			Debug.LogError ("leftBottom is invalid", gameObject);
		} else if (Mathf.Abs (rightTop.x - Mathf.Round (rightTop.x)) > Mathf.Epsilon) {
			Debug.LogError ("rightTop is invalid", gameObject);
		} else if (Mathf.Abs (rightTop.y - Mathf.Round (rightTop.y)) > Mathf.Epsilon) {
			Debug.LogError ("rightTop is invalid", gameObject);
		}
		
		foreach (Transform t in groundParent) {
			if (Mathf.Abs (t.localPosition.x - Mathf.Round (t.localPosition.x)) > Mathf.Epsilon
				|| Mathf.Abs (t.localPosition.y - Mathf.Round (t.localPosition.y)) > Mathf.Epsilon) {
				Debug.LogError ("invalid position", t.gameObject);
			}
			bool invalid = false;
			// A child must lie between leftBottom and rightTop - 1 on both axes. This is stricter
			// than GetGroundArray's half-unit tolerance.
			if (t.localPosition.x < leftBottom.x - Mathf.Epsilon) {
				invalid = true;
			} else if (t.localPosition.x > rightTop.x - 1 + Mathf.Epsilon) {
				invalid = true;
			} else if (t.localPosition.y < leftBottom.y - Mathf.Epsilon) {
				invalid = true;
			} else if (t.localPosition.y > rightTop.y - 1 + Mathf.Epsilon) {
				invalid = true;
			}
			if (invalid) {
				Debug.LogError ("This gameObject is placed outside of the chunk", t.gameObject);
			}
		}
		
		CameraLinePoint[] cameraPointList = GetComponentsInChildren<CameraLinePoint>();
		if (cameraPointList.Length == 0 && !CompareTag("FillerChunk")) {
			Debug.LogError ("missing CameraLinePoint", gameObject);
		}
		foreach (CameraLinePoint point in cameraPointList) {
			// Camera points must not sit directly under groundParent.
			if (point.transform.parent == groundParent) {
				Debug.LogError("CameraLinePoint should be in the other folder", point.gameObject);
			}
			
			Vector3 p = point.transform.localPosition;
			if (p.x < leftBottom.x) {
				Debug.LogError("invalid position", point.gameObject);
			} else if (p.x > rightTop.x) {
				Debug.LogError("invalid position", point.gameObject);
			}
		}
		
		Transform otherTransform = null;
		// Only groundParent and a child named "other" are expected directly under the chunk.
		foreach (Transform t in transform) {
			if (t.name.Equals("other")) {
				otherTransform = t;
			} else if (!t.Equals(groundParent)) {
				Debug.LogWarning("This gameObject should be in the 'other' folder", t.gameObject);
			}
		}
		
		if (otherTransform == null) {
			Debug.LogWarning ("the 'other' child is missing", gameObject);
		} else {
			Transform[] tList = otherTransform.GetComponentsInChildren<Transform>();
			List<Transform> tSortedList = new List<Transform>(tList);
			// Sorting by x, and by y within a column, puts objects in the same spot next to each
			// other for the duplicate check below.
			tSortedList.Sort((t1, t2) => t1.position.x != t2.position.x ? t1.position.x.CompareTo(t2.position.x) : t1.position.y.CompareTo(t2.position.y));
			
			for (int i = 0; i < tSortedList.Count; i++) {
				Transform t = tSortedList[i];
				
				if (t.tag.Equals("Ground")) {
					Debug.LogWarning("This gameObject should be in the 'ground' folder", t.gameObject);
				} else if (t.tag.Equals("Enemy")) {
					Debug.LogWarning("This gameObject should be in the 'ground' folder", t.gameObject);
				} else if (t.tag.Equals("Trampoline")) {
					Debug.LogWarning("This gameObject should be in the 'ground' folder", t.gameObject);
				} else if (t.tag.Equals("OneWayGround")) {
					Debug.LogWarning("This gameObject should be in the 'ground' folder", t.gameObject);
				}
				
				// An object is flagged as a duplicate only if both it and its neighbour have
				// enabled SpriteRenderers showing the same sprite.
				if (i > 0) {
					if (((Vector2)tSortedList[i].position - (Vector2)tSortedList[i - 1].position).magnitude < Mathf.Epsilon) {
						SpriteRenderer rend1 = tSortedList[i - 1].GetComponent<SpriteRenderer>();
						SpriteRenderer rend2 = tSortedList[i].GetComponent<SpriteRenderer>();
						if (rend1 != null && rend2 != null) {
							if (rend1.sprite.Equals(rend2.sprite) && rend1.enabled && rend2.enabled) {
								Debug.LogWarning("There is an another gameObject in the same position", tSortedList[i].gameObject);
							}
						}
					}
				}
			}
		}
		
		if (sortedRoutes.Count == 0) {
			Debug.LogError("There is no Route in this chunk(" + gameObject.name + ")", gameObject);
		}
		// Adjacent routes must be less than 2 units apart in x; routes at x 3 and 5 log an error.
		for (int i = 0; i < sortedRoutes.Count - 1; i++) {
			if (sortedRoutes[i + 1].position.x >= sortedRoutes[i].position.x + 2 - Mathf.Epsilon) {
				Debug.LogError("missing Route object(" + gameObject.name + ")", gameObject);
			}
		}
		// The last route must reach column rightTop.x - 1 and the first must start at
		// leftBottom.x, compared in local units.
		if (sortedRoutes.Count > 0) {
			if (sortedRoutes[sortedRoutes.Count - 1].localPosition.x < rightTop.x - 1 - Mathf.Epsilon) {
				Debug.LogError("missing Route object(" + gameObject.name + ")", gameObject);
			}
			if (sortedRoutes[0].localPosition.x > leftBottom.x + Mathf.Epsilon) {
				Debug.LogError("missing Route object(" + gameObject.name + ")", gameObject);
			}
		}
	}

	/// <summary>
	/// Needs a prior Init, which creates itemList and allRandomItems.
	/// </summary>
	public virtual void Restore()
	{
		foreach (Item item in itemList) {
			item.Reset ();
		}
		foreach (RandomItems randomItems in allRandomItems) {
			randomItems.Randomize ();
		}
		
		StartCoroutine(EnableIfColseEnough ());
	}

	public virtual void Init(bool calledFromValidate = false, bool calledFromChunkCopy = false)
	{
        if (!isInitCalled) {
			if (!calledFromValidate) {
				isInitCalled = true;
			}
			// Each spawner spawns its content and is then removed. SetActive(false) hides it at
			// once, because Destroy only takes effect at the end of the frame.
			PrefabSpawner[] prefabSpawnerList = GetComponentsInChildren<PrefabSpawner> ();
			for (int i = 0; i < prefabSpawnerList.Length; i++) {
				prefabSpawnerList [i].Spawn ();
                prefabSpawnerList [i].gameObject.SetActive (false);
				Destroy(prefabSpawnerList [i].gameObject);
			}

			cachedTransform = transform;
			difficulty = cachedTransform.position.x / 10;

			sortedRoutes = new List<Transform>();
			routeIsValid = new Dictionary<Transform, Route>();
			Route[] routes = GetComponentsInChildren<Route>();
			foreach (Route r in routes) {
				Transform t = r.transform;
				sortedRoutes.Add(t);
				routeIsValid.Add(t, r);
			}
			// Sorted by local x; GetRoutePosition's scan and Validate's gap checks depend on this
			// order.
			sortedRoutes.Sort((p1, p2) => p1.localPosition.x.CompareTo(p2.localPosition.x));

			Transform otherTransform = null;
			foreach (Transform t in transform) {
				if (t.name.Equals("other")) {
					otherTransform = t;
				} else if (t != groundParent) {
					Debug.LogError("Invalid name, this should be 'other'", t.gameObject);
				}
			}

			itemList = new List<Item>();
			allRandomItems = new List<RandomItems>();
			
			Item[] iList = groundParent.GetComponentsInChildren<Item>();
			foreach (Item i in iList) {
				i.Init();
				itemList.Add(i);
			}
			if (otherTransform != null) {
				foreach (Transform t in otherTransform) {
					// Inactive children of "other" are switched back on with a warning, except
					// when called from a chunk copy.
					if (!t.gameObject.activeSelf && !calledFromChunkCopy) {
						Debug.LogWarning("This gameObject is turned off", t.gameObject);
						t.gameObject.SetActive (true);
					}

					RandomItems rand = t.GetComponent<RandomItems>();
					if (rand != null) {
						rand.Init (calledFromChunkCopy);
						allRandomItems.Add(rand);

						// GetComponentsInChildren also returns the component on t itself, which is
						// already added above.
						RandomItems[] r = t.GetComponentsInChildren<RandomItems>();
						foreach (RandomItems randInChildren in r) {
							if (randInChildren == rand) continue;
							randInChildren.Init (calledFromChunkCopy);
							allRandomItems.Add(randInChildren);
						}
					} else {
						Item it = t.GetComponent<Item>();
						if (it != null) {
							it.Init();
							itemList.Add(it);
						}
						// As above, the Item on t itself is found again here and skipped.
						Item[] itemsInChildren = t.GetComponentsInChildren<Item>();
						foreach (Item item in itemsInChildren) {
							if (item == it) continue;
							item.Init();
							itemList.Add(item);
						}
					}
				}
			} else {
				Debug.LogWarning("The 'other' folder is missing", gameObject);
			}

			cameraPositionList = new List<Vector3>();
			
			CameraLinePoint[] cameraPointList = GetComponentsInChildren<CameraLinePoint>();
			foreach (CameraLinePoint cp in cameraPointList) {
				Vector3 pos = cp.transform.position - cachedTransform.position;
				cameraPositionList.Add(pos);

				// Camera points are expected to have a relative z between -20 and -5.
				if (pos.z > -5 || pos.z < -20) {
					Debug.LogWarning ("invalid z value", cp.gameObject);
				}
			}
			cameraPositionList.Sort((p1, p2) => p1.x.CompareTo(p2.x));

			// This builds the grid and, as a side effect, fills defaultBlocks and the
			// firstColorNPosition fields that the rest of Init reads.
			GameObject[,] groundObjectsArr = GetGroundArray();
				
			// Column 0 at the enter row, e.g. enterPosition 3 and leftBottom.y 0 read cell [0,3].
			GameObject enterBlock = groundObjectsArr [0, Mathf.RoundToInt (enterPosition - leftBottom.y)];
			if (enterBlock != null) {
				if (defaultBlocks.ContainsKey (enterBlock)) {
					DefaultBlock blockInfo = defaultBlocks [enterBlock];
					
					if (blockInfo.color0) {
						leftColorIndex = 0;
					} else if (blockInfo.color1) {
						leftColorIndex = 1;
					} else if (blockInfo.color2) {
						leftColorIndex = 2;
					}
				}
			}
			
			// Reads the last column at the exit row and falls back to one row lower, e.g. width 20
			// and exitPosition 3 try [19,3] and then [19,2].
			GameObject exitBlock = groundObjectsArr [Mathf.RoundToInt (rightTop.x - leftBottom.x - 1), Mathf.RoundToInt (exitPosition - leftBottom.y)];
			if (exitBlock == null) {
				exitBlock = groundObjectsArr [Mathf.RoundToInt (rightTop.x - leftBottom.x - 1), Mathf.RoundToInt (exitPosition - leftBottom.y - 1)];
			}
			if (exitBlock != null) {
				if (defaultBlocks.ContainsKey (exitBlock)) {
					DefaultBlock blockInfo = defaultBlocks [exitBlock];
					
					if (blockInfo.color0) {
						rightColorIndex = 0;
					} else if (blockInfo.color1) {
						rightColorIndex = 1;
					} else if (blockInfo.color2) {
						rightColorIndex = 2;
					}
				}
			} else {
				// Reached only when both exit cells are empty. A non-snow exit block leaves
				// rightColorIndex unchanged.
				rightColorIndex = -1;
			}
			
			if (firstColor0Position.y > 0.5f && !CompareTag ("FillerChunk")) {
				outlineColor0 = GetOutlineList(groundObjectsArr, 0);
			}
			if (firstColor1Position.y > 0.5f && !CompareTag ("FillerChunk")) {
				outlineColor1 = GetOutlineList(groundObjectsArr, 1);
			}
			if (firstColor2Position.y > 0.5f && !CompareTag ("FillerChunk")) {
				outlineColor2 = GetOutlineList(groundObjectsArr, 2);
			}
		} else {
			if (!calledFromValidate) {
				Debug.LogError ("Init () is alredy called", gameObject);
			}
		}
	}
	
	private List<Vector2> GetOutlineList(GameObject[,] groundArray, int colorIndex)
	{
		// Returns the corners of one colour region, in grid coordinates relative to leftBottom,
		// found by tracing its border.
		Vector2 firstPos = firstColor0Position;
		if (colorIndex == 1) {
			firstPos = firstColor1Position;
		}
		if (colorIndex == 2) {
			firstPos = firstColor2Position;
		}
		
		List<Vector2> retVal = new List<Vector2>();
		int minX = Mathf.RoundToInt(firstPos.x);
		int minY = Mathf.RoundToInt(firstPos.y);
		
		// Walks left along the starting row while the next cell is snow of the same colour, so the
		// trace starts at the leftmost cell of that run.
		bool finish = false;
		while (!finish) {
			finish = true;
			if (minX > 0) {
				GameObject g = groundArray[minX - 1, (int)firstPos.y];
				if (g != null) {
					if (g.CompareTag("Ground_Snow")) {
						if (colorIndex == 0 && defaultBlocks[g].color0) {
							finish = false;
						}
						if (colorIndex == 1 && defaultBlocks[g].color1) {
							finish = false;
						}
						if (colorIndex == 2 && defaultBlocks[g].color2) {
							finish = false;
						}
					}
				}
			}
			
			if (!finish) {
				minX--;
			}
		}
		
		// Starts at the lower-left corner of the start cell, heading up (angle π/2). Corners sit
		// at half-integer coordinates and cell centres at integers.
		Vector2 startPos = Vector2.right * (minX - 0.5f) + Vector2.up * (minY - 0.5f);
		Vector2 currentPosition = startPos;
		float currentAngle = Mathf.PI / 2; // 90
		int ttl = 128;
		
		bool consistent = false;
		do {
			// The two probes lie 0.707 units away at ±45° from the heading, which are the centres
			// of the cells ahead-left and ahead-right. Cells outside the grid count as empty.
			Vector2 nextPositionLeft = currentPosition + Vector2.right * Mathf.Cos(currentAngle + Mathf.PI / 4) * 0.707f + Vector2.up * Mathf.Sin(currentAngle + Mathf.PI / 4) * 0.707f;
			Vector2 nextPositionRight = currentPosition + Vector2.right * Mathf.Cos(currentAngle - Mathf.PI / 4) * 0.707f + Vector2.up * Mathf.Sin(currentAngle - Mathf.PI / 4) * 0.707f;
			
			GameObject left;
			if (nextPositionLeft.x > -0.5f && nextPositionLeft.y > -0.5f && nextPositionLeft.x < rightTop.x - leftBottom.x - 0.5f && nextPositionLeft.y < rightTop.y - leftBottom.y - 0.5f) {
				left = groundArray[Mathf.RoundToInt(nextPositionLeft.x), Mathf.RoundToInt(nextPositionLeft.y)];
			} else {
				left = null;
			}
			GameObject right;
			if (nextPositionRight.x > -0.5f && nextPositionRight.y > -0.5f && nextPositionRight.x < rightTop.x - leftBottom.x - 0.5f && nextPositionRight.y < rightTop.y - leftBottom.y - 0.5f) {
				right = groundArray[Mathf.RoundToInt(nextPositionRight.x), Mathf.RoundToInt(nextPositionRight.y)];
			} else {
				right = null;
			}
			
			bool thisLeft = false;
			if (left != null && left.CompareTag("Ground_Snow")) {
				if (colorIndex == 0 && defaultBlocks[left].color0) {
					thisLeft = true;
				}
				if (colorIndex == 1 && defaultBlocks[left].color1) {
					thisLeft = true;
				}
				if (colorIndex == 2 && defaultBlocks[left].color2) {
					thisLeft = true;
				}
			}
			bool thisRight = false;
			if (right != null && right.CompareTag("Ground_Snow")) {
				if (colorIndex == 0 && defaultBlocks[right].color0) {
					thisRight = true;
				}
				if (colorIndex == 1 && defaultBlocks[right].color1) {
					thisRight = true;
				}
				if (colorIndex == 2 && defaultBlocks[right].color2) {
					thisRight = true;
				}
			}
			
			// Both cells ahead are filled, so the path is blocked: add a corner and turn left by
			// 90°. The region stays on the right-hand side.
			if (thisLeft && thisRight) {
				if (currentPosition.x > 0 && currentPosition.x < rightTop.x - leftBottom.x - 1 && currentPosition.y > 0) {
					// Interior vertices get jitter; vertices on the left, right or bottom border
					// rows stay exact.
					retVal.Add(currentPosition + Vector2.right * UnityEngine.Random.Range(-ferrEdgeRandom.x, ferrEdgeRandom.x)
						+ Vector2.up * UnityEngine.Random.Range(-ferrEdgeRandom.y, ferrEdgeRandom.y));
				} else {
					retVal.Add(currentPosition);
				}
				
				currentAngle += Mathf.PI - Mathf.PI / 2;
				currentPosition += Vector2.right * Mathf.Cos(currentAngle) + Vector2.up * Mathf.Sin(currentAngle);
			} else if (!thisLeft && thisRight) {
				if (currentPosition.x > 0 && currentPosition.x < rightTop.x - leftBottom.x - 1 && currentPosition.y > 0) {
					retVal.Add(currentPosition + Vector2.right * UnityEngine.Random.Range(-ferrNormalRandom.x, ferrNormalRandom.x)
						+ Vector2.up * UnityEngine.Random.Range(0, ferrNormalRandom.y));
				}
				
				currentPosition += Vector2.right * Mathf.Cos(currentAngle) + Vector2.up * Mathf.Sin(currentAngle);
			} else if (!thisLeft && !thisRight) {
				if (currentPosition.x > 0 && currentPosition.x < rightTop.x - leftBottom.x - 1 && currentPosition.y > 0) {
					retVal.Add(currentPosition + Vector2.right * UnityEngine.Random.Range(-ferrEdgeRandom.x, ferrEdgeRandom.x)
						+ Vector2.up * UnityEngine.Random.Range(-ferrEdgeRandom.y, ferrEdgeRandom.y));
				} else {
					retVal.Add(currentPosition);
				}
				
				currentAngle -= Mathf.PI - Mathf.PI / 2;
				currentPosition += Vector2.right * Mathf.Cos(currentAngle) + Vector2.up * Mathf.Sin(currentAngle);
			} else if (thisLeft && !thisRight) {
				if (currentPosition.x > 0 && currentPosition.x < rightTop.x - leftBottom.x - 1 && currentPosition.y > 0) {
					Vector2 r = Vector2.right * UnityEngine.Random.Range(-ferrEdgeRandom.x, 0)
						+ Vector2.up * UnityEngine.Random.Range(0, ferrEdgeRandom.y);
					// Rotates the offset r by currentAngle so the jitter points relative to the
					// heading.
					Vector2 rotated = Vector2.right * (Mathf.Cos(-currentAngle) * r.x + Mathf.Sin(-currentAngle) * r.y)
						+ Vector2.up * (-Mathf.Sin(-currentAngle) * r.x + Mathf.Cos(-currentAngle) * r.y);
					retVal.Add(currentPosition + rotated);
				} else {
					retVal.Add(currentPosition);
				}
				
				currentAngle += Mathf.PI - Mathf.PI / 2;
				currentPosition += Vector2.right * Mathf.Cos(currentAngle) + Vector2.up * Mathf.Sin(currentAngle);
			}
			// The trace ends on returning within 0.5 units of the start, or after 128 steps. The
			// list is returned either way.
			if ((currentPosition - startPos).magnitude < 0.5f) {
				consistent = true;
			}
			
			ttl--;
			if (ttl == 0) {
				Debug.LogWarning ("outline detect failed, ttl = 0", gameObject);
			}
		} while (ttl > 0 && !consistent);
		
		return retVal;
	}

	private System.Collections.IEnumerator EnableIfColseEnough()
	{
		// Polls every 0.5 s until the chunk's left edge is within half the camera width plus
		// Op.chunkContentSafetyDistance of the camera's x.
		while (cachedTransform.position.x + leftBottom.x > CameraScript.instance.cachedTransform.position.x + CameraScript.instance.cameraSize.x / 2 + Op.chunkContentSafetyDistance) {
			yield return new WaitForSeconds (0.5f);
		}
		
		// The previous chunk's outline type is read once before any registration, so
		// SetPrevOutlineType calls below do not affect the other colours of this chunk.
		FerrController.Type prevOutlineType = MapGenerator.instance.prevFerrType;
		
		// Starts the release watcher now, so removal follows registration.
		StartCoroutine (DisableIfNotUsed ());
		
		if (!CompareTag ("FillerChunk")) {
			if (outlineColor0 != null) {
				FerrController.Type type;
				// Random.Range with int bounds excludes 2, so this is a 50/50 choice between rocky
				// and icy.
				if (UnityEngine.Random.Range (0, 2) == 0) {
					type = FerrController.Type.rocky;
				} else {
					type = FerrController.Type.icy;
				}
				// If this colour touches the left edge and the previous chunk left a type, that
				// type is reused so the outline continues seamlessly.
				if (leftColorIndex == 0) {
					if (prevOutlineType != FerrController.Type.none) {
						type = prevOutlineType;
					}
				}
				FerrController.instance.AddOutline (this, outlineColor0, type);
				
				// If this colour also reaches the right edge, its type is passed on to the next
				// chunk.
				if (rightColorIndex == 0) {
					MapGenerator.instance.SetPrevOutlineType(type);
				}
			}
			if (outlineColor1 != null) {
				FerrController.Type type;
				if (UnityEngine.Random.Range (0, 2) == 0) {
					type = FerrController.Type.rocky;
				} else {
					type = FerrController.Type.icy;
				}
				if (leftColorIndex == 1) {
					if (prevOutlineType != FerrController.Type.none) {
						type = prevOutlineType;
					}
				}
				FerrController.instance.AddOutline (this, outlineColor1, type);
				
				if (rightColorIndex == 1) {
					MapGenerator.instance.SetPrevOutlineType(type);
				}
			}
			if (outlineColor2 != null) {
				FerrController.Type type;
				if (UnityEngine.Random.Range (0, 2) == 0) {
					type = FerrController.Type.rocky;
				} else {
					type = FerrController.Type.icy;
				}
				if (leftColorIndex == 2) {
					if (prevOutlineType != FerrController.Type.none) {
						type = prevOutlineType;
					}
				}
				FerrController.instance.AddOutline (this, outlineColor2, type);
				
				if (rightColorIndex == 2) {
					MapGenerator.instance.SetPrevOutlineType(type);
				}
			}
			
			// When the exit cells are empty, the next chunk starts with no inherited type.
			if (rightColorIndex == -1) {
				MapGenerator.instance.SetPrevOutlineType(FerrController.Type.none);
			}
		}
	}

	private System.Collections.IEnumerator DisableIfNotUsed()
	{
		// Waits at least one second, then polls each second until the camera's left edge minus 1
		// passes the chunk's right edge plus extraSize. For a chunk at x 100 with rightTop.x 20
		// and extraSize 2, the camera's left edge must reach 123.
		do {
			yield return new WaitForSeconds (1);
		} while (CameraScript.instance.cachedTransform.position.x - CameraScript.instance.cameraSize.x / 2 - 1
			< cachedTransform.position.x + rightTop.x + extraSize);
		
		// Only chunks that traced an outline call Remove; filler chunks never trace one.
		if (outlineColor0 != null || outlineColor1 != null || outlineColor2 != null) {
			FerrController.instance.Remove (this);
		}
		
		while (disableTurnOff) {
			yield return new WaitForSeconds (1);
		}
		
		// Complex-chunk children are just deactivated; other chunks go back to MapGenerator's
		// pool.
		if (complexChunkChild) {
			gameObject.SetActive (false);
		} else {
			MapGenerator.instance.ReturnToPool (this);
		}
	}
}
