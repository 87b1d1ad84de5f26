/*
 * Divides a rectangle on the XZ plane into TileWith × TileHeight tiles and marks the tiles covered
 * by BoxCollider bounds as occupied, using a count per tile. Routes come from a breadth-first
 * flood out of the start tile that records each tile's Parent, followed by a walk back from the
 * end tile. Straight runs of that walk are merged into PathSteps. The tile array and the two
 * frontier lists are shared by every search, and each search resets all Parent links first. The
 * grid is rebuilt in Awake and Update whenever Dirty is set, in the editor as well as at runtime.
 * The index helpers rely on the start point and tile size that this rebuild computes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A grid coordinate: With is the column and Height is the row. It has vector-style arithmetic, and
/// == compares both fields.
/// </summary>
public struct PathPoint
{
    public int With;
    public int Height;
    public PathPoint( int w, int h ) { With = w; Height = h; }
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static PathPoint operator - ( PathPoint a, PathPoint b )
    {
        return new PathPoint
        {
            With = a.With - b.With,
            Height = a.Height - b.Height
        };
    }
    public static PathPoint operator + ( PathPoint a, PathPoint b )
    {
        return new PathPoint
        {
            With = a.With + b.With,
            Height = a.Height + b.Height
        };
    }
    public static PathPoint operator * ( int d, PathPoint a )
    {
        return new PathPoint 
        { 
            With = a.With * d, 
            Height = a.Height * d
        };
    }
    public static PathPoint operator * ( PathPoint a, int d )
    {
        // Delegates to the int-first operator so both operand orders give the same result.
        return d * a;
    }

    public static bool operator == ( PathPoint a, PathPoint b )
    {
        return a.With == b.With && a.Height == b.Height;
    }

    public static bool operator != (PathPoint a, PathPoint b)
    {
        return !( a == b );
    }
}

/// <summary>
/// Describes a straight run: it starts at tile Current and moves by Offset OffsetTimes times. For
/// example, Current (2,3) with Offset (1,0) and OffsetTimes 3 has a whole offset of (3,0) and ends
/// at (5,3).
/// </summary>
public class PathStep
{
    public PathPoint Current = new PathPoint( 0, 0);
    public PathPoint Offset = new PathPoint( 0, 0);
    public int OffsetTimes = 1;
    public PathPoint CalcWholeOffset()
    {
        return Offset * OffsetTimes;
    }
}

public class Tile
{
    /// <summary>
    /// Counts overlapping obstacles; the tile is blocked whenever the count is nonzero.
    /// </summary>
    public int Occupied = 0;

    // 如果这块 Parent != null, 证明这块 Tile 已经被访问过了, 
    // 且 Parent 指向访问的父节点
    public Tile Parent = null;
    public PathPoint TilePos = new PathPoint(0, 0);
    /// <summary>
    /// The tile's minimum corner, not its centre. Callers add half a tile size to get the centre.
    /// </summary>
    public Vector3 PosInWorld = Vector3.zero;
    public Vector3 PosRelative = Vector3.zero;
}

[ExecuteInEditMode]
public class PathFinding : MonoBehaviour
{
    [Range( -500.0f, 500.0f )]
    public float MapOffsetX = 0.0f;
    [Range(-500.0f, 500.0f)]
    public float MapOffsetZ = 0.0f;
    [Range(1, 50)]
    public int TileWith = 10;
    [Range(1, 50)]
    public int TileHeight = 10;
    [Range(1.0f, 500.0f)]
    public float MapWidth = 50.0f;
    [Range(1.0f, 500.0f)]
    public float MapHeight = 50.0f;

    /// <summary>
    /// Adds the four diagonal neighbours to the flood in DiffusePath and FindNearestPoint.
    /// </summary>
    public bool AllDirection = false;
    /// <summary>
    /// The rebuild only happens while this is true, so after changing any map field it must be set
    /// to true for the change to take effect.
    /// </summary>
    public bool Dirty = true;

    /// <summary>
    /// Root of the collider scan; when unset, this object's own hierarchy is scanned.
    /// </summary>
    public GameObject Obstacle = null;

    protected Vector3 mStartPoint;
    protected Vector3 mEndPoint;
    protected Vector3 mMapSizeInMeter;
    protected Vector3 mTileSizeInMeter;
    protected Tile[] mTiles = null;

    protected List<BoxCollider> mGameObjectColliders = new List<BoxCollider>();

    /// <summary>
    /// Frontier buffers: mPaths holds the current ring of the flood and mNewPaths collects the next
    /// one.
    /// </summary>
    protected List<PathPoint> mPaths = new List<PathPoint>();
    protected List<PathPoint> mNewPaths = new List<PathPoint>();

    public Vector3 StartPoint { get { return mStartPoint; } }
    public Vector3 EndPoint { get { return mEndPoint; } }
    public Vector3 MapSize { get { return mMapSizeInMeter; } }
    public Vector3 TileSize { get { return mTileSizeInMeter; } }

    void Awake()
    {
        // 无论如何都要在重新载入脚本后刷新
        Dirty = true;
        RefreshTilesInformation();
    }

    void RefreshTilesInformation()
    {
        if (Dirty)
        {
            mStartPoint = new Vector3( MapOffsetX, 0, MapOffsetZ );
            mEndPoint = new Vector3( MapOffsetX + MapWidth, 0, MapOffsetZ + MapHeight );
            mMapSizeInMeter = new Vector3(MapWidth, 0, MapHeight);
            mTileSizeInMeter = Vector3.zero;
            // For example, a MapWidth of 50 with a TileWith of 10 gives tiles 5 m wide.
            mTileSizeInMeter.x = mMapSizeInMeter.x / TileWith;
            mTileSizeInMeter.z = mMapSizeInMeter.z / TileHeight;


            mTiles = new Tile[ TileWith * TileHeight ];
            for (int i = 0; i < mTiles.Length; i++)
            {
                mTiles[i] = new Tile();

                // This is the inverse of CalcIndex: with a TileWith of 10, index 23 is column 3,
                // row 2.
                mTiles[i].TilePos.With = i % TileWith;
                mTiles[i].TilePos.Height = i / TileWith;

                mTiles[i].PosInWorld = mStartPoint + new Vector3( mTileSizeInMeter.x * mTiles[i].TilePos.With, 0.0f, mTileSizeInMeter.z * mTiles[i].TilePos.Height );
                mTiles[i].PosRelative = mTiles[i].PosInWorld - mStartPoint;
            }

            // Fresh tiles start with Occupied 0, and only colliders found by the scan are
            // re-marked. Obstacles added through PlaceGameObjectToTile for objects outside that
            // hierarchy are therefore not carried over.
            SearchColliders();
            foreach (BoxCollider bc in mGameObjectColliders)
                SetGameObjectToTile(bc.gameObject, true);

            Dirty = false;
        }
    }

    void Update()
    {
        RefreshTilesInformation();
    }
	
    /// <summary>
    /// 搜索所有的 BoxCollider
    /// </summary>
    protected void SearchColliders()
    {
        mGameObjectColliders.Clear();
        // 把自己丢到里面扫一次
        SearchColliders(Obstacle == null ? gameObject : Obstacle);
    }

    /// <summary>
    /// 递归收集所有的 BoxCollider
    /// </summary>
    /// <param name="go"></param>
    protected void SearchColliders( GameObject go )
    {
        // An inactive object cuts off its whole subtree. A disabled collider is skipped, but its
        // children are still scanned.
        if (go == null || !go.activeSelf)
            return;

        BoxCollider bc = go.GetComponent<BoxCollider>();

        if (bc != null && bc.enabled)
            mGameObjectColliders.Add(bc);

        for (int i = 0; i < go.transform.childCount; i++)
            SearchColliders(go.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// 根据 go 的约束盒子获得方块区域, 并将 isOccupied 设置给方块
    /// </summary>
    /// <param name="go"></param>
    /// <param name="isOccupied">标志是否生成障碍物</param>
    protected void SetGameObjectToTile( GameObject go, bool isOccupied )
    {
        BoxCollider bc = go.GetComponent<BoxCollider>();

        if (bc != null)
        {
            Bounds bounds = bc.bounds;

            // Converts the bounds to an inclusive column and row range, and tiles outside the grid
            // are skipped. With 5 m tiles starting at 0, bounds spanning x 7 to 12 cover columns 1
            // and 2.
            int minWith = CalcWithIndex( bounds.min );
            int maxWith = CalcWithIndex( bounds.max );
            int minHeight = CalcHeightIndex( bounds.min );
            int maxHeight = CalcHeightIndex( bounds.max );
            int index;
            for (int w = minWith; w <= maxWith; w++)
            {
                if (w < 0 || w >= TileWith)
                    continue;

                for( int h = minHeight; h <= maxHeight; h++ )
                {
                    if (h < 0 || h >= TileHeight)
                        continue;

                    index = CalcIndex(w, h);

                    if (isOccupied)
                        // 放置障碍, Occupied 加 1
                        mTiles[index].Occupied++;
                    else
                        // 撤除障碍, Occupied 减 1
                        mTiles[index].Occupied--;

                    // The clamp stops extra removals from going below zero. Since occupancy is
                    // counted, an object placed twice needs two removals to free its tiles.
                    if (mTiles[index].Occupied < 0)
                        mTiles[index].Occupied = 0;
                }
            }
        }
        else
        {
            // No tile is changed when the object has no BoxCollider.
            Debug.LogError(" no box collider!!!");
        }
    }

    /// <summary>
    /// 电散出当前点的全部路径, 将相关路径 Tile Parent 标记
    /// </summary>
    /// <param name="with"></param>
    /// <param name="height"></param>
    protected void DiffusePath(int with, int height)
    {
        // Floods outward ring by ring. Each reachable free tile gets its Parent set to the tile it
        // was first reached from, so following Parent links leads back to the root by a shortest
        // chain of moves. The root keeps a null Parent, which ends that walk. The start tile's own
        // occupancy is not tested. If the start is outside the grid, every Parent stays null.
        mPaths.Clear();

        // 清理父指向
        foreach (Tile tile in mTiles)
            tile.Parent = null;
        
        if (with < 0 || with >= TileWith ||
           height < 0 || height >= TileHeight )
            return;

        int index = CalcIndex(with, height);
        Tile rootTile = mTiles[index];

        // 添加待对比的数据
        mPaths.Add(new PathPoint(with, height));
        while (mPaths.Count != 0)
        {
            mNewPaths.Clear();

            // 循环 mPaths 将每一块 Tile 中可用的位置添加 mNewPaths 中
            Tile tile;
            for (int i = 0; i < mPaths.Count; i++)
            {
                tile = mTiles[CalcIndex(mPaths[i].With, mPaths[i].Height)];

                // 添加边和上下左右四个方向
                AppendPoint(mNewPaths, mPaths[i].With, mPaths[i].Height + 1, tile, rootTile);
                AppendPoint(mNewPaths, mPaths[i].With, mPaths[i].Height - 1, tile, rootTile);
                AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height, tile, rootTile);
                AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height, tile, rootTile);

                if (AllDirection)
                {
                    // 增加左上右上左下右下
                    AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height + 1, tile, rootTile);
                    AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height - 1, tile, rootTile);
                    AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height + 1, tile, rootTile);
                    AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height - 1, tile, rootTile);
                } 
            }

            mPaths.Clear();
            // 如果还有新的邻居, 加进 mPaths 中继续搜索
            if (mNewPaths.Count > 0)
                mPaths.AddRange(mNewPaths);
        }
    }

    /// <summary>
    /// 往 path 中添加一个点, Check 下是否可用
    /// 如果可用, 设置父节点
    /// </summary>
    /// <param name="paths">缓冲列表</param>
    /// <param name="with">宽索引位置</param>
    /// <param name="height">高索引位置</param>
    /// <param name="parent">如果点可用, 设置该点 Parent</param>
    /// <param name="root">如果遇见该点 Root, 则不 Set Parent</param>
    protected void AppendPoint( List<PathPoint> paths, int with, 
        int height, 
        Tile parent, 
        Tile root,
        bool isCheckObstacle = true )
    {
        // Cells outside the grid are ignored before any index is computed.
        if (with < 0 || with >= TileWith ||
           height < 0 || height >= TileHeight)
            return;

        int index = CalcIndex(with, height);
        // && binds tighter than ||, so isCheckObstacle gates only the occupancy test.
        // Already-visited tiles and the root are always rejected.
        if (isCheckObstacle && mTiles[index].Occupied != 0 || 
            mTiles[index].Parent != null || 
            mTiles[index] == root)
            return;

        mTiles[index].Parent = parent;
        paths.Add( new PathPoint( with, height ) );
    }

    /// <summary>
    /// 往 Path 添加一个障碍物
    /// </summary>
    /// <param name="go"></param>
    public void PlaceGameObjectToTile( GameObject go )
    {
        SetGameObjectToTile(go, true);
    }

    /// <summary>
    /// 拿出 Path 的一个障碍物
    /// </summary>
    /// <param name="go"></param>
    public void TakeOutGameObjectToTile(GameObject go)
    {
        SetGameObjectToTile(go, false);
    }

    /// <summary>
    /// 计算一个世界坐标处于第几号格子
    /// </summary>
    /// <param name="worldPosition">世界坐标</param>
    /// <returns>格子坐标从 0 开始</returns>
    public int CalcWithIndex( Vector3 worldPosition )
    {
        // Offsets are floored rather than truncated, because a cast to int would round toward
        // zero. With 5 m tiles, a relative x of -2 gives -0.4, and -Ceil(0.4) = -1; a relative x
        // of 7 gives 1.4, which becomes 1.
        Vector3 newWorldPosition = ( worldPosition - mStartPoint );
        float offset = newWorldPosition.x / mTileSizeInMeter.x;
        return offset >= 0f ? (int)offset : -Mathf.CeilToInt(-offset);
    }
    public int CalcWithIndex(float worldPositionX)
    {
        float newWorldPositionX = (worldPositionX - mStartPoint.x);
        float offset = newWorldPositionX / mTileSizeInMeter.x;
        return offset >= 0f ? (int)offset : -Mathf.CeilToInt(-offset);
    }

    /// <summary>
    /// 计算一个世界坐标处于第几行格子
    /// </summary>
    /// <param name="worldPosition">世界坐标</param>
    /// <returns>格子坐标从 0 开始</returns>
    public int CalcHeightIndex( Vector3 worldPosition )
    {
        Vector3 newWorldPosition = (worldPosition - mStartPoint);
        float offset = newWorldPosition.z / mTileSizeInMeter.z;
        return offset >= 0 ? (int)offset : -Mathf.CeilToInt(-offset);
    }
    public int CalcHeightIndex(float worldPositionZ)
    {
        float newWorldPositionZ = (worldPositionZ - mStartPoint.z);
        float offset = newWorldPositionZ / mTileSizeInMeter.z;
        return offset >= 0 ? (int)offset : -Mathf.CeilToInt(-offset);
    }

    public int CalcIndex(int w, int h)
    {
        // No range check is made: column TileWith of row h gives the same index as column 0 of row
        // h+1.
        return w + h * TileWith;
    }

    public int CalcIndex( Vector3 worldPosition )
    {
        return CalcIndex(CalcWithIndex(worldPosition), CalcHeightIndex(worldPosition));
    }

    /// <summary>
    /// 寻找一块区域到达另一块区域的最小路径
    /// 根据一系列 Tile 返回这些 Tile 中的 Position + OffsetX 和 OffsetZ
    /// 且合并共线部分
    /// </summary>
    /// <param name="startPoint"></param>
    /// <param name="endPoint"></param>
    /// <returns></returns>
    public List<PathStep> FindPathStep( PathPoint startPoint, 
        PathPoint endPoint )
    {
        List<PathStep> steps = new List<PathStep>();
        List<PathStep> results = new List<PathStep>();

        // 当前区域寻找终点
        DiffusePath(startPoint.With, startPoint.Height);
        
        // An end tile outside the grid yields an empty list.
        if (endPoint.With < 0 || endPoint.With >= TileWith ||
           endPoint.Height < 0 || endPoint.Height >= TileHeight)
            return results;

        // 找到一条长路线
        Tile target = mTiles[CalcIndex(endPoint.With, endPoint.Height)];
        // The end tile's Parent is null when it is unreachable or occupied, or when it is the
        // start tile itself. In each of these cases no steps are built and the result is empty.
        while( target.Parent != null )
        {
            PathStep step = new PathStep();
            step.Current = target.Parent.TilePos;
            // Each step holds the tile moved from and the unit move to the next tile. Inserting at
            // the front puts the steps in order from start to end.
            step.Offset = target.TilePos - step.Current;
            // 插头往前查 : 其实也可以用 Add 往后查
            steps.Insert(0, step);
            target = target.Parent;
        }

        // 合并共线部分
        for (int i = 0; i < steps.Count; i++)
        {
            // Consecutive equal moves are merged. Moves of (1,0), (1,0), (0,1) from (0,0) become
            // (0,0)+(1,0)×2 and then (2,0)+(0,1)×1.
            if (results.Count != 0 && results[results.Count - 1].Offset == steps[i].Offset)
                results[results.Count - 1].OffsetTimes++;
            else
            {
                PathStep merged = new PathStep();
                merged.Current = steps[i].Current;
                merged.Offset = steps[i].Offset;
                results.Add(merged);
            }

            // 最后加上终点
            if (i == steps.Count - 1)
            {
                PathStep last = new PathStep();
                // On the last step the end tile is appended with a zero offset; in the example
                // above it is (2,1).
                last.Current = steps[i].Current + steps[i].Offset;
                last.Offset.With = 0;
                last.Offset.Height = 0;
                results.Add(last);
            }
        }

        return results;
    }

    public Vector3[] FindPath(Vector3 startPoint, Vector3 endPoint)
    {
        // World x and z are mapped to tile indices, and y is ignored.
        List<PathStep> steps = FindPathStep(new PathPoint(CalcWithIndex(startPoint.x), CalcHeightIndex(startPoint.z)),
            new PathPoint(CalcWithIndex(endPoint.x), CalcHeightIndex(endPoint.z)));

        // 输出
        Vector3[] results = new Vector3[steps.Count];
        for (int i = 0; i < results.Length; i++)
        {
            // Each merged step's start tile becomes a tile-centre waypoint. With 5 m tiles
            // starting at 0, tile (2,1) maps to (12.5, 0, 7.5). The tile size's y is 0, so halving
            // it leaves y at 0.
            Vector3 pos = new Vector3(mStartPoint.x + steps[i].Current.With * mTileSizeInMeter.x, 0,
                mStartPoint.z + steps[i].Current.Height * mTileSizeInMeter.z);
            pos += mTileSizeInMeter / 2;

            results[i] = pos;
        }

        return results;
    }

    /// <summary>
    /// 查找指定位置的可用格子
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <returns></returns>
    public Tile FindTile( Vector3 worldPosition )
    {
        // No range check is made; positions outside the map give indices computed as in CalcIndex.
        return mTiles[CalcIndex(worldPosition)];
    }
    public Tile FindTile(int w, int h)
    {
        return mTiles[CalcIndex(w, h)];
    }

    /// <summary>
    /// 取得当前场景中所有格子
    /// </summary>
    /// <returns></returns>
    public Tile[] GetTiles()
    {
        // Returns the internal array itself, so changes to its tiles affect later searches.
        return mTiles;
    }

    /// <summary>
    /// Floods outward ignoring obstacles. At the first ring that holds any free tile, it picks one
    /// of those tiles at random and returns that tile's centre. The designated tile is never tested
    /// itself, so even a free one returns a neighbour. The input point is returned unchanged when
    /// it lies outside the grid or no free tile is found.
    /// </summary>
    public Vector3 FindNearestPoint(Vector3 designatedPoint)
    {
        Vector3 resPos = designatedPoint;
        PathPoint currentP = new PathPoint(CalcWithIndex(designatedPoint), CalcHeightIndex(designatedPoint));
        mPaths.Clear();

        // 清理父指向
        foreach (Tile tile in mTiles)
            tile.Parent = null;

        if (currentP.With < 0 || currentP.With >= TileWith ||
           currentP.Height < 0 || currentP.Height >= TileHeight)
            return resPos;

        int index = CalcIndex(currentP.With, currentP.Height);
        Tile rootTile = mTiles[index];

        // 添加待对比的数据
        mPaths.Add(new PathPoint(currentP.With, currentP.Height));
        while (mPaths.Count != 0)
        {
            mNewPaths.Clear();

            // 循环 mPaths 将每一块 Tile 中可用的位置添加 mNewPaths 中
            Tile tile;
            for (int i = 0; i < mPaths.Count; i++)
            {
                tile = mTiles[CalcIndex(mPaths[i].With, mPaths[i].Height)];

                // 添加边和上下左右四个方向
                AppendPoint(mNewPaths, mPaths[i].With, mPaths[i].Height + 1, tile, rootTile, false);
                AppendPoint(mNewPaths, mPaths[i].With, mPaths[i].Height - 1, tile, rootTile, false);
                AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height, tile, rootTile, false);
                AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height, tile, rootTile, false);

                if (AllDirection)
                {
                    // 增加左上右上左下右下
                    AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height + 1, tile, rootTile, false);
                    AppendPoint(mNewPaths, mPaths[i].With - 1, mPaths[i].Height - 1, tile, rootTile, false);
                    AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height + 1, tile, rootTile, false);
                    AppendPoint(mNewPaths, mPaths[i].With + 1, mPaths[i].Height - 1, tile, rootTile, false);
                }
            }

            mPaths.Clear();
            // 如果还有新的邻居, 加进 mPaths 中继续搜索
            if (mNewPaths.Count > 0)
            {
                // 丢弃所有障碍
                for (int i = 0; i < mNewPaths.Count; i++)
                {
                    index = CalcIndex(mNewPaths[i].With, mNewPaths[i].Height);
                    if (mTiles[index].Occupied == 0)
                        mPaths.Add(mNewPaths[i]);
                }
                
                // 剩余的空位中随机抽一个
                if (mPaths.Count > 0)
                {
                    PathPoint randomP = mPaths[Random.Range(0, mPaths.Count)];
                    // Converts the chosen tile to its world-space centre.
                    resPos = new Vector3(randomP.With * mTileSizeInMeter.x, 0, randomP.Height * mTileSizeInMeter.z);
                    resPos += mTileSizeInMeter / 2 + mStartPoint;
                    break;
                }
                // When a ring holds only occupied tiles, the whole ring becomes the next frontier
                // so the search can pass through obstacles.
                mPaths.AddRange(mNewPaths);
            }
        }

        return resPos;
    }

    /// <summary>
    /// 取得所有空闲格子的中心位置
    /// </summary>
    /// <returns></returns>
    public List<Vector3> FindFreeTiles()
    {
        // Collects the centre of every tile with an Occupied count of zero, row by row in index
        // order.
        List<Vector3> freeTiles = new List<Vector3>();
        for (int i = 0; i < mTiles.Length; i++)
        {
            if (mTiles[i].Occupied == 0)
                freeTiles.Add(mTiles[i].PosInWorld + TileSize / 2);
        }
        return freeTiles;
    }
}
