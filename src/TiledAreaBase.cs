/*
 * Turns a set of A* grid-graph nodes into one tiled mesh on this object's MeshFilter. UpdateGrid,
 * called through Map.onGridUpdate, sizes a flat per-cell grid from the active grid graph. Apply or
 * ApplySoft then run ApplyRoutine, which clears the previous node list's cells, marks the new
 * nodes, picks a border, corner or center pattern from each node's neighbours, merges equal
 * neighbours into rectangles, and emits quads through CreateMesh. The finished mesh passes the
 * MeshCalculated hook and SwitchMeshes, which swaps it in at once or cross-fades from the old mesh
 * using a copy of the shared HighlightPrefab. UpdateGrid must run before any apply, because the
 * routine indexes the grid directly.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using GridNode = Pathfinding.GridNode;

/// <summary>
/// Builds a tiled mesh over the given grid nodes.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class TiledAreaBase : MonoBehaviour
{
    /// <summary>
    /// Pattern when adding to tiled area.
    /// </summary>
    [System.Serializable]
    public class Pattern
    {
        /// <summary>
        /// CreateMesh pairs vertex j with UV j and maps the vertex range -0.5 to 0.5 on the XZ
        /// plane onto one cell or merged block.
        /// </summary>
        public Vector2[] UVs;
        public Vector3[] Vertex;

        /// <summary>
        /// Base on which ratio this pattern was generated.
        /// </summary>
        public float Ratio = 1;

        /// <summary>
        /// Base on which tiling pattern was generated.
        /// </summary>
        public float Tiling = 1;

        public Pattern(Pattern _source)
        {
            UVs = _source.UVs.ToArray();
            Vertex = _source.Vertex.ToArray();
            Ratio = _source.Ratio;
            Tiling = _source.Tiling;
        }

        public Pattern(Sprite _sprite)
            : this(SpriteTools.UVs(_sprite))
        { }

        /// <summary>
        /// UV corners follow the rect, and vertices form the unit square around the origin in the
        /// same corner order: low x low z, high x low z, low x high z, high x high z. Ratio is
        /// width over height, so a 0.5 by 0.25 rect gives 2, and Tiling stays 1.
        /// </summary>
        public Pattern(Rect _rect)
        {
            UVs = new Vector2[4];
            UVs[0] = new Vector2(_rect.xMin, _rect.yMin);
            UVs[1] = new Vector2(_rect.xMax, _rect.yMin);
            UVs[2] = new Vector2(_rect.xMin, _rect.yMax);
            UVs[3] = new Vector2(_rect.xMax, _rect.yMax);
            Ratio = _rect.width / _rect.height;
            Vertex = new Vector3[4];
            Vertex[0] = new Vector3(-0.5f, 0, -0.5f);
            Vertex[1] = new Vector3(0.5f, 0, -0.5f);
            Vertex[2] = new Vector3(-0.5f, 0, 0.5f);
            Vertex[3] = new Vector3(0.5f, 0, 0.5f);
        }

        /// <summary>
        /// A pattern without UVs counts as unset, and Awake replaces such entries with null so that
        /// CreateMesh skips them.
        /// </summary>
        public bool IsInitialized()
        {
            return UVs != null && UVs.Length > 0;
        }

        /// <summary>
        /// Rotates the vertices in place about the Y axis and returns the same instance. UVs keep
        /// their indices, so the texture turns with the quad, and repeated calls add up their
        /// angles.
        /// </summary>
        public Pattern Rotate(float _angle)
        {
            Quaternion q = Quaternion.AngleAxis(_angle, Vector3.up);
            for (int i = Vertex.Length - 1; i >= 0; --i)
            {
                Vertex[i] = q * Vertex[i];
            }
            return this;
        }
    }
    /// <summary>
    /// One layer of one cell. XScale and YScale count how many cells along x and z a merged block
    /// covers; the block lives on its highest-x, highest-z cell, and absorbed cells are set to
    /// Empty.
    /// </summary>
    private class GridElement
    {
        public PatternType Pattern = PatternType.Empty;
        public int XScale = 1;
        public int YScale = 1;

        public void Reset(PatternType _type = PatternType.Empty)
        {
            Pattern = _type;
            XScale = 1;
            YScale = 1;
        }
    }

    /// <summary>
    /// The low four bits mark sides with no neighbour: 1 at +x, 2 at -z, 4 at -x, 8 at +z. Corners
    /// combine two adjacent sides, and Empty holds all four, which an isolated cell also gets.
    /// Values 16 to 20 are plain indices, not bits. Every value, unnamed ones such as 5 included,
    /// indexes patterns, and Background at 20 is the highest index read.
    /// </summary>
    [System.Flags]
    private enum PatternType
    {
        Center = 0,
        Border0 = 1,
        Border90 = 2,
        Border180 = 4,
        Border270 = 8,
        Corner0 = 1 | 2,
        Corner90 = 4 | 2,
        Corner180 = 4 | 8,
        Corner270 = 1 | 8,
        Empty = 1 | 2 | 4 | 8,
        InvCorner0 = 16,
        InvCorner90 = 17,
        InvCorner180 = 18,
        InvCorner270 = 19,
        Background = 20
    }

   

    /// <summary>
    /// How to optimize internal mesh.
    /// </summary>
    public enum OptimizationType
    {
        /// <summary>
        /// Split tiles to make mesh smaller.
        /// </summary>
        Tiled,

        /// <summary>
        /// Merge tiles, same as repeated, but textures are on square.
        /// </summary>
        OptimizedSimple,

        /// <summary>
        /// Merge tiles, does not cut tiles to fill.
        /// </summary>
        OptimizedRepeat,

        /// <summary>
        /// Merge and split tiles.
        /// </summary>
        OptimizedTiled,
    }

    /// <summary>
    /// Patterns, that are used to create tiles place.
    /// </summary>
    [SerializeField, HideInInspector]
    private Pattern[] patterns;

    /// <summary>
    /// Toggle for display backgroud as submesh
    /// </summary>
    public bool BackgroundAsSubmesh = false;

    /// <summary>
    /// Toggle for animate area changes.
    /// </summary>
    public bool DoAnimate = false;


    /// <summary>
    /// Width of grid area.
    /// </summary>
    private int width = 0;

    /// <summary>
    /// Depth of grid area.
    /// </summary>
    private int depth = 0;

    /// <summary>
    /// Display width of grid area.
    /// </summary>
    private int widthReal = 0;

    /// <summary>
    /// Display depth of grid area.
    /// </summary>
    private int depthReal = 0;

    /// <summary>
    /// Filter for mesh.
    /// </summary>
    private MeshFilter _filter = null;
    /// <summary>
    /// Caches the MeshFilter on first access; RequireComponent keeps one on the object.
    /// </summary>
    protected MeshFilter Filter
    {
        get
        {
            if (_filter == null)
            { _filter = GetComponent<MeshFilter>(); }
            return _filter;
        }
    }

    /// <summary>
    /// Shared prefab used to display the previous mesh.
    /// </summary>
    protected static GameObject HighlightPrefab;

    /// <summary>
    /// Controls merging for Center cells. Tiled keeps every cell separate, OptimizedRepeat scales
    /// the UVs by the block size, and the other two modes stretch a single quad over the block.
    /// </summary>
    [Header("Optimization")]
    public OptimizationType OptimizeCenter = OptimizationType.OptimizedSimple;
    /// <summary>
    /// Controls merging for straight borders. OptimizedRepeat repeats the texture about once per
    /// Ratio cells, and OptimizedTiled splits a block into round(length × Tiling) quads. Corners
    /// and inverse corners are never merged.
    /// </summary>
    public OptimizationType OptimizeSides = OptimizationType.OptimizedSimple;
    /// <summary>
    /// Layers per cell used by the routine: 1, or 2 with BackgroundAsSubmesh, where layer 1 holds
    /// Background and becomes submesh 1. UpdateGrid sets it.
    /// </summary>
    private int gridDepth = 1;

    /// <summary>
    /// Grid with information about mesh.
    /// </summary>
    private GridElement[][] grid = null;

    /// <summary>
    /// Revert start point in teh world.
    /// </summary>
    private Vector3 startPosition;

    /// <summary>
    /// Unit size of grid area.
    /// </summary>
    private Vector3 widthSize, heightSize;

    /// <summary>
    /// Current highlited area list.
    /// </summary>
    private List<GridNode> currentList = null;

    /// <summary>
    /// Old mesh still drawn by a running fade; it is destroyed when that fade ends or when a later
    /// fade begins.
    /// </summary>
    private Mesh prevMesh;
    /// <summary>
    /// Copy of HighlightPrefab that every fade of this component reuses to draw the old mesh.
    /// </summary>
    private GameObject tempObj;

    protected virtual void Awake()
    {
        // OnDestroy removes this handler, so a destroyed area gets no further grid rebuilds.
        Map.onGridUpdate += UpdateGrid;

        for (int i = patterns.Length - 1; i >= 0; --i)
        {
            if (patterns[i] != null && !patterns[i].IsInitialized())
            {
                patterns[i] = null;
            }
        }

        // The prefab is static and shared by all instances. It is created by the first instance
        // to wake but kept apart from it, so it outlives that instance, and it copies that
        // instance's material.
        if (HighlightPrefab == null)
        {
            HighlightPrefab = new GameObject();
            HighlightPrefab.name = "Copy";
            HighlightPrefab.SetActive(false);
            DontDestroyOnLoad(HighlightPrefab);
            HighlightPrefab.transform.position = transform.position;
            HighlightPrefab.AddComponent<MeshFilter>().sharedMesh = null;
            MeshRenderer matRenderer = HighlightPrefab.AddComponent<MeshRenderer>();
            matRenderer.material = GetComponent<MeshRenderer>().sharedMaterial;
            HighlightPrefab.gameObject.AddComponent<MonoBase>();
        }
    }

    protected virtual void OnDestroy()
    {
        Map.onGridUpdate -= UpdateGrid;

        // ApplyRoutine creates each mesh for this component, so the current one is destroyed
        // together with it.
        if (Filter.sharedMesh != null)
        {
            DestroyObject(Filter.sharedMesh);
        }
    }


    /// <summary>
    /// Stays false until UpdateGrid builds the cells. Apply and ApplySoft index grid and need this
    /// to be true.
    /// </summary>
    public bool IsInitialized
    {
        get
        {
            return grid != null;
        }
    }


    /// <summary>
    /// Create new grid item.
    /// </summary>
    public void UpdateGrid(Vector3 center, int _width, int depth)
    {
        // Size and origin are taken from the active grid graph.
        var graph = AstarPath.active.astarData.gridGraph;
        gridDepth = BackgroundAsSubmesh ? 2 : 1;
        this.width = graph.width;
        depth = graph.depth;

        widthReal = width;
        depthReal = depth;

        // Outside play mode two layers are always allocated, so the background layer exists
        // whatever BackgroundAsSubmesh is set to.
        int layerCount = Application.isPlaying ? gridDepth : 2;

        // The flat index x + y × widthReal matches the node's NodeInGridIndex, and each entry
        // holds one element per layer. In a 10-wide graph, the node at x 3, y 2 is cell 23.
        grid = new GridElement[widthReal * depthReal][];
        for (int i = grid.Length - 1; i >= 0; --i)
        {
            grid[i] = new GridElement[layerCount];
            for (int j = layerCount - 1; j >= 0; --j)
            {
                grid[i][j] = new GridElement();
            }
        }

        // Lower-left corner of the graph; widthSize and heightSize make each cell one world unit
        // along x and z.
        startPosition = graph.center -
            new Vector3(width * 0.5f, 0, depth * 0.5f);

        widthSize = new Vector3(1, 0);
        heightSize = new Vector3(0, 0, 1);

        // The old list refers to the discarded grid, so the next apply must not reset it.
        currentList = null;
    }

    private int GetNodeIndex(GridNode _node)
    {
        return _node.NodeInGridIndex;
    }

    /// <summary>
    /// Sets pattern to given node.
    /// </summary>
    private void ApplyToNode(GridNode _node, PatternType _type, int _depth = 0)
    {
        // Writes the pattern only and leaves the scales alone, which is why ApplyRoutine resets
        // the old cells first.
        grid[_node.NodeInGridIndex][_depth].Pattern = _type;
    }

    /// <summary>
    /// Get element from the grid without boundaries check.
    /// </summary>
    private GridElement[] Get(int _x, int _y)
    {
        // Callers must keep x and y in range; CalculateType tests the edges before each call.
        return grid[_x + (_y * widthReal)];
    }

    /// <summary>
    /// Safely gives element, if it is inside, or empty element.
    /// </summary>
    private GridElement[] GetSafe(int _x, int _y)
    {
        // Out-of-range cells read as the shared all-Empty element, so the graph edge behaves like
        // open space.
        if (_x < 0 || _x >= widthReal || _y < 0 || _y >= depthReal)
        {
            return emptyElement;
        }
        return grid[_x + (_y * widthReal)];
    }

    /// <summary>
    /// Two layers cover either layer count. The merge passes change a neighbour only when its
    /// pattern equals the current non-Empty one, so these shared elements are never modified.
    /// </summary>
    private static GridElement[] emptyElement = new GridElement[]
    {
        new GridElement(){Pattern=PatternType.Empty, XScale=1, YScale=1},
        new GridElement(){Pattern=PatternType.Empty, XScale=1, YScale=1}
    };

    /// <summary>
    /// Calculate type for index.
    /// </summary>
    private void CalculateType(int _nodeIndex)
    {
        // A side counts as open when it lies on the graph edge or its layer-0 neighbour is Empty.
        // Because of this, every new node must already be marked before this method runs.
        int cachedX = _nodeIndex % widthReal;
        int cachedY = _nodeIndex / widthReal;

        bool back, front, left, right;

        back = cachedX <= 0 || Get(cachedX - 1, cachedY)[0].Pattern == PatternType.Empty;
        front = cachedX >= widthReal - 1 || Get(cachedX + 1, cachedY)[0].Pattern == PatternType.Empty;

        left = cachedY <= 0 || Get(cachedX, cachedY - 1)[0].Pattern == PatternType.Empty;
        right = cachedY >= depthReal - 1 || Get(cachedX, cachedY + 1)[0].Pattern == PatternType.Empty;

        // A node with Empty neighbours at +x and -z gets 1 | 2, which is Corner0. A node open only
        // at -x gets 4, which is Border180.
        PatternType borderType = (PatternType)((back ? 4 : 0) | (front ? 1 : 0) | (left ? 2 : 0) | (right ? 8 : 0));

        // Only fully surrounded cells reach this branch, so every diagonal lies inside the graph.
        // The first Empty diagonal in the order (-x,-z), (+x,-z), (+x,+z), (-x,+z) picks the
        // inverse corner; with none, the cell stays Center.
        if (borderType == 0)
        {
            if (GetSafe(cachedX - 1, cachedY - 1)[0].Pattern == PatternType.Empty)
            {
                borderType = PatternType.InvCorner270;
            }

            else if (GetSafe(cachedX + 1, cachedY - 1)[0].Pattern == PatternType.Empty)
            {
                borderType = PatternType.InvCorner180;
            }

            else if (GetSafe(cachedX + 1, cachedY + 1)[0].Pattern == PatternType.Empty)
            {
                borderType = PatternType.InvCorner90;
            }

            else if (GetSafe(cachedX - 1, cachedY + 1)[0].Pattern == PatternType.Empty)
            {
                borderType = PatternType.InvCorner0;
            }
        }

        grid[_nodeIndex][0].Pattern = borderType;
    }

    /// <summary>
    /// Apply nodes changes.
    /// </summary>
    public void Apply(List<GridNode> _nodes)
    {
        // Steps the enumerator to its end inside this call, ignoring the frame yields, so the new
        // mesh is assigned before Apply returns.
        var e = ApplyRoutine(_nodes);
        while (e.MoveNext())
        { }
        e.MoveNext();
    }

    /// <summary>
    /// Apply nodes changes.
    /// </summary>
    public void ApplySoft(List<GridNode> _nodes)
    {
        // Cancels every coroutine on this component, including an unfinished apply and a running
        // fade, then spreads the work over several frames.
        StopAllCoroutines();
        StartCoroutine(ApplyRoutine(_nodes));
    }

    private IEnumerator ApplyRoutine(List<GridNode> _nodes)
    {
        yield return null; // second frame after start

        // Clearing every layer of the old cells removes their patterns and merge scales, so the
        // new nodes are written onto a clean grid.
        if (currentList != null)
        {
            foreach (var node in currentList)
            {
                GridElement[] elements = grid[node.NodeInGridIndex];
                for (int d = elements.Length - 1; d >= 0; --d)
                {
                    elements[d].Reset();
                }
            }
        }

        currentList = _nodes;

        yield return null; // third frame after start

        foreach (var n in currentList)
        {
            ApplyToNode(n, PatternType.Center);
            if (BackgroundAsSubmesh)
            {
                ApplyToNode(n, PatternType.Background, 1);
            }
        }

        yield return null; // fourth frame after start

        // This pass has to follow the marking pass, since each node reads its neighbours'
        // patterns.
        foreach (var n in currentList)
        {
            CalculateType(n.NodeInGridIndex);
        }


        yield return null; // fifth frame

        // The merge passes run only when some layer can merge; with both modes Tiled and no
        // background, every cell keeps scale 1.
        if (OptimizeCenter != OptimizationType.Tiled || OptimizeSides != OptimizationType.Tiled || BackgroundAsSubmesh == true)
        {
            foreach (var n in currentList)
            {
                GridElement[] elements = grid[n.NodeInGridIndex];

                int x = n.NodeInGridIndex % widthReal;
                int y = n.NodeInGridIndex / widthReal;

                for (int d = gridDepth - 1; d >= 0; --d)
                {
                    var curNode = elements[d];
                    // Horizontal pass. Center, Background and the borders open at -z or +z, which
                    // run along x, absorb the cell at x - 1 when it holds the same pattern; a
                    // Tiled mode skips the layer via continue. The order of currentList sets block
                    // sizes: cells at x 2, 3, 4 visited in rising x become one block of XScale 3
                    // on x 4, while other orders give smaller blocks over the same cells.
                    switch (curNode.Pattern)
                    {
                        case PatternType.Center:
                        case PatternType.Border90:
                        case PatternType.Border270:
                        case PatternType.Background:
                            switch (curNode.Pattern)
                            {
                                case PatternType.Center:
                                    if (OptimizeCenter == OptimizationType.Tiled)
                                    {
                                        continue;
                                    }
                                    break;

                                case PatternType.Border90:
                                case PatternType.Border270:
                                    if (OptimizeSides == OptimizationType.Tiled)
                                    {
                                        continue;
                                    }
                                    break;
                            }

                            var leftNode = GetSafe(x - 1, y)[d];
                            if (leftNode.Pattern == curNode.Pattern)
                            {
                                leftNode.Pattern = PatternType.Empty;
                                curNode.XScale += leftNode.XScale;
                            }
                            break;
                    }
                }
            }

            yield return null; // sixth frame

            foreach (var n in currentList)
            {
                int x = n.NodeInGridIndex % widthReal;
                int y = n.NodeInGridIndex / widthReal;

                GridElement[] elements = grid[n.NodeInGridIndex];

                for (int d = gridDepth - 1; d >= 0; --d)
                {
                    var curNode = elements[d];
                    // Vertical pass. The borders open along x run along z. A cell absorbs the one
                    // at y - 1 only when both hold the same pattern and XScale, so blocks stay
                    // rectangular. Two rows of three Center cells ending at the same x merge into
                    // XScale 3, YScale 2 on the upper-right cell.
                    switch (curNode.Pattern)
                    {
                        case PatternType.Center:
                        case PatternType.Border0:
                        case PatternType.Border180:
                        case PatternType.Background:
                            switch (curNode.Pattern)
                            {
                                case PatternType.Center:
                                    if (OptimizeCenter == OptimizationType.Tiled)
                                    {
                                        continue;
                                    }
                                    break;

                                case PatternType.Border0:
                                case PatternType.Border180:
                                    if (OptimizeSides == OptimizationType.Tiled)
                                    {
                                        continue;
                                    }
                                    break;
                            }

                            var prevRowNode = GetSafe(x, y - 1)[d];
                            if (prevRowNode.Pattern == curNode.Pattern &&
                                        prevRowNode.XScale == curNode.XScale)
                            {
                                prevRowNode.Pattern = PatternType.Empty;
                                curNode.YScale += prevRowNode.YScale;
                            }
                            break;
                    }
                }
            }

            yield return null; // seventh frame
        }

        yield return null; // eigth frame
        // Capacities allow one quad per node and layer; the lists grow when OptimizedTiled splits
        // blocks.
        var vertex = new List<Vector3>(currentList.Count * 4 * gridDepth);

        yield return null; // ninth frame
        var uvs = new List<Vector2>(currentList.Count * 4 * gridDepth);

        yield return null; // tenth frame
        List<int>[] triangles = new List<int>[gridDepth];
        for (int d = gridDepth - 1; d >= 0; --d)
        {
            triangles[d] = new List<int>(currentList.Count * 6);
        }

        yield return null; // eleventh frame
        // Cells set to Empty by merging are passed too. They are looked up at index 15 like any
        // other pattern and produce nothing only while that slot is null.
        for (int i = currentList.Count - 1; i >= 0; --i)
        {
            CreateMesh(currentList[i].NodeInGridIndex, vertex, uvs, triangles);
        }

        yield return null; // twelve frame
        Mesh mesh = new Mesh();
        // One submesh per layer, so the background can use its own material slot on the renderer.
        mesh.subMeshCount = gridDepth;
        mesh.SetVertices(vertex);
        mesh.SetUVs(0, uvs);
        for (int d = 0; d < gridDepth; ++d)
        {
            mesh.SetTriangles(triangles[d], d);
        }
        mesh.RecalculateBounds();

        // Subclasses can adjust the mesh here, before it replaces the current one.
        MeshCalculated(mesh);

        SwitchMeshes(mesh, Filter.sharedMesh);
    }

    protected virtual void MeshCalculated(Mesh _mesh)
    {
    }

    /// <summary>
    /// Unity's == also treats destroyed objects as null, so an object already destroyed is skipped.
    /// </summary>
    protected static void DestroyObject(Object _object)
    {
        if (_object == null)
        {
            return;
        }
        Object.Destroy(_object);
    }

    /// <summary>
    /// The new mesh is shown at once in both cases. The previous one is either handed to the fade
    /// routine, which destroys it afterwards, or destroyed right away.
    /// </summary>
    protected virtual void SwitchMeshes(Mesh _meshNew, Mesh _meshPrevious)
    {
        Filter.sharedMesh = _meshNew;
        if (Application.isPlaying && DoAnimate)
        {
            StartCoroutine(SwitchMeshesRoutine(_meshPrevious));
        }

        else
        {
            Filter.sharedMesh = _meshNew;
            if (_meshPrevious != null)
            {
                DestroyObject(_meshPrevious);
            }
        }
    }

    protected void SwitchMeshes(Mesh _meshNew)
    {
        // The mesh currently on the filter becomes the one replaced.
        SwitchMeshes(_meshNew, Filter.sharedMesh);
    }

    private IEnumerator SwitchMeshesRoutine(Mesh _meshPrevious)
    {
        // Without an old mesh there is nothing to fade.
        if (_meshPrevious == null)
        {
            yield break;
        }

        // A mesh still held by an earlier fade is destroyed before it is replaced.
        if (prevMesh != null)
        {
            DestroyObject(prevMesh);
        }

        prevMesh = _meshPrevious;

        if (tempObj == null)
        {
            // The prefab is inactive, so the copy stays hidden until the SetActive call below, and
            // it sits where the prefab was placed, at the first area's position.
            tempObj = Instantiate(HighlightPrefab);
        }
        tempObj.GetComponent<MeshFilter>().sharedMesh = _meshPrevious;
        MeshRenderer rndTemp = tempObj.GetComponent<MeshRenderer>(), rnd = GetComponent<MeshRenderer>();
        tempObj.SetActive(true);
        // The fade lasts about a third of a second: time rises by three per second, raising this
        // renderer's alpha from 0 to 1 and lowering the copy's from 1 to 0. Renderer.material
        // gives each renderer its own material instance, and the color is forced to white, so any
        // tint is replaced.
        float time = 0;
        while (time < 1f)
        {
            rnd.material.color = new Color(1f, 1f, 1f, time);
            rndTemp.material.color = new Color(1f, 1f, 1f, 1f - time);
            time += Time.deltaTime * 3f;
            yield return null;
        }
        // The last loop step leaves alpha below 1, so full opacity is set here explicitly.
        rnd.material.color = new Color(1f, 1f, 1f, 1f);
        tempObj.SetActive(false);

        DestroyObject(prevMesh);
        prevMesh = null;
    }

    private void CreateMesh(int _gridIndex, List<Vector3> _vertex, List<Vector2> _uv, List<int>[] _triangles)
    {
        var nodes = grid[_gridIndex];
        // The +1 offset places the cell's far corner at startPosition + (x + 1, 0, y + 1), and
        // blocks extend toward lower x and z from there. A cell at x 5 with XScale 3 therefore
        // spans 3 to 6 from startPosition.
        var position = startPosition
            + (widthSize * (_gridIndex % widthReal))
            + (heightSize * (_gridIndex / widthReal))
            + new Vector3(1f, 0f, 1f);

        for (int i = gridDepth - 1; i >= 0; --i)
        {
            // This local is one layer's element of the cell, not the grid field.
            var grid = nodes[i];
            var cachedPattern = patterns[(int)grid.Pattern];
            if (cachedPattern == null)
            {
                continue;
            }

            Vector2 uvChange = Vector2.one;
            // Quad counts along x and z; they exceed 1 only for OptimizedTiled borders.
            Pathfinding.Int2 resolution = new Pathfinding.Int2(1, 1);
            switch (grid.Pattern)
            {
                case PatternType.Border0:
                case PatternType.Border180:
                    switch (OptimizeSides)
                    {
                        case OptimizationType.OptimizedRepeat:

                            // Repeat mode stretches the UVs so the texture repeats once per Ratio
                            // cells. For example, YScale 4 with Ratio 2 gives a UV factor of 2, and
                            // never less than 1.
                            uvChange = new Vector2(Mathf.Max(1, Mathf.Round(grid.YScale / cachedPattern.Ratio)), 1);
                            break;

                        case OptimizationType.OptimizedTiled:
                            // A border block with YScale 4 and Tiling 0.5 becomes 2 quads along z.
                            resolution = new Pathfinding.Int2(1, Mathf.Max(1, Mathf.RoundToInt(grid.YScale * cachedPattern.Tiling)));
                            break;
                    }
                    break;

                case PatternType.Border90:
                case PatternType.Border270:
                    switch (OptimizeSides)
                    {
                        case OptimizationType.OptimizedRepeat:
                            uvChange = new Vector2(Mathf.Max(1, Mathf.Round(grid.XScale / cachedPattern.Ratio)), 1);
                            break;

                        case OptimizationType.OptimizedTiled:
                            resolution = new Pathfinding.Int2(Mathf.Max(1, Mathf.RoundToInt(grid.XScale * cachedPattern.Tiling)), 1);
                            break;
                    }
                    break;

                case PatternType.Center:
                    // The other center modes keep UV factor 1, stretching one texture over the
                    // whole block.
                    if (OptimizeCenter == OptimizationType.OptimizedRepeat)
                    {
                        uvChange = new Vector2(grid.XScale, grid.YScale);
                    }
                    break;

                case PatternType.Background:
                    // The background always repeats its texture once per cell.
                    uvChange = new Vector2(grid.XScale, grid.YScale);
                    break;
            }

            var triangles = _triangles[i];
            // Each quad gets the block size divided by the quad count. With XScale 4 split into 2,
            // each quad is 2 wide, and quad x is shifted back x quad widths, so quads 0 and 1
            // cover the upper and lower halves.
            var massScale = new Vector3((float)grid.XScale / resolution.x, 0,
                                        (float)grid.YScale / resolution.y);
            var massPosition = position - massScale * 0.5f;
            for (int x = resolution.x - 1; x >= 0; --x)
            {
                for (int z = resolution.y - 1; z >= 0; --z)
                {
                    var count = _vertex.Count;
                    // Vertices are added from pattern index 3 down to 0, so count + k holds
                    // pattern vertex 3 - k, with its UV multiplied by uvChange.
                    for (int j = 3; j >= 0; --j)
                    {
                        _vertex.Add(
                            massPosition +
                            Vector3.Scale(
                                cachedPattern.Vertex[j] -
                                (x * widthSize) - (z * heightSize)
                                , massScale));
                        _uv.Add(Vector2.Scale(cachedPattern.UVs[j], uvChange));
                    }
                    // Both triangles share the diagonal between pattern vertices 1 and 2, stored
                    // at count + 2 and count + 1.
                    triangles.Add(count);
                    triangles.Add(count + 2);
                    triangles.Add(count + 1);

                    triangles.Add(count + 2);
                    triangles.Add(count + 3);
                    triangles.Add(count + 1);
                }
            }
        }
    }
}
