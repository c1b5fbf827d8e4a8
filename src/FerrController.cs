/*
 * Hands out pooled terrain pieces to map chunks: rocky and icy fill and edge paths, plus rocky
 * edge-fix sprites that patch single segments. Awake disables the scene entries, grows each pool
 * to at least poolSize and creates one dictionary per pool that records which chunk each active
 * piece belongs to. AddOutline and AddFillerChunk collect points into the shared fillList and
 * edgeList buffers, then pass them to AddFill, AddEdge and AddEdgeFix, which take the next piece
 * in round-robin order, activate it and assign it. Remove frees one chunk's pieces and Reset frees
 * all of them. Awake must run first, because it creates the buffers and dictionaries the other
 * methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FerrController : MonoBehaviour
{
    /// <summary>
    /// AddFill and AddEdge only accept rocky or icy; none is logged as a warning and produces
    /// nothing.
    /// </summary>
    public enum Type {rocky, icy, none};

    /// <summary>
    /// Set in Awake, so the last controller to wake becomes the shared instance.
    /// </summary>
    public static FerrController instance { get; private set; }

    public List<Ferr2D_Path> rockyFill;
    public List<Ferr2D_Path> rockyEdge;

    /// <summary>
    /// Used when AddEdgeFix gets spriteIndex 0. rockyEdgeFixImage2 is used when it gets 1.
    /// </summary>
    public Sprite rockyEdgeFixImage;
    public Sprite rockyEdgeFixImage2;
    /// <summary>
    /// Edge-fix sprites are placed, stretched and rotated so each one spans a single segment.
    /// </summary>
    public List<Transform> rockyEdgeFix;

    public List<Ferr2D_Path> icyFill;
    public List<Ferr2D_Path> icyEdge;

    /// <summary>
    /// Holds points relative to the chunk's transform, while edgeList holds world positions. Both
    /// are scratch buffers that AddFill and AddEdge empty after each hand-out.
    /// </summary>
    private List<Vector2> fillList;
    private List<Vector2> edgeList;

    /// <summary>
    /// Each index points at the next pool slot to hand out and wraps to 0 at the end of its list.
    /// </summary>
    private int rockyFillIndex;
    /// <summary>
    /// Maps each handed-out piece to its owning chunk. Remove reads it to find which pieces to
    /// free.
    /// </summary>
    private Dictionary<GameObject, Chunk> rockyFillChunk;
    private int rockyEdgeIndex;
    private Dictionary<GameObject, Chunk> rockyEdgeChunk;
    private int rockyEdgeFixIndex;
    private Dictionary<GameObject, Chunk> rockyEdgeFixChunk;

    private int icyFillIndex;
    private Dictionary<GameObject, Chunk> icyFillChunk;
    private int icyEdgeIndex;
    private Dictionary<GameObject, Chunk> icyEdgeChunk;

    /// <summary>
    /// Each pool doubles until it is at least this size, so it can overshoot. For example, 3
    /// entries grow to 6, then 12, then 24.
    /// </summary>
    public int poolSize = 16;

    /// <summary>
    /// Largest random offset on x and y applied to the top points that AddFillerChunk generates.
    /// </summary>
    private Vector2 ferrFillerRandom = Vector2.one * 0.2f;

    void Awake()
    {
        instance = this;

        fillList = new List<Vector2>();
        edgeList = new List<Vector2>();

        // An empty pool only logs an error, and its chunk dictionary is left unset.
        if (rockyFill.Count == 0)
        {
            Debug.LogError("rockyFill is empty", gameObject);
        }
        else
        {
            foreach (Ferr2D_Path path in rockyFill)
            {
                if (path.gameObject.activeSelf)
                {
                    DLog.Log("Ferr2D_Path is not disabled", "warning", path.gameObject);
                    path.gameObject.SetActive(false);
                }
                // The position is only a starting value, because AddRockyFill moves fills to the
                // chunk and edges stay at zero.
                path.transform.position = Vector2.zero;
            }
            var t = transform;
            // count is read before the inner loop so that each pass copies only the entries that
            // existed when it started. The copies are inactive because their sources were just
            // deactivated.
            while (rockyFill.Count < poolSize)
            {
                var count = rockyFill.Count;
                for (var i = 0; i < count; i++)
                {
                    var obj = Instantiate(rockyFill[i]);
                    // Copies are parented to this controller; the original entries keep their own
                    // parents.
                    obj.transform.parent = t;
                    rockyFill.Add(obj);
                }
            }
            rockyFillChunk = new Dictionary<GameObject, Chunk>();
        }
        if (rockyEdge.Count == 0)
        {
            Debug.LogError("rockyEdge is empty", gameObject);
        }
        else
        {
            foreach (Ferr2D_Path path in rockyEdge)
            {
                if (path.gameObject.activeSelf)
                {
                    DLog.Log("Ferr2D_Path is not disabled", "warning", path.gameObject);
                    path.gameObject.SetActive(false);
                }
                path.transform.position = Vector2.zero;
            }
            var t = transform;
            while (rockyEdge.Count < poolSize)
            {
                var count = rockyEdge.Count;
                for (var i = 0; i < count; i++)
                {
                    var obj = Instantiate(rockyEdge[i]);
                    obj.transform.parent = t;
                    rockyEdge.Add(obj);
                }
            }
            rockyEdgeChunk = new Dictionary<GameObject, Chunk>();
        }
        if (rockyEdgeFix.Count == 0)
        {
            Debug.LogError("rockyEdgeFix is empty", gameObject);
        }
        else
        {
            // Missing sprites are only reported here; AddEdgeFix still assigns them later.
            if (rockyEdgeFixImage == null)
                Debug.LogError("rockyEdgeFixImage is null", gameObject);
            if (rockyEdgeFixImage2 == null)
                Debug.LogError("rockyEdgeFixImage2 is null", gameObject);
            // Positions are not reset here, because AddEdgeFix sets the position every time it
            // hands a sprite out.
            foreach (Transform obj in rockyEdgeFix)
            {
                if (obj.gameObject.activeSelf)
                {
                    DLog.Log("rockyEdgeFixSprite is not disabled", "warning", obj.gameObject);
                    obj.gameObject.SetActive(false);
                }
            }
            var t = transform;
            while (rockyEdgeFix.Count < poolSize)
            {
                var count = rockyEdgeFix.Count;
                for (var i = 0; i < count; i++)
                {
                    var obj = Instantiate(rockyEdgeFix[i]);
                    obj.parent = t;
                    rockyEdgeFix.Add(obj);
                }
            }
            rockyEdgeFixChunk = new Dictionary<GameObject, Chunk>();
        }
        if (icyFill.Count == 0)
        {
            Debug.LogError("icyFill is empty", gameObject);
        }
        else
        {
            foreach(Ferr2D_Path path in icyFill)
            {
                if (path.gameObject.activeSelf)
                {
                    DLog.Log("Ferr2D_Path is not disabled", "warning", path.gameObject);
                    path.gameObject.SetActive(false);
                }
                path.transform.position = Vector2.zero;
            }
            var t = transform;
            while (icyFill.Count < poolSize)
            {
                var count = icyFill.Count;
                for (var i = 0; i < count; i++)
                {
                    var obj = Instantiate(icyFill[i]);
                    obj.transform.parent = t;
                    icyFill.Add(obj);
                }
            }
            icyFillChunk = new Dictionary<GameObject, Chunk>();
        }
        if (icyEdge.Count == 0)
        {
            Debug.LogError("icyEdge is empty", gameObject);
        }
        else
        {
            foreach (Ferr2D_Path path in icyEdge)
            {
                if (path.gameObject.activeSelf)
                {
                    DLog.Log("Ferr2D_Path is not disabled", "warning", path.gameObject);
                    path.gameObject.SetActive(false);
                }
                path.transform.position = Vector2.zero;
            }
            var t = transform;
            while (icyEdge.Count < poolSize)
            {
                var count = icyEdge.Count;
                for (var i = 0; i < count; i++)
                {
                    var obj = Instantiate(icyEdge[i]);
                    obj.transform.parent = t;
                    icyEdge.Add(obj);
                }
            }
            icyEdgeChunk = new Dictionary<GameObject, Chunk>();
        }
    }

    /// <summary>
    /// Takes a closed outline given relative to chunk.leftBottom. Every point goes into the fill,
    /// but only runs of interior points become edges. Let w = rightTop.x - leftBottom.x. A point
    /// counts as interior when y &gt; 0 and either 0 &lt; x &lt; w-1, or x &gt; w-1 with y below
    /// the exit height minus 1. With w = 10, the point (5,3) is interior and (9,3) is not, because
    /// x equals w-1 and fails both tests.
    /// </summary>
    public void AddOutline(Chunk chunk, List<Vector2> list, Type type)
    {
        var join = false;
        for (var i = 0; i < list.Count; i++)
        {
            fillList.Add(chunk.leftBottom + list[i]);
            if (list[i].x > 0 
                && (list[i].x < chunk.rightTop.x - chunk.leftBottom.x - 1 
                    || (list[i].x > chunk.rightTop.x - chunk.leftBottom.x - 1
                        && list[i].y < chunk.exitPosition - chunk.leftBottom.y - 1))
                && list[i].y > 0)
            {
                // When a run starts, the point before it is added first so the edge begins on the
                // boundary. At i == 0 that point is the last one in the list, because the outline
                // is closed.
                if (!join)
                {
                    if (i == 0)
                    {
                        edgeList.Add(
                            chunk.cachedTransform.position
                            + (Vector3)chunk.leftBottom
                            + (Vector3)list[list.Count-1]);
                    }
                    else
                    {
                        edgeList.Add(
                            chunk.cachedTransform.position
                            + (Vector3)chunk.leftBottom
                            + (Vector3)list[i-1]);
                    }
                }
                // Edge points are world positions, built from the chunk transform plus leftBottom
                // plus the local point.
                edgeList.Add(
                    chunk.cachedTransform.position 
                    + (Vector3)chunk.leftBottom 
                    + (Vector3)list[i]);
                join = true;
            }
            else
            {
                // A run ends here. If the leaving point is above the exit height, an edge-fix
                // sprite covers the final segment instead of the edge path. Otherwise the point is
                // added to close the edge.
                if (join)
                {
                    if (i > 0
                        && list[i].y > 0
                        && list[i].y > chunk.exitPosition - chunk.leftBottom.y)
                    {
                        var spriteIndex = 0;
                        if (i > 1)
                        {
                            // A steep rise before the last edge point selects the second sprite.
                            // For example, y values 2 then 3 give 2 < 2.5, so index 1 is used.
                            if (list[i-2].y < list[i-1].y - 0.5f)
                            {
                                spriteIndex = 1;
                            }
                        }
                        AddEdgeFix(chunk.cachedTransform.position 
                                   + (Vector3)(chunk.leftBottom + list[i-1]),
                                   chunk.cachedTransform.position 
                                   + (Vector3)(chunk.leftBottom + list[i]),
                                   chunk,
                                   spriteIndex);
                    }
                    else
                    {
                        edgeList.Add(
                            chunk.cachedTransform.position
                            + (Vector3)chunk.leftBottom
                            + (Vector3)list[i]);
                    }
                    // The finished run is emitted immediately, and AddEdge empties edgeList for
                    // the next run.
                    AddEdge(edgeList, chunk, type);
                }
                join = false;
            }
        }
        // A run still open at the end of the loop has not been emitted yet.
        if (edgeList.Count > 0)
        {
            AddEdge(edgeList, chunk, type);
        }

        // The fill is always submitted, and AddFill rejects lists of 3 or fewer points.
        AddFill(fillList, chunk, type);
    }

    /// <summary>
    /// Coroutine that checks every 0.5 s and waits until leftBottom.x is within half the camera
    /// width plus the safety distance of the camera. It then builds a block outline shifted 0.5
    /// left, with its bottom at leftBottom.y-0.5 and its top at rightTop.y+0.5. It uses
    /// MapGenerator's previous terrain type.
    /// </summary>
    public IEnumerator AddFillerChunk(Vector2 leftBottom, Vector2 rightTop, Chunk chunk)
    {
        while (leftBottom.x > CameraScript.instance.cachedTransform.position.x
               + CameraScript.instance.cameraSize.x / 2 
               + Op.chunkContentSafetyDistance)
        {
            yield return new WaitForSeconds(0.5f);
        }
        var chunkPos = (Vector2) chunk.cachedTransform.position;
        // The fill goes counter-clockwise from the bottom-left corner up to the top-left. It is
        // relative to the chunk, unlike the world-space edge points.
        fillList.Add(leftBottom - chunkPos - Vector2.up * 0.5f - Vector2.right * 0.5f);
        fillList.Add(leftBottom - chunkPos + Vector2.up * (rightTop.y - leftBottom.y + 0.5f) - Vector2.right * 0.5f);
        edgeList.Add(leftBottom + Vector2.up * (rightTop.y - leftBottom.y + 0.5f) - Vector2.right * 0.5f);
        // One jittered top point is added per inner column. With a width of 4, i runs 1 to 3,
        // giving x offsets 0.5, 1.5 and 2.5, each shifted by up to ±0.2. If the width is 1 or
        // less, no points are added and the fill ends with 4 points.
        for (var i = 1; i < (rightTop.x - leftBottom.x); i++)
        {
            var pos = (leftBottom 
                      + Vector2.up * (rightTop.y - leftBottom.y + 0.5f + 
                                      Random.Range(-ferrFillerRandom.y, ferrFillerRandom.y))
                      + Vector2.right * (i - 0.5f + 
                                         Random.Range(-ferrFillerRandom.x, ferrFillerRandom.x)));
            fillList.Add(pos - chunkPos);
            edgeList.Add(pos);
        }
        fillList.Add(rightTop - chunkPos + Vector2.up * 0.5f - Vector2.right * 0.5f);
        // The gap between the last top point and the top-right corner is bridged by a rocky
        // edge-fix sprite, whatever the terrain type.
        AddEdgeFix(edgeList[edgeList.Count-1], 
                   rightTop + Vector2.up * 0.5f - Vector2.right * 0.5f, 
                   chunk);
        AddEdge(edgeList, chunk, MapGenerator.instance.prevFerrType);

        // The bottom-right corner closes the fill. With a width of 4, the fill has 2+3+1+1 = 7
        // points.
        fillList.Add(leftBottom - chunkPos - Vector2.up * 0.5f + Vector2.right * (rightTop.x - leftBottom.x - 0.5f));
        AddFill(fillList, chunk, MapGenerator.instance.prevFerrType);
    }

    /// <summary>
    /// Deactivates every pooled piece and clears all ownership. The round-robin indexes are not
    /// reset, so hand-outs continue from where they stopped.
    /// </summary>
    public void Reset()
    {
        foreach (Ferr2D_Path path in rockyFill)
        {
            path.gameObject.SetActive(false);
        }
        foreach (Ferr2D_Path path in rockyEdge)
        {
            path.gameObject.SetActive(false);
        }
        foreach (Ferr2D_Path path in icyFill)
        {
            path.gameObject.SetActive(false);
        }
        foreach (Ferr2D_Path path in icyEdge)
        {
            path.gameObject.SetActive(false);
        }
        foreach (var sprite in rockyEdgeFix)
        {
            sprite.gameObject.SetActive(false);
        }
        rockyFillChunk.Clear();
        rockyEdgeChunk.Clear();
        icyFillChunk.Clear();
        icyEdgeChunk.Clear();

        rockyEdgeFixChunk.Clear();
    }

    /// <summary>
    /// Only active pieces are looked up, and the Add methods record an owner each time they
    /// activate one. The lists are iterated, not the dictionaries, so removing entries inside the
    /// loop is allowed.
    /// </summary>
    public void Remove(Chunk chunk)
    {
        foreach (Ferr2D_Path path in rockyFill)
        {
            if (path.gameObject.activeSelf && rockyFillChunk[path.gameObject] == chunk)
            {
                path.gameObject.SetActive(false);
                rockyFillChunk.Remove(path.gameObject);
            }
        }
        foreach (Ferr2D_Path path in rockyEdge)
        {
            if (path.gameObject.activeSelf && rockyEdgeChunk[path.gameObject] == chunk)
            {
                path.gameObject.SetActive(false);
                rockyEdgeChunk.Remove(path.gameObject);
            }
        }
        foreach (var sprite in rockyEdgeFix)
        {
            if (sprite.gameObject.activeSelf && rockyEdgeFixChunk[sprite.gameObject] == chunk)
            {
                sprite.gameObject.SetActive(false);
                rockyEdgeFixChunk.Remove(sprite.gameObject);
            }
        }

        foreach (Ferr2D_Path path in icyFill)
        {
            if (path.gameObject.activeSelf && icyFillChunk[path.gameObject] == chunk)
            {
                path.gameObject.SetActive(false);
                icyFillChunk.Remove(path.gameObject);
            }
        }
        foreach (Ferr2D_Path path in icyEdge)
        {
            if (path.gameObject.activeSelf && icyEdgeChunk[path.gameObject] == chunk)
            {
                path.gameObject.SetActive(false);
                icyEdgeChunk.Remove(path.gameObject);
            }
        }
    }

    //
    //  Below here is private functions
    //
    private void AddFill(List<Vector2> list, Chunk chunk, Type type)
    {
        // A fill needs more than 3 points. The list is cleared in every branch so the shared
        // buffer starts empty for the next outline.
        if(list.Count > 3)
        {
            if(type == Type.rocky)
            {
                AddRockyFill(list, chunk);
            }
            else if(type == Type.icy)
            {
                AddIcyFill(list, chunk);
            }
            else
            {
                Debug.LogWarning("invalid fill type(" + type + ")", gameObject);
            }
        }
        else
        {
            Debug.LogWarning("Not enough point in the list", chunk.gameObject);
        }
        list.Clear();
    }

    /// <summary>
    /// If the slot is still active, every piece has been used since the index last passed here. The
    /// piece is then taken from its current chunk by overwriting its owner entry instead of adding
    /// a duplicate key.
    /// </summary>
    private void AddRockyFill(List<Vector2> list, Chunk chunk)
    {
        if (!rockyFill[rockyFillIndex].gameObject.activeSelf)
        {
            rockyFill[rockyFillIndex].gameObject.SetActive(true);
            rockyFillChunk.Add(rockyFill[rockyFillIndex].gameObject, chunk);
        }
        else
        {
            DLog.Log("Not enough 'rockyFill'", "warning", gameObject);
            rockyFillChunk[rockyFill[rockyFillIndex].gameObject] = chunk;
        }
        // Fills sit at the chunk's position because their points are chunk-relative.
        rockyFill[rockyFillIndex].transform.position = chunk.cachedTransform.position;
        rockyFill[rockyFillIndex].pathVerts = list;
        rockyFill[rockyFillIndex].ReCenter();

        rockyFillIndex++;
        if (rockyFillIndex == rockyFill.Count)
        {
            rockyFillIndex = 0;
        }
    }

    /// <summary>
    /// Works like AddRockyFill, but uses the icy pool, index and owner dictionary.
    /// </summary>
    private void AddIcyFill(List<Vector2> list, Chunk chunk)
    {
        if (!icyFill[icyFillIndex].gameObject.activeSelf)
        {
            icyFill[icyFillIndex].gameObject.SetActive(true);
            icyFillChunk.Add(icyFill[icyFillIndex].gameObject, chunk);
        }
        else
        {
            DLog.Log("Not enough 'icyFill'", "warning", gameObject);
            icyFillChunk[icyFill[icyFillIndex].gameObject] = chunk;
        }
        icyFill[icyFillIndex].transform.position = chunk.cachedTransform.position;
        icyFill[icyFillIndex].pathVerts = list;
        icyFill[icyFillIndex].ReCenter();

        icyFillIndex++;
        if (icyFillIndex == icyFill.Count)
        {
            icyFillIndex = 0;
        }
    }

    /// <summary>
    /// Dispatches on type the same way AddFill does, but has no minimum point count. The list is
    /// always cleared afterward.
    /// </summary>
    private void AddEdge(List<Vector2> list, Chunk chunk, Type type)
    {
        if(type == Type.rocky)
        {
            AddRockyEdge(list, chunk);
        }
        else if(type == Type.icy)
        {
            AddIcyEdge(list, chunk);
        }
        else
        {
            Debug.LogWarning("invalid edge type(" + type + ")", gameObject);
        }
        list.Clear();
    }

    private void AddRockyEdge(List<Vector2> list, Chunk chunk)
    {
        if (!rockyEdge[rockyEdgeIndex].gameObject.activeSelf)
        {
            rockyEdge[rockyEdgeIndex].gameObject.SetActive(true);
            rockyEdgeChunk.Add(rockyEdge[rockyEdgeIndex].gameObject, chunk);
        }
        else
        {
            DLog.Log("Not enough 'rockyEdge'", "warning", gameObject);
            rockyEdgeChunk[rockyEdge[rockyEdgeIndex].gameObject] = chunk;
        }
        // Edges sit at the world origin because their points are already world positions.
        rockyEdge[rockyEdgeIndex].transform.position = Vector3.zero;
        rockyEdge[rockyEdgeIndex].pathVerts = list;
        rockyEdge[rockyEdgeIndex].ReCenter();

        rockyEdgeIndex++;
        if (rockyEdgeIndex == rockyEdge.Count)
        {
            rockyEdgeIndex = 0;
        }
    }

    /// <summary>
    /// Works like AddRockyEdge, but uses the icy pool, index and owner dictionary.
    /// </summary>
    private void AddIcyEdge(List<Vector2> list, Chunk chunk)
    {
        if (!icyEdge[icyEdgeIndex].gameObject.activeSelf)
        {
            icyEdge[icyEdgeIndex].gameObject.SetActive(true);
            icyEdgeChunk.Add(icyEdge[icyEdgeIndex].gameObject, chunk);
        }
        else
        {
            DLog.Log("Not enough 'icyEdge'", "warning", gameObject);
            icyEdgeChunk[icyEdge[icyEdgeIndex].gameObject] = chunk;
        }
        icyEdge[icyEdgeIndex].transform.position = Vector3.zero;
        icyEdge[icyEdgeIndex].pathVerts = list;
        icyEdge[icyEdgeIndex].ReCenter();

        icyEdgeIndex++;
        if (icyEdgeIndex == icyEdge.Count)
        {
            icyEdgeIndex = 0;
        }
    }

    /// <summary>
    /// Anchors a sprite at startPosition, stretches it along x to the segment length, and rotates
    /// it to point at endPosition. It always uses the rocky sprite pool.
    /// </summary>
    private void AddEdgeFix(Vector3 startPosition, Vector3 endPosition, Chunk chunk, int spriteIndex = 0)
    {
        if (!rockyEdgeFix[rockyEdgeFixIndex].gameObject.activeSelf)
        {
            rockyEdgeFix[rockyEdgeFixIndex].gameObject.SetActive(true);
            rockyEdgeFixChunk.Add(rockyEdgeFix[rockyEdgeFixIndex].gameObject, chunk);
        }
        else
        {
            DLog.Log("Not enough 'rockyEdgeFix'", "warning", gameObject);
            rockyEdgeFixChunk[rockyEdgeFix[rockyEdgeFixIndex].gameObject] = chunk;
        }

        rockyEdgeFix[rockyEdgeFixIndex].position = startPosition;

        if (spriteIndex == 1)
        {
            var sr = rockyEdgeFix[rockyEdgeFixIndex].GetComponent<SpriteRenderer>();
            sr.sprite = rockyEdgeFixImage2;
        }
        else
        {
            var sr = rockyEdgeFix[rockyEdgeFixIndex].GetComponent<SpriteRenderer>();
            sr.sprite = rockyEdgeFixImage;
        }

        var scale = rockyEdgeFix[rockyEdgeFixIndex].localScale;
        // Only the x scale changes. For example, start (0,0) and end (3,4) give a scale.x of 5.
        scale.x = (endPosition - startPosition).magnitude;
        rockyEdgeFix[rockyEdgeFixIndex].localScale = scale;

        var rot = rockyEdgeFix[rockyEdgeFixIndex].eulerAngles;
        // Vector2.Angle returns an unsigned angle between 0 and 180, so the sign comes from
        // whether the segment rises. For example, (3,4) gives about 53.13° and (3,-4) gives about
        // -53.13°.
        if (endPosition.y > startPosition.y)
        {
            rot.z = Vector2.Angle(Vector2.right, endPosition - startPosition);
        }
        else
        {
            rot.z = -Vector2.Angle(Vector2.right, endPosition - startPosition);
        }
        rockyEdgeFix[rockyEdgeFixIndex].eulerAngles = rot;

        rockyEdgeFixIndex++;
        if (rockyEdgeFixIndex == rockyEdgeFix.Count)
        {
            rockyEdgeFixIndex = 0;
        }
    }
}
