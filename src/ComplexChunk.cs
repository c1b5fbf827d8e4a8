/*
 * Builds one level section from smaller chunk pieces: one random start piece, a random number of
 * distinct middle pieces and one random end piece, laid end to end so that each piece's entry
 * height meets the previous exit. Init runs once; it gathers the pieces from the three folders,
 * initialises them and clones middle pieces so that enough distinct ones exist. Restore lays out a
 * fresh sequence, sums the bounds, exit height and camera points, and starts a watcher that
 * returns the section to the pool once the camera has passed it. Route queries go to the piece
 * under a given x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComplexChunk : Chunk {
  [Header("Folders")]
  // startchunks are randomly choosed from here
  public Transform startFolder;
  // middlechunks are randomly choosed from here
  public Transform middleFolder;
  // endchunks are randomly choosed from here
  public Transform endFolder;

  /// <summary>
  /// Inclusive range for how many middle pieces Restore lays out; Init clones middle pieces so the
  /// maximum can be met without repeats.
  /// </summary>
  public int minimumMiddleAmount = 1;

  public int maximumMiddleAmount = 1;

  /// <summary>
  /// Pieces of the current layout, in order from left to right.
  /// </summary>
  List<Chunk> actualChunks;
  // chunks in various folders
  List<Chunk> startChunks;
  List<Chunk> middleChunks;
  List<Chunk> endChunks;
  // null except when GetGroundArray ()
  GameObject[,] objectList;
  /// <summary>
  /// Guards Init so that the folders are gathered and clones are made only once.
  /// </summary>
  bool multiplied;
  // chunk.GetCameraPositionList () s are chained into cameraPositionListComplex
  List<Vector3> cameraPositionListComplex;

  void Awake() {
  }

  // called at start or when not used anymore
  public override void Restore() {
    // Starts the watcher that hands this chunk back to the pool once the camera has passed it.
    StartCoroutine(DisableIfNotUsed());

    objectList = null;

    // Hides the previous layout's pieces before picking new ones.
    foreach(var chunk in actualChunks) {
      chunk.gameObject.SetActive(false);
    }
    actualChunks.Clear();

    actualChunks.Add(startChunks[Random.Range(0, startChunks.Count)]);
    var randosChunks = new List<Chunk>(middleChunks);
    // Random.Range excludes its integer maximum, so the +1 makes maximumMiddleAmount reachable.
    // Pieces are drawn without replacement from a copy of the list, so no piece is laid twice;
    // this needs at least that many middle pieces, which the clones made in Init supply.
    for(int i = Random.Range(minimumMiddleAmount, maximumMiddleAmount + 1) ; i > 0 ; i--) {
      var randomChunk = randosChunks[Random.Range(0, randosChunks.Count)];
      randosChunks.Remove(randomChunk);
      actualChunks.Add(randomChunk);
    }
    actualChunks.Add(endChunks[Random.Range(0, endChunks.Count)]);

    enterPosition = 0;
    exitPosition = 0;
    leftBottom = Vector2.zero;
    rightTop = Vector2.zero;
    var diffPosition = Vector3.zero;
    cameraPositionListComplex.Clear();

    // Each piece is shifted so its left edge sits at the running x offset and its entry height
    // meets the previous exit. For example, a first piece spanning x 0..10 with entry 2 and exit 5
    // goes to y −2, and the offset becomes (10, 3); a next piece with entry 1 goes to y 2, which
    // puts its entry at 3, where the first piece exits.
    foreach(var chunk in actualChunks) {
      chunk.transform.position = cachedTransform.position +
                                 diffPosition -
                                 Vector3.right * chunk.leftBottom.x -
                                 Vector3.up * chunk.enterPosition;

      diffPosition += Vector3.right * (chunk.rightTop.x - chunk.leftBottom.x) + Vector3.up * (chunk.exitPosition - chunk.enterPosition);
      exitPosition += chunk.exitPosition - chunk.enterPosition;

      // Height bounds take the lowest bottom and the highest top over all pieces, while the right
      // edge grows by each piece's width; leftBottom.x stays 0.
      var newLeftBottom = leftBottom;
      newLeftBottom.y = Mathf.Min(leftBottom.y, chunk.transform.localPosition.y + chunk.leftBottom.y);
      leftBottom = newLeftBottom;
      var newRightTop = rightTop;
      newRightTop.x = newRightTop.x + chunk.rightTop.x - chunk.leftBottom.x;
      newRightTop.y = Mathf.Max(rightTop.y, chunk.transform.localPosition.y + chunk.rightTop.y);
      rightTop = newRightTop;

      // Camera points are moved from each piece's frame into this chunk's frame by adding the
      // piece's local position.
      var cameraPositionList = chunk.GetCameraPositionList();
      for(int i = 0 ; i < cameraPositionList.Count ; i++) {
        cameraPositionListComplex.Add(chunk.transform.localPosition + cameraPositionList[i]);
      }
      // Each piece is switched on and restored only after it has been placed.
      chunk.gameObject.SetActive(true);
      chunk.Restore();
    }
  }

  // returns objects in a matrix format
  public override GameObject[,] GetGroundArray() {
    // Built lazily and kept until the next Restore clears it. The grid spans the summed bounds
    // with one cell per unit, and each piece's own grid is copied in at its bottom-left offset
    // within those bounds.
    if(objectList == null) {
      objectList = new GameObject[(int)(rightTop.x - leftBottom.x), (int)(rightTop.y - leftBottom.y)];
      for(int i = 0 ; i < actualChunks.Count ; i++) {
        Vector2 leftBottomRelativeToParent = (Vector2)actualChunks[i].cachedTransform.localPosition + actualChunks[i].leftBottom - leftBottom;
        var pieceGround = actualChunks[i].GetGroundArray();
        for(int x = 0 ; x < (int)(actualChunks[i].rightTop.x - actualChunks[i].leftBottom.x) ; x++) {
          for(int y = 0 ; y < (int)(actualChunks[i].rightTop.y - actualChunks[i].leftBottom.y) ; y++) {
            objectList[(int)leftBottomRelativeToParent.x + x, (int)leftBottomRelativeToParent.y + y] = pieceGround[x, y];
          }
        }
      }
    }
    return objectList;

  }

  public override Transform GetRoutePosition(Vector2 position) {
    // Route queries are passed to the piece found from the x position.
    return actualChunks[FindChunkIndex(position)].GetRoutePosition(position);
  }

  public override bool IsValidRoute(Transform routeTransform) {
    return actualChunks[FindChunkIndex(routeTransform.position)].IsValidRoute(routeTransform);
  }

  public override void Validate() {
  }

  public override List<Vector3> GetCameraPositionList() {
    return cameraPositionListComplex;
  }

  public override void Init(bool calledFromValidate = false, bool calledFromChunkCopy = false) {
    if(!multiplied) {
      multiplied = true;
      if(startFolder == null) {
        Debug.LogError("startFolder is null", gameObject);
      }
      if(middleFolder == null) {
        Debug.LogError("middleFolder is null", gameObject);
      }
      if(endFolder == null) {
        Debug.LogError("endFolder is null", gameObject);
      }
      if(groundParent != null) {
        Debug.LogWarning("groundParent is not used in ComplexChunk", gameObject);
      }

      actualChunks = new List<Chunk>();
      startChunks = new List<Chunk>();
      middleChunks = new List<Chunk>();
      endChunks = new List<Chunk>();

      cachedTransform = transform;
      // Difficulty comes from world x, one step per 10 units; for example, x 250 gives 25.
      difficulty = cachedTransform.position.x / 10.0f;
      id = AppControl.GetIdFromName(gameObject.name);
      foreach(Transform child in startFolder) {
        Chunk chunk = child.GetComponent<Chunk>();
        if(chunk != null) {
          startChunks.Add(chunk);
          chunk.complexChunkChild = true;
          // A copied chunk holds its pieces switched off, and Init finds only active children.
          chunk.gameObject.SetActive(true);
          chunk.Init(calledFromValidate, calledFromChunkCopy);
          chunk.gameObject.SetActive(false);
        } else {
          Debug.LogError("This child is not a Chunk", child.gameObject);
        }
      }
      foreach(Transform child in middleFolder) {
        Chunk chunk = child.GetComponent<Chunk>();
        if(chunk != null) {
          middleChunks.Add(chunk);
          chunk.complexChunkChild = true;
          // Middle pieces stay switched on here; the cloning loop below switches them off.
          chunk.gameObject.SetActive(true);
          chunk.Init(calledFromValidate, calledFromChunkCopy);
        } else {
          Debug.LogError("This child is not a Chunk", child.gameObject);
        }
      }
      foreach(Transform child in endFolder) {
        Chunk chunk = child.GetComponent<Chunk>();
        if(chunk != null) {
          endChunks.Add(chunk);
          chunk.complexChunkChild = true;
          chunk.gameObject.SetActive(true);
          chunk.Init(calledFromValidate, calledFromChunkCopy);
          chunk.gameObject.SetActive(false);
        } else {
          Debug.LogError("This child is not a Chunk", child.gameObject);
        }
      }
      if(startChunks.Count == 0) {
        Debug.LogError("There is no Chunk in this folder", startFolder.gameObject);
      }
      if(endChunks.Count == 0) {
        Debug.LogError("There is no Chunk in this folder", endFolder.gameObject);
      }
      if(minimumMiddleAmount > maximumMiddleAmount) {
        Debug.LogError("minimumMiddleAmount is larger than maximumMiddleAmount", gameObject);
      }

      // Each original gets ceil(max / count) − 1 clones. For example, a maximum of 5 with 2
      // originals gives 2 clones each, 6 pieces in all, which is enough for 5 draws without
      // repeats. The count is read before the loop so that clones are not cloned again.
      int middleChunksCount = middleChunks.Count;
      for(int i = 0 ; i < middleChunksCount ; i++) {
        for(int j = 1 ; j < Mathf.CeilToInt((float)maximumMiddleAmount / middleChunksCount) ; j++) {
          Chunk newChunk = Instantiate(middleChunks[i]);
          newChunk.Init(false, false);
          newChunk.transform.parent = middleFolder;
          middleChunks.Add(newChunk);
          newChunk.gameObject.SetActive(false);
        }
        // Originals are switched off once cloned, so every middle piece starts hidden.
        middleChunks[i].gameObject.SetActive(false);
      }

      cameraPositionListComplex = new List<Vector3>();
    }
  }

  int FindChunkIndex(Vector2 position) {
    int i = 0;
    // Walks pieces left to right until one's right edge passes the rounded x; past the last piece
    // it logs and gives the last piece.
    while((int)(actualChunks[i].cachedTransform.position.x + actualChunks[i].rightTop.x) <= Mathf.RoundToInt(position.x)) {
      i++;
      if(i >= actualChunks.Count) {
        Debug.LogError("something went wrong", gameObject);
        return actualChunks.Count - 1;
      }
    }
    return i;
  }

  /// <summary>
  /// Waits until the end of the frame, then checks once a second until the camera's left edge, less
  /// one unit, has passed this chunk's right edge. It then hides the last piece, removes it and
  /// this chunk from FerrController, and returns the chunk to the pool.
  /// </summary>
  IEnumerator DisableIfNotUsed() {
    yield return new WaitForEndOfFrame();
    do {
      yield return new WaitForSeconds(1.0f);
    } while(CameraScript.instance.cachedTransform.position.x - (CameraScript.instance.cameraSize.x / 2.0f + 1.0f) < cachedTransform.position.x + rightTop.x);
    actualChunks[actualChunks.Count - 1].gameObject.SetActive(false);
    FerrController.instance.Remove(actualChunks[actualChunks.Count - 1]);
    FerrController.instance.Remove(this);
    actualChunks.Clear();
    MapGenerator.instance.ReturnToPool(this);
  }
}
