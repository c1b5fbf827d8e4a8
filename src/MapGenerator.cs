/*
 * Builds an endless level out of pooled Chunk objects laid end to end, each one placed at a
 * running exit position. Awake sorts the chunks from six folders into per-category pools, hides
 * them, and places the start chunk. GenerateChunk picks the next chunk: start chunks while
 * characterSelect is true, otherwise a category weighted by Op, then a chunk weighted by how close
 * its difficulty is to the current one. Before that chunk it may add filler chunks, and
 * ActivateChunk then positions it, records it in generatedChunks and extends the camera path and
 * exit position. Lookups such as GetChunkIndex, GetObject and GetCameraPosition read that shared
 * state, while ReturnToPool, Clean, Restart and StartGame recycle chunks and switch between start
 * mode and play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class MapGenerator : MonoBehaviour
{
	public float chunkRepeatTimeLimit = 60;

	/// <summary>
	/// Singleton reference, assigned in Awake; ReturnToPool is reached through it from Clean.
	/// </summary>
	public static MapGenerator instance { get; private set; }
	/// <summary>
	/// Last position passed to GetObject.
	/// </summary>
	public Vector2 prevGetPosition { get; private set; }
	/// <summary>
	/// World point where the next chunk's entry is aligned; reset to zero by Awake and Restart and
	/// advanced by each ActivateChunk.
	/// </summary>
	public Vector2 exitPosition { get; private set; }
	/// <summary>
	/// Set only through SetPrevOutlineType; when it is none, SpawnFillerChunk adds no fillers
	/// unless the next chunk is a complexChunkChild.
	/// </summary>
	public FerrController.Type prevFerrType { get; private set; }
	/// <summary>현재 생성된 지형 배열</summary>
	public List<Chunk> generatedChunks { get; private set; }
	/// <summary>
	/// True from Awake or Restart until StartGame. While true, GenerateChunk draws start chunks and
	/// no fillers are spawned.
	/// </summary>
	public bool characterSelect { get; private set; }

	/// <summary>최초에 배치되는 Start Chunk</summary>
	public Chunk startChunk;

	[Header("Chunk folders")]
	public Transform startFolder;
	public Transform fillerFolder;
	public Transform goldFolder;
	public Transform obstacleFolder;
	public Transform normalFolder;
	public Transform environmentFolder;

	[Header("Filler chunk settings")]
	public int fillerChunksMinimumAmount = 10;

	/// <summary>
	/// Above maximumDifficulty the filler width total is minimumAmount, below minimumDifficulty it
	/// is maximumAmount, and between the two it is interpolated in SpawnFillerChunkManagger.
	/// </summary>
	public float maximumDifficulty = 0.7f;
	public float minimumDifficulty = 0.1f;
	public int maximumAmount = 5;
	public int minimumAmount;

	[Header("Cauchy Parameters")]
	public float goldCauchyParameter = 0.05f;
	public float obstacleCauchyParameter = 0.05f;
	public float normalCauchyParameter = 0.05f;
	public float environmentCauchyParameter = 0.2f;
	/// <summary>
	/// Distance beyond the Cauchy scale over which a chunk's weight multiplier falls linearly from
	/// 1 to trapezeMinimumScale.
	/// </summary>
	public float trapezeSize = 0.1f;
	public float trapezeMinimumScale = 0.05f;

	[Header("Debug")]
	public bool printCauchy = false;
	/// <summary>
	/// When true, debugChunks are cloned in Awake and placed in list order at StartGame.
	/// </summary>
	public bool debugInBuild = false;
	public List<Chunk> debugChunks = new List<Chunk>();

	/// <summary>
	/// Scratch list of candidates reused by GenerateChunk and cleared after each pick.
	/// </summary>
	private List<Chunk> temporaryChunkList;

	#region CACHE
	private Transform cachedTransform;
	#endregion

	/// <summary>
	/// World-space camera points appended by ActivateChunk in placement order; GetCameraPosition
	/// interpolates between them.
	/// </summary>
	private List<Vector3> rawCameraPositions;

	List<Chunk> firstFewChunks;

	/// <summary>
	/// Chunks currently available for selection; a chunk leaves its list when picked and rejoins it
	/// in ReturnToPool.
	/// </summary>
	private List<Chunk> pooledStartChunks;
	private List<Chunk> pooledFillerChunks;
	private List<Chunk> pooledGoldChunks;
	private List<Chunk> pooledObstacleChunks;
	private List<Chunk> pooledNormalChunks;
	private List<Chunk> pooledEnvironmentChunks;

	/// <summary>
	/// Every chunk of a category, copies included; MakeCopyOfAllChunksInList clones from these
	/// lists.
	/// </summary>
	private List<Chunk> allStartChunks;
	private List<Chunk> allFillerChunks;
	private List<Chunk> allGoldChunks;
	private List<Chunk> allObstacleChunks;
	private List<Chunk> allNormalChunks;
	private List<Chunk> allEnvironmentChunks;

	/// <summary>
	/// Maps a chunk to its slot in generatedChunks so ReturnToPool can null that slot without a
	/// search. Slots are nulled rather than removed, so the other indexes stay valid.
	/// </summary>
	private Dictionary<Chunk, int> generatedChunksIndex;
	/// <summary>
	/// Keyed by an id taken from the chunk's name; NegativeInfinity marks a chunk that has not been
	/// used, and ActivateChunk writes Time.time.
	/// </summary>
	private Dictionary<int, float> chunkLastUsedTime;
	
	/// <summary>
	/// All lists are created before the folders are scanned and before GenerateChunk runs, because
	/// both read them.
	/// </summary>
	private void Awake ()
	{
		instance = this;

		this.cachedTransform = transform;

		this.characterSelect = true;

		// The start chunk stays out of the pools, so ReturnToPool only hides and renames it.
		startChunk.backToThePool = false;
		startChunk.disableTurnOff = true;

		this.rawCameraPositions = new List<Vector3> ();
		this.temporaryChunkList = new List<Chunk> ();
		this.chunkLastUsedTime = new Dictionary<int, float> ();

		#region make pooled chunk lists
		this.pooledStartChunks = new List<Chunk> ();
		this.pooledFillerChunks = new List<Chunk> ();
		this.pooledGoldChunks = new List<Chunk> ();
		this.pooledObstacleChunks = new List<Chunk> ();
		this.pooledNormalChunks = new List<Chunk> ();
		this.pooledEnvironmentChunks = new List<Chunk> ();
		#endregion

		#region make chunk lists
		this.allStartChunks = new List<Chunk> ();
		this.allFillerChunks = new List<Chunk> ();
		this.allGoldChunks = new List<Chunk> ();
		this.allObstacleChunks = new List<Chunk> ();
		this.allNormalChunks = new List<Chunk> ();
		this.allEnvironmentChunks = new List<Chunk> ();
		#endregion

		this.firstFewChunks = new List<Chunk> ();
		// Debug chunks are cloned now so StartGame can place them in order.
		if (this.debugInBuild)
		{
			foreach (Chunk chunk in this.debugChunks)
			{
				this.firstFewChunks.Add (Instantiate (chunk));
			}
		}

		#region activate chunks and add to pooled chunk lists
		// Each child of a folder joins both the pooled and the all list only when backToThePool is
		// set. It is then initialised and hidden until ActivateChunk shows it.
		foreach (Transform ch in this.startFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("StartChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledStartChunks.Add (chunk);
				this.allStartChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'StartChunk'", ch.gameObject);
			}

			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}

		foreach (Transform ch in this.fillerFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("FillerChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledFillerChunks.Add (chunk);
				this.allFillerChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'FillerChunk'", ch.gameObject);
			}
			
			// Dictionary.Add throws on a duplicate key, so chunk names in these folders must yield
			// distinct ids.
			this.chunkLastUsedTime.Add (AppControl.GetIdFromName(chunk.gameObject.name), float.NegativeInfinity);
			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}

		foreach (Transform ch in this.goldFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("GoldChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledGoldChunks.Add (chunk);
				this.allGoldChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'GoldChunk'", ch.gameObject);
			}

			this.chunkLastUsedTime.Add (AppControl.GetIdFromName(chunk.gameObject.name), float.NegativeInfinity);
			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}

		foreach (Transform ch in this.obstacleFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("ObstacleChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledObstacleChunks.Add (chunk);
				this.allObstacleChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'ObstacleChunk'", ch.gameObject);
			}

			this.chunkLastUsedTime.Add (AppControl.GetIdFromName(chunk.gameObject.name), float.NegativeInfinity);
			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}

		foreach (Transform ch in this.normalFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("NormalChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledNormalChunks.Add (chunk);
				this.allNormalChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'NormalChunk'", ch.gameObject);
			}

			this.chunkLastUsedTime.Add (AppControl.GetIdFromName(chunk.gameObject.name), float.NegativeInfinity);
			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}

		foreach (Transform ch in this.environmentFolder)
		{
			Chunk chunk = ch.GetComponent<Chunk> ();

			if (chunk == null)
			{
				Debug.LogError ("Chunk component is missing", ch.gameObject);
			}

			if (!ch.CompareTag ("EnvironmentChunk"))
			{
				Debug.LogError ("invalid tag", ch.gameObject);
			}

			if (chunk.backToThePool)
			{
				this.pooledEnvironmentChunks.Add (chunk);
				this.allEnvironmentChunks.Add (chunk);
			}
			else
			{
				Debug.LogError ("backToThePool is false, but the gameObject is tagged as 'EnvironmentChunk'", ch.gameObject);
			}

			this.chunkLastUsedTime.Add (AppControl.GetIdFromName(chunk.gameObject.name), float.NegativeInfinity);
			chunk.Init (false, false);
			chunk.gameObject.SetActive (false);
		}
		#endregion

		this.generatedChunks = new List<Chunk> ();
		this.generatedChunksIndex = new Dictionary<Chunk, int> ();

		this.exitPosition = Vector2.zero;

		if (this.allFillerChunks.Count == 0)
		{
			Debug.LogError ("There is no 'FillerChunk'", gameObject);
		}
		else
		{
			// Each pass clones every current filler, doubling the count until the minimum is
			// reached.
			while (this.allFillerChunks.Count < this.fillerChunksMinimumAmount)
			{
				MakeCopyOfAllChunksInList (this.pooledFillerChunks, this.allFillerChunks, false);
			}
		}

		// The start chunk is the first chunk placed, at exit position zero.
		GenerateChunk (this.startChunk);
	}

	/// <summary>
	/// Resets FerrController and sends every generated chunk back. Pooled chunks return to their
	/// pool with their last-used time reset; others are only hidden.
	/// </summary>
	public void Clean ()
	{
		FerrController.instance.Reset ();
		this.firstFewChunks.Clear ();

		// Iterates a copy, because ReturnToPool writes null into generatedChunks during the loop.
		foreach (Chunk chunk in this.generatedChunks.ToArray ())
		{
			if (chunk != null)
			{
				if (chunk.backToThePool)
				{
					MapGenerator.instance.ReturnToPool (chunk);
					this.chunkLastUsedTime [AppControl.GetIdFromName (chunk.gameObject.name)] = float.NegativeInfinity;
				}
				else
				{
					chunk.gameObject.SetActive (false);
				}
			}
		}
		// generatedChunksIndex keeps its old entries; ActivateChunk overwrites a chunk's entry
		// when that chunk is placed again.
		this.generatedChunks.Clear ();
	}

	/// <summary>
	/// Returns to start mode with an empty camera path and the exit at zero, then places the start
	/// chunk again. generatedChunks is not cleared here; Clean does that.
	/// </summary>
	public void Restart ()
	{
		this.rawCameraPositions.Clear ();
		this.temporaryChunkList.Clear ();

		this.characterSelect = true;

		this.startChunk.backToThePool = false;
		this.startChunk.disableTurnOff = true;

		this.exitPosition = Vector2.zero;
		this.startChunk.gameObject.SetActive (true);

		GenerateChunk (this.startChunk);
	}
	
	/// <summary>
	/// Ends start mode, so later GenerateChunk calls draw from the category pools and add fillers.
	/// In debug builds the cloned debug chunks are placed right away, each with fillers before it.
	/// </summary>
	public void StartGame ()
	{
		if (!this.characterSelect)
		{
			Debug.LogWarning ("characterSelect is alredy false", gameObject);
		}

		this.characterSelect = false;
		this.startChunk.disableTurnOff = false;

		if (this.debugInBuild)
		{
			foreach (Chunk chunk in this.firstFewChunks)
			{
				chunk.Init (true, true);

				GenerateChunk (chunk);
			}
		}
	}

	/// <summary>
	/// Piecewise-linear camera path. Outside the stored range the nearest end point is returned
	/// with its x replaced. Example: points (0,1,0) and (10,3,0) with x 4 give first 0, ratio 0.4
	/// and y 1.8.
	/// </summary>
	public Vector3 GetCameraPosition (float x)
	{
		if (x < this.rawCameraPositions [0].x)
		{
			Vector3 pos = this.rawCameraPositions [0];
			pos.x = x;
			return pos;
		}
		if (x > this.rawCameraPositions [this.rawCameraPositions.Count - 1].x)
		{
			Vector3 pos = this.rawCameraPositions [this.rawCameraPositions.Count - 1];
			pos.x = x;
			return pos;
		}

		int first = this.rawCameraPositions.FindLastIndex
		(
			delegate (Vector3 pos) { return pos.x < x; }
		);

		Vector3 diff = this.rawCameraPositions [first + 1] - this.rawCameraPositions [first];
		float ratio = (x - this.rawCameraPositions [first].x) / (this.rawCameraPositions [first + 1].x - this.rawCameraPositions [first].x);

		return this.rawCameraPositions [first] + diff * ratio;
	}

	/// <summary>
	/// Maps the x coordinate to a chunk and lets that chunk decide.
	/// </summary>
	public bool IsValidRoute (Transform routeTransform, int cachedIndex = 0)
	{
		int chunkIndex = GetChunkIndex (routeTransform.position.x, cachedIndex);
		return this.generatedChunks [chunkIndex].IsValidRoute (routeTransform);
	}
	public Transform GetRouteTransform (Vector2 position, int cachedIndex = 0)
	{
		int chunkIndex = GetChunkIndex (position.x, cachedIndex);
		return this.generatedChunks [chunkIndex].GetRoutePosition (position);
	}

	/// <summary>
	/// Generates chunks until the exit lies at least one unit past x. It then scans from
	/// cachedIndex for the first non-null chunk whose truncated right edge is greater than x
	/// rounded. One wrap back to index 0 is allowed; a second wrap logs an error. Example: a chunk
	/// at x 20 with rightTop.x 12 has edge 32, so x 31.6 (rounded to 32) moves on to the next
	/// chunk.
	/// </summary>
	public int GetChunkIndex (float x, int cachedIndex = 0)
	{
		while (x > this.exitPosition.x - 1)
		{
			GenerateChunk ();
			DLog.Log ("Not enough chunks, GenerateChunk () called", "warning", gameObject);
		}

		int index = cachedIndex;
		bool success = false;
		bool passed = false;

		while (!success)
		{
			if (this.generatedChunks [index] != null)
			{
				if ((int)(this.generatedChunks [index].cachedTransform.position.x + this.generatedChunks [index].rightTop.x) <= Mathf.RoundToInt (x))
				{
					index++;

					if (index >= this.generatedChunks.Count)
					{
						if (passed)
						{
							success = true;
							Debug.LogError ("can not find the chunk index,\tx-parameter: " + x + "\texitPosition: " + this.exitPosition.x, gameObject);
						}
						passed = true;

						index = 0;
					}
				}
				else
				{
					success = true;
				}
			}
			else
			{
				index++;
			}
		}

		return index;
	}

	/// <summary>
	/// Returns the ground cell object at a world position, or null above the chunk's top or below
	/// its bottom. Example: bottom at y 0 and height 10 give null for y 9.5 (10 &gt;= 10) and for y
	/// -0.5 (0 &lt;= 0).
	/// </summary>
	public GameObject GetObject (Vector2 position, int cachedIndex = 0)
	{
		this.prevGetPosition = position;

		int index = GetChunkIndex (position.x, cachedIndex);
		Chunk chunk = this.generatedChunks [index];
		GameObject[,] ground = chunk.GetGroundArray ();

		// World position of the chunk's lower-left corner; grid indexes are measured from it.
		Vector2 leftBottom = chunk.cachedTransform.position + (Vector3)chunk.leftBottom;

		if (position.y + 0.5f >= leftBottom.y + chunk.rightTop.y - chunk.leftBottom.y - Mathf.Epsilon)
		{
			return null;
		}

		if (position.y + 0.5f <= leftBottom.y + Mathf.Epsilon)
		{
			return null;
		}

		// Cell indexes are offsets from the corner, rounded; a corner x of 20 and a position x of
		// 23.4 give column 3. Out-of-range indexes are clamped to the grid edge.
		int x = Mathf.RoundToInt (position.x - leftBottom.x);
		int y = Mathf.RoundToInt (position.y - leftBottom.y);

		if (x > (chunk.rightTop.x - chunk.leftBottom.x - 1f + Mathf.Epsilon))
		{
			x = Mathf.RoundToInt (chunk.rightTop.x - chunk.leftBottom.x - 1f);
			Debug.LogWarning ("index out of range :(", gameObject);
		}
		else if (x < 0)
		{
			x = 0;
			Debug.LogWarning ("index is smaller than 0 :(", gameObject);
		}
		if (y > (chunk.rightTop.y - chunk.leftBottom.y - 1f + Mathf.Epsilon))
		{
			y = Mathf.RoundToInt (chunk.rightTop.y - chunk.leftBottom.y - 1f);
			Debug.LogWarning ("index out of range :(", gameObject);
		}
		else if (y < 0)
		{
			y = 0;
			Debug.LogWarning ("index is smaller than 0 :(", gameObject);
		}

		return ground [x, y];
	}

	/// <summary>
	/// Picks the next chunk and places it at the exit; when nextChunk is given it is used as is and
	/// kept out of the pools.
	/// </summary>
	public void GenerateChunk (Chunk nextChunk = null)
	{
		Chunk newChunk;

		if (nextChunk == null)
		{
			if (this.characterSelect)
			{
				// An empty pool is refilled by doubling its category before the pick.
				if (this.pooledStartChunks.Count < 1)
				{
					MakeCopyOfAllChunksInList (this.pooledStartChunks, this.allStartChunks, true);
				}

				newChunk = this.pooledStartChunks [UnityEngine.Random.Range (0, this.pooledStartChunks.Count)];
				this.pooledStartChunks.Remove (newChunk);
			}
			else
			{
				// The draw picks a category by Op's weights. Example: weights gold 1, obstacle 2,
				// normal 3 and environment 4 make 10, and a value of 2.5 falls in the obstacle
				// band from 1 to 3.
				float val = UnityEngine.Random.Range (0, Op.instance.goldChunk + Op.instance.obstacleChunk + Op.instance.normalChunk + Op.instance.environmentChunk);

				if (val < Op.instance.goldChunk)
				{
					if (this.pooledGoldChunks.Count < 1)
					{
						MakeCopyOfAllChunksInList (this.pooledGoldChunks, this.allGoldChunks, true);
					}
					newChunk = Cauchy (this.goldCauchyParameter, this.pooledGoldChunks);
					this.pooledGoldChunks.Remove (newChunk);
				}
				else if (val < Op.instance.goldChunk + Op.instance.obstacleChunk)
				{
					if (this.pooledObstacleChunks.Count < 1)
					{
						MakeCopyOfAllChunksInList (this.pooledObstacleChunks, this.allObstacleChunks, true);
					}

					// Candidates passing ConstraintsAreOk are collected; if none pass, the whole
					// pool is used and a warning is logged.
					foreach (Chunk ch in this.pooledObstacleChunks)
					{
						if (ConstraintsAreOk (ch))
						{
							this.temporaryChunkList.Add (ch);
						}
					}

					if (this.temporaryChunkList.Count > 0)
					{
						newChunk = Cauchy (this.obstacleCauchyParameter, this.temporaryChunkList);
					}
					else
					{
						newChunk = Cauchy (this.obstacleCauchyParameter, this.pooledObstacleChunks);
						Debug.LogWarning ("constraints are ignored - obstacle", newChunk.gameObject);
					}

					this.temporaryChunkList.Clear ();
					this.pooledObstacleChunks.Remove (newChunk);
				}
				else if (val < Op.instance.goldChunk + Op.instance.obstacleChunk + Op.instance.normalChunk)
				{
					if (this.pooledNormalChunks.Count < 1)
					{
						MakeCopyOfAllChunksInList (this.pooledNormalChunks, this.allNormalChunks, true);
					}
					foreach (Chunk ch in this.pooledNormalChunks)
					{
						if (ConstraintsAreOk (ch))
						{
							this.temporaryChunkList.Add (ch);
						}
					}

					if (this.temporaryChunkList.Count > 0)
					{
						newChunk = Cauchy (this.normalCauchyParameter, this.temporaryChunkList);
					}
					else
					{
						newChunk = Cauchy (this.normalCauchyParameter, this.pooledNormalChunks);
						Debug.LogWarning ("constraints are ignored - normal", newChunk.gameObject);
					}

					this.temporaryChunkList.Clear ();
					this.pooledNormalChunks.Remove (newChunk);
				}
				else
				{
					if (this.pooledEnvironmentChunks.Count < 1)
					{
						MakeCopyOfAllChunksInList (this.pooledEnvironmentChunks, this.allEnvironmentChunks, true);
					}
					newChunk = Cauchy (this.environmentCauchyParameter, this.pooledEnvironmentChunks);
					this.temporaryChunkList.Clear ();
					this.pooledEnvironmentChunks.Remove (newChunk);
				}
			}
		}
		else
		{
			// select pre-selected chunk
			newChunk = nextChunk;
			newChunk.backToThePool = false;
			newChunk.transform.parent = this.cachedTransform;
			// Parented under the generator and initialised before placement, like pooled chunks.
			newChunk.Init (true, false);
		}

		// Fillers are activated first, so they take the current exit position and the chosen chunk
		// follows them.
		if (!this.characterSelect)
		{
			SpawnFillerChunkManagger (newChunk);
		}

		ActivateChunk (newChunk);
	}

	/// <summary>
	/// Hides the chunk, nulls its slot in generatedChunks and returns it to the pool named by its
	/// tag. The chunk must have been activated, or the index lookup throws KeyNotFoundException.
	/// Chunks that are not pooled are only renamed.
	/// </summary>
	public void ReturnToPool (Chunk chunk)
	{
		chunk.gameObject.SetActive (false);
		this.generatedChunks [this.generatedChunksIndex [chunk]] = null;

		if (chunk.backToThePool)
		{
			if (chunk.CompareTag ("StartChunk"))
			{
				this.pooledStartChunks.Add (chunk);
			}
			else if (chunk.CompareTag ("FillerChunk"))
			{
				this.pooledFillerChunks.Add (chunk);
			}
			else if (chunk.CompareTag ("GoldChunk"))
			{
				this.pooledGoldChunks.Add (chunk);
			}
			else if (chunk.CompareTag ("ObstacleChunk"))
			{
				this.pooledObstacleChunks.Add (chunk);
			}
			else if (chunk.CompareTag ("NormalChunk"))
			{
				this.pooledNormalChunks.Add (chunk);
			}
			else if (chunk.CompareTag ("EnvironmentChunk"))
			{
				this.pooledEnvironmentChunks.Add (chunk);
			}
			else
			{
				Debug.LogWarning ("invalid tag", chunk.gameObject);
				chunk.gameObject.name = chunk.gameObject.name + " - not used (invalid tag)";
			}
		}
		else
		{
			chunk.gameObject.name = chunk.gameObject.name + " - not used";
		}
	}

	/// <summary>
	/// GOLD, OBSTACLE, NORMAL 청크들 power 만큼 추가 생성.
	/// </summary>
	public void DuplicateChunks (int power = 1)
	{
		if (power < 1)
		{
			Debug.LogError ("DuplicateChunks () - power parameter is smaller than 1", gameObject);
		}

		for (int i = 0; i < power; i++)
		{
			MakeCopyOfAllChunksInList (this.pooledGoldChunks, this.allGoldChunks, false);
			MakeCopyOfAllChunksInList (this.pooledObstacleChunks, this.allObstacleChunks, false);
			MakeCopyOfAllChunksInList (this.pooledNormalChunks, this.allNormalChunks, false);
		}
	}

	public void SetPrevOutlineType (FerrController.Type rightType)
	{
		this.prevFerrType = rightType;
	}

	/// <summary>
	/// Turns Op's current difficulty into a total filler width; higher difficulty gives less
	/// filler. A total of zero or less spawns nothing.
	/// </summary>
	private void SpawnFillerChunkManagger (Chunk nextChunk)
	{
		float difficulty = Op.instance.difficulty;

		if (difficulty > this.maximumDifficulty)
		{
			if (this.minimumAmount > 0)
			{
				SpawnFillerChunk (this.minimumAmount, nextChunk);
			}
		}
		else if (difficulty < this.minimumDifficulty)
		{
			if (this.maximumAmount > 0)
			{
				SpawnFillerChunk (this.maximumAmount, nextChunk);
			}
		}
		else
		{
			// Filler amount falls linearly from maximumAmount at minimumDifficulty to
			// minimumAmount + 1 at maximumDifficulty. Example: min 0.1, max 0.7, amounts 0..5,
			// difficulty 0.4 gives s=0.5 and floor(0 + 1 + 0.5*5) = 3. The 0.001 keeps s=0 from
			// reaching maximumAmount+1.
			float s = (difficulty - this.minimumDifficulty) / (this.maximumDifficulty - this.minimumDifficulty);

			int amount = Mathf.FloorToInt (this.minimumAmount + 1 + (1 - s) * (this.maximumAmount - this.minimumAmount - 0.001f));
			if (amount > 0)
			{
				SpawnFillerChunk (amount, nextChunk);
			}
		}
	}

	/// <summary>
	/// amount is a total width in units. Fillers are picked at random among those no wider than the
	/// remaining width, activated, and their width is subtracted. Their combined bounds then go to
	/// FerrController.AddFillerChunk together with the following chunk. Example: remaining 5 with
	/// widths 1, 2, 3, 4 and 6 picks among the first four; picking 3 leaves 2.
	/// </summary>
	private void SpawnFillerChunk (int amount, Chunk nextChunk)
	{
		#region pivot-down and pivot-up - check width
		// Start at opposite infinities so the first filler sets both corners.
		Vector2 pivotDown = Vector2.one * float.PositiveInfinity;
		Vector2 pivotUp = Vector2.one * float.NegativeInfinity;
		#endregion

		if (this.prevFerrType == FerrController.Type.none && nextChunk.complexChunkChild == false)
		{
			Debug.LogWarning ("Failed to create 'FillerChunk' before " + nextChunk.name, nextChunk.gameObject);
		}
		else if (amount > 0)
		{
			while (amount > 0)
			{
				if (this.pooledFillerChunks.Count < 1)
				{
					MakeCopyOfAllChunksInList (this.pooledFillerChunks, this.allFillerChunks, true);
				}

				#region Sort by increasing width
				// Sorted again each pass, because returned chunks and copies are appended in no
				// order.
				this.pooledFillerChunks.Sort
				(
					delegate (Chunk c1, Chunk c2)
				{ return (c1.rightTop.x - c1.leftBottom.x).CompareTo (c2.rightTop.x - c2.leftBottom.x); }
				);
				#endregion

				// If even the narrowest pooled filler is wider than the remaining amount, the pool
				// is doubled so a narrower duplicate is now among them; the pool is sorted again
				// because copies are appended at the end.
				if (this.pooledFillerChunks [0].rightTop.x > this.pooledFillerChunks [0].leftBottom.x + amount + Mathf.Epsilon)
				{
					MakeCopyOfAllChunksInList (this.pooledFillerChunks, this.allFillerChunks, true);

					#region Sort by increasing width
					this.pooledFillerChunks.Sort
					(
						delegate (Chunk c1, Chunk c2)
					{ return (c1.rightTop.x - c1.leftBottom.x).CompareTo (c2.rightTop.x - c2.leftBottom.x); }
					);
					#endregion
				}

				#region Find the largest chunk that can be spawned
				// Index of the widest filler that still fits in the remaining width.
				int last = this.pooledFillerChunks.FindLastIndex
				(
					delegate (Chunk c)
				{ return (c.rightTop.x - c.leftBottom.x) <= (amount + Mathf.Epsilon); }
				);
				#endregion

				// Random.Range with int bounds excludes the upper bound, so last + 1 lets the widest
				// fitting chunk be picked. If nothing fits, last is -1 and the call returns 0.
				Chunk chunk = this.pooledFillerChunks [UnityEngine.Random.Range (0, last + 1)];
				this.pooledFillerChunks.Remove (chunk);

				// Widths are rounded to whole units. A chunk wider than the remainder drives
				// amount below zero and ends the loop.
				amount -= Mathf.RoundToInt (chunk.rightTop.x - chunk.leftBottom.x);

				ActivateChunk (chunk);

				#region Calculate pivot-down and pivot-up - check width
				Vector2 newVec = pivotDown;
				// pivotDown tracks the lowest left and bottom edges; pivotUp tracks the rightmost
				// edge and the highest exit height.
				newVec.x = Mathf.Min (pivotDown.x, chunk.cachedTransform.position.x + chunk.leftBottom.x);
				newVec.y = Mathf.Min (pivotDown.y, chunk.cachedTransform.position.y + chunk.leftBottom.y);
				pivotDown = newVec;

				newVec = pivotUp;
				newVec.x = Mathf.Max (pivotUp.x, chunk.cachedTransform.position.x + chunk.rightTop.x);
				newVec.y = Mathf.Max (pivotUp.y, chunk.cachedTransform.position.y + chunk.exitPosition);
				pivotUp = newVec;
				#endregion
			}

			StartCoroutine
			(
				FerrController.instance.AddFillerChunk (pivotDown, pivotUp, nextChunk)
			);
		}
		else
		{
			Debug.LogWarning ("the 'amount' parameter is 0", nextChunk.gameObject);
		}
	}
	
	private bool ConstraintsAreOk (Chunk ch)
	{
		return true;
	}

	/// <summary>
	/// Places the chunk so its left edge and entry height meet the exit, then moves the exit to its
	/// far side. Example: exit (30,2), leftBottom.x -1 and enterPosition 3 put the chunk at
	/// (31,-1). With width 12 and exitPosition 5 the exit becomes (42,4).
	/// </summary>
	private void ActivateChunk (Chunk newChunk)
	{
		this.chunkLastUsedTime [newChunk.id] = Time.time;
		newChunk.gameObject.SetActive (true);

		newChunk.transform.position = this.exitPosition - Vector2.right * newChunk.leftBottom.x - Vector2.up * newChunk.enterPosition;

		#region Add chunk to active list
		this.generatedChunks.Add (newChunk);

		// A recycled chunk already has an entry, which is updated to its new slot.
		if (this.generatedChunksIndex.ContainsKey (newChunk))
		{
			this.generatedChunksIndex [newChunk] = this.generatedChunks.Count - 1;
		}
		else
		{
			this.generatedChunksIndex.Add (newChunk, this.generatedChunks.Count - 1);
		}
		#endregion

		newChunk.Restore ();

		List<Vector3> cameraPositions = newChunk.GetCameraPositionList ();

		Vector3 tutorialOffset = Vector3.zero;
		// While the tutorial is active and not all of its clicks are done, camera points are
		// lowered by 0.9 units.
		if (TutorialManager.ActiveInThisRun () && !TutorialManager.allClicked)
		{
			tutorialOffset = -Vector3.up * 0.9f;
		}

		for (int i = 0; i < cameraPositions.Count; i++)
		{
			// Chunk-local camera points are stored in world space.
			this.rawCameraPositions.Add (cameraPositions [i] + newChunk.cachedTransform.position + tutorialOffset);
		}

		this.exitPosition += Vector2.right * (newChunk.rightTop.x - newChunk.leftBottom.x) + Vector2.up * (newChunk.exitPosition - newChunk.enterPosition);
	}

	/// <summary>
	/// Clones each existing entry once, doubling the list. The count is read first, so clones made
	/// in this pass are not cloned again. When showWarning is set, allList must not be empty,
	/// because the warning reads the first entry's tag.
	/// </summary>
	void MakeCopyOfAllChunksInList (List<Chunk> pooledList, List<Chunk> allList, bool showWarning = true)
	{
		if (showWarning)
		{
			Debug.LogWarning ("not enough '" + allList [0].tag + "'", gameObject);
		}

		int count = allList.Count;
		for (int i = 0; i < count; i++)
		{
			bool changed = false;

			// Instantiate copies the active state, so an inactive original is switched on for the
			// copy and switched off again right after.
			if (!allList[i].gameObject.activeSelf)
			{
				changed = true;
				allList[i].gameObject.SetActive(true);
			}
			Chunk chunk = Instantiate (allList[i]);
			if (changed)
			{
				allList[i].gameObject.SetActive(false);
			}

			chunk.transform.parent = allList[i].transform.parent;
			chunk.Init (false, true);
			chunk.gameObject.SetActive (false);

			pooledList.Add (chunk);
			allList.Add (chunk);
		}
	}

	/// <summary>
	/// Weighted random pick. Each chunk's weight is a Cauchy density of its difficulty (divided by
	/// 100) around Op's difficulty, scaled by the trapeze factor, plus Epsilon so no weight is
	/// zero. The weights are summed into a cumulative list and the first entry above a random value
	/// is chosen. Example: scale 0.05, trapezeSize 0.1 and current 0.3 give a weight of about 6.37
	/// to difficulty 30 and about 0.67 to difficulty 40.
	/// </summary>
	Chunk Cauchy (float scale, List<Chunk> list)
	{
		List<float> probList = new List<float> (list.Count);

		float sum = 0;
		for (int i = 0; i < list.Count; i++)
		{
			float diff = list [i].difficulty / 100f;

			// x  : chunk difficulty (diff)
			// x0 : mode parameter (current difficulty)
			// y  : scale parameter
			// f (x) = 1 / (pi * y * (1 + (x - x0) / y * ((x - x0) / y)))
			float fx = 1 / (Mathf.PI * scale * (1 + ((diff - Op.instance.difficulty) / scale * ((diff - Op.instance.difficulty) / scale))));

			// trapeze
			float ind = 1 - Mathf.Max (0, Mathf.Min (1, (Mathf.Abs (diff - Op.instance.difficulty) - scale) / this.trapezeSize));

			// The trapeze factor stays at 1 within scale of the current difficulty and falls to
			// trapezeMinimumScale trapezeSize beyond that.
			float val = fx * (ind * (1 - this.trapezeMinimumScale) + this.trapezeMinimumScale) + Mathf.Epsilon;

			sum += val;
			probList.Add (sum);
		}

		float rnd = UnityEngine.Random.Range (0, sum);
		int target = probList.FindIndex
		(
			delegate (float f) { return f > rnd; }
		);

		// A draw equal to the total finds no entry and gives -1, so the index is clamped into the
		// list.
		return list [Mathf.Min (list.Count - 1, Mathf.Max (0, target))];
	}
}
