/*
 * Tracks which map blocks around a viewed position are held, and tells the server which blocks the
 * client enters and leaves. UpdateCenter maps the center and its eight neighbours to tile
 * coordinates. Begin drops stale requests, SortOrRequest moves held blocks to the front and counts
 * hits or queues ENTER requests, and End evicts unhit blocks from the back as LEAVE requests.
 * GenerateRequest turns the queue into new loading blocks and a leave/enter/city_id post, and the
 * reply ends loading on every held block. Nodes and requests are recycled through the two pools.
 */
using UnityEngine;

public class BlockAgent
{
    /// <summary>
    /// Raised by OnKingdomLoaded after each enter-block reply, whether or not it succeeded.
    /// </summary>
    public System.Action OnEnterKingdomBlock;
    /// <summary>
    /// Raised in End just before a non-empty request batch is sent.
    /// </summary>
    public System.Action OnRequestKingdomBlock;
    
    enum RequestType
    {
        LEAVE = 0,
        ENTER,
    }

    private class BlockRequest : LinkedList.Node
    {
        public Coordinate KXY;
        public RequestType Type;
    }

    private class BlockNode : LinkedList.Node
    {
        public BlockData m_Block = new BlockData();
    }

    
    /// <summary>
    /// Held blocks in recent-use order, front first. Lookups and hits push a block to the front,
    /// and End evicts from the back.
    /// </summary>
    LinkedList m_UsedNodeList = new LinkedList();
    /// <summary>
    /// Incremented per ENTER block created in GenerateRequest and decremented per eviction in End.
    /// </summary>
    int m_UsedNodeCount = 0;
    
    LinkedList m_RequestList = new LinkedList();
    /// <summary>
    /// Counts the center points that fell in an already-held block during the current pass, not
    /// distinct blocks. Begin resets it to zero.
    /// </summary>
    int m_HitCount = 0;

    ObjectPool<BlockRequest> m_RequestPool = new ObjectPool<BlockRequest>();
    ObjectPool<BlockNode> m_NodePool = new ObjectPool<BlockNode>();

    HubPort m_HubPort;
    DynamicMapData m_MapData;

    public BlockAgent(DynamicMapData mapData)
    {
        m_MapData = mapData;
    }

    /// <summary>
    /// Looks up the port again on every send. Nothing is sent if no port is found or its action is
    /// empty.
    /// </summary>
    void SendLoadEnterKingdomBlock(System.Collections.Hashtable postData = null, System.Action<bool, object> callback = null, bool autoRetry = true, bool useStack = false)
    {
        m_HubPort = MessageHub.inst.GetPortByAction("Map:enterKingdomBlock");
        if (null != m_HubPort && !string.IsNullOrEmpty(m_HubPort.Action))
        {
            m_HubPort.SendLoader(postData, callback, autoRetry, useStack);
        }
    }

    /// <summary>
    /// Releases every held block. When leave is true, it posts all of those blocks as leave entries
    /// alongside an empty enter list. The callback is null, so OnEnterKingdomBlock is not raised.
    /// Queued requests are released without being sent.
    /// </summary>
    public void Dispose(bool leave = true)
    {
        m_HubPort = null;
        m_UsedNodeCount = 0;
        m_HitCount = 0;
        
        System.Collections.ArrayList leaveReqeustList = new System.Collections.ArrayList();
        System.Collections.ArrayList enterReqeustList = new System.Collections.ArrayList();
        //回收正在处理过的Blocks, 同时加入 leave 列表向服务器注销
        while (!m_UsedNodeList.IsEmpty())
        {
            BlockNode node = m_UsedNodeList.PopBack() as BlockNode;
            System.Collections.ArrayList parameter = GenerateBlockParameter(node.m_Block.Origin);
            leaveReqeustList.Add(parameter);
            node.m_Block.Dispose();
            m_NodePool.Release(node);
        }
        
        if (leave)
        {
            //向服务器注销
            System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData["leave"] = leaveReqeustList;
            postData["enter"] = enterReqeustList;
            postData["city_id"] = PlayerData.inst.cityId;
            SendLoadEnterKingdomBlock(postData, null, true, true);
        }



        while (!m_RequestList.IsEmpty())
        {
            BlockRequest req = m_RequestList.PopFront() as BlockRequest;
            m_RequestPool.Release(req);
        }
    }

    /// <summary>
    /// Hits are pushed to the front one after another, so after the nine calls every hit block sits
    /// ahead of the unhit ones. End relies on this ordering when it pops from the back.
    /// </summary>
    public void UpdateCenter(WorldCoordinate worldCoords)
    {
        //计算中心 和 "米"字方位的周围8个点的坐标，相对于"熟肉"而言，这等价于认有8个区块走进各自中心的空间坐标
        Vector3 BottomLeft = new Vector3();
        Vector3 Bottom = new Vector3();
        Vector3 BottomRight = new Vector3();
        Vector3 Right = new Vector3();
        Vector3 TopRight = new Vector3();
        Vector3 Top = new Vector3();
        Vector3 TopLeft = new Vector3();
        Vector3 Left = new Vector3();
        Vector3 Middle = new Vector3();
        GetCenters(worldCoords, ref BottomLeft, ref Bottom, ref BottomRight, ref Right, ref TopRight,
            ref Top, ref TopLeft, ref Left, ref Middle);

        Begin();
        SortOrRequest(Middle);
        
        SortOrRequest(Left);
        SortOrRequest(Right);
        SortOrRequest(Top);
        SortOrRequest(Bottom);
        
        SortOrRequest(BottomLeft);
        SortOrRequest(BottomRight);
        SortOrRequest(TopRight);
        SortOrRequest(TopLeft);
        End();
    }

    //计算中心 和 "米"字方位的周围8个点的坐标，相对于"熟肉"而言，这等价于认有8个区块走进各自中心的空间坐标
    void GetCenters(WorldCoordinate worldCoords, ref Vector3 BottomLeft, ref Vector3 Bottom, ref Vector3 BottomRight,
        ref Vector3 Right, ref Vector3 TopRight, ref Vector3 Top, ref Vector3 TopLeft, ref Vector3 Left, ref Vector3 Middle)
    {
        Vector3 pixelPosition = m_MapData.ConvertWorldCoordinateToPixelPosition(worldCoords);
        float x = pixelPosition.x;
        float y = pixelPosition.y;
        // Neighbours lie one block size away on each axis. For example, with PixelsPerBlock
        // (256,128) and center (1000,500), TopLeft is (744,628) and Right is (1256,500).
        float left = x - m_MapData.PixelsPerBlock.x;
        float right = x + m_MapData.PixelsPerBlock.x;
        float up = y + m_MapData.PixelsPerBlock.y;
        float bottom = y - m_MapData.PixelsPerBlock.y;

        BottomLeft.Set(left, bottom, 0);
        BottomRight.Set(right, bottom, 0);
        TopRight.Set(right, up, 0);
        TopLeft.Set(left, up, 0);
        Left.Set(left, y, 0);
        Right.Set(right, y, 0);
        Top.Set(x, up, 0);
        Bottom.Set(x, bottom, 0);
        Middle.Set(x, y, 0);
    }


    void Begin()
    {
        // Any request still queued from an earlier pass is logged as a warning and discarded
        // rather than sent.
        while (!m_RequestList.IsEmpty())
        {
            BlockRequest req = m_RequestList.PopFront() as BlockRequest;
            D.warn("[BlockAgent]Begin: KXY = " + req.KXY + ", Type = " + req.Type);
            m_RequestPool.Release(req);
        }
        m_HitCount = 0;
    }
    
    /// <summary>
    /// Checks the same nine points as UpdateCenter but changes no state. Returns true if any point
    /// lies in an active kingdom and in no held block. Every NeedRequest call runs, because |= does
    /// not short-circuit.
    /// </summary>
    public bool NeedRequestEnterKingdom(WorldCoordinate worldCoords)
    {
        //计算中心 和 "米"字方位的周围8个点的坐标，相对于"熟肉"而言，这等价于认有8个区块走进各自中心的空间坐标
        Vector3 BottomLeft = new Vector3();
        Vector3 Bottom = new Vector3();
        Vector3 BottomRight = new Vector3();
        Vector3 Right = new Vector3();
        Vector3 TopRight = new Vector3();
        Vector3 Top = new Vector3();
        Vector3 TopLeft = new Vector3();
        Vector3 Left = new Vector3();
        Vector3 Middle = new Vector3();
        GetCenters(worldCoords, ref BottomLeft, ref Bottom, ref BottomRight, ref Right, ref TopRight,
            ref Top, ref TopLeft, ref Left, ref Middle);
        
        bool needsRequest = false;
        needsRequest |= NeedRequest(Middle);
        needsRequest |= NeedRequest(Left);
        needsRequest |= NeedRequest(Right);
        needsRequest |= NeedRequest(Top);
        needsRequest |= NeedRequest(Bottom);
        needsRequest |= NeedRequest(BottomLeft);
        needsRequest |= NeedRequest(BottomRight);
        needsRequest |= NeedRequest(TopRight);
        needsRequest |= NeedRequest(TopLeft);
        return needsRequest;
    }

    bool NeedRequest(Vector3 pixelPosition)
    {
        Coordinate location = m_MapData.ConvertPixelPositionToTileKXY(pixelPosition);
        // Points in inactive kingdoms never count as needing a request.
        if(m_MapData.IsKingdomActive(location.K))
        {
            return !HitPoint(location);
        }

        return false;
    }

    bool HitPoint(Coordinate KXY)
    {
        BlockNode node = GetBlockNodeAt(KXY);
        if (null == node)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    void SortOrRequest(Vector3 pixelPosition)
    {
        Coordinate location = m_MapData.ConvertPixelPositionToTileKXY(pixelPosition);
        SortOrRequest(location);
    }

    void SortOrRequest(Coordinate KXY)
    {
        // Kingdom ids are 1-based. Points whose kingdom falls outside 1..KingdomCount are ignored,
        // so they neither count as hits nor queue a request.
        if(1 <= KXY.K && KXY.K <= m_MapData.KingdomCount)
        {
            BlockNode node = GetBlockNodeAt(KXY);
            if (null != node)
            {
                m_UsedNodeList.Remove(node);
                m_UsedNodeList.PushFront(node);
                m_HitCount ++;
            }
            else if (m_MapData.IsKingdomActive(KXY.K))
            {
                BlockRequest req = m_RequestPool.Allocate();
                req.KXY = KXY;
                req.Type = RequestType.ENTER;
                m_RequestList.PushBack(req);
            }
        }
    }

    void End()
    {
        // New ENTER blocks are not counted yet, because GenerateRequest adds them later. For
        // example, with 9 held blocks and 6 hits, the 3 back blocks become LEAVE requests. If the
        // hit count reaches or exceeds the held count, nothing is evicted.
        while (m_UsedNodeCount > m_HitCount)
        {
            BlockNode node = m_UsedNodeList.PopBack() as BlockNode;
            BlockRequest req = m_RequestPool.Allocate();
            req.KXY = node.m_Block.Origin;
            req.Type = RequestType.LEAVE;
            m_RequestList.PushBack(req);
            node.m_Block.Dispose();
            m_NodePool.Release(node);
            m_UsedNodeCount --;
        }
        
        if (!m_RequestList.IsEmpty())
        {
            if(OnRequestKingdomBlock != null)
            {
                OnRequestKingdomBlock();
            }
            // GenerateRequest runs before the send, so the entered blocks are already in the used
            // list, in loading state, by the time the reply arrives.
            SendLoadEnterKingdomBlock(GenerateRequest(), OnKingdomLoaded, true, true);
        }
    }

    void OnKingdomLoaded(bool ret, object data)
    {
        // Calls EndLoading on every held block, including ones that were already loaded. It does
        // this even when ret is false.
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            blockNode.m_Block.EndLoading();
        }
        if(OnEnterKingdomBlock != null)
        {
            OnEnterKingdomBlock();
        }
    }
    
    public void UpdateViewport(Rect viewport)
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            blockNode.m_Block.UpdateViewport(viewport);
        }
    }
    
    public void CullAndShow(Transform transform)
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            blockNode.m_Block.CullAndShow(transform);
        }
    }

    /// <summary>
    /// True for an empty list. Otherwise true only when no held block is still loading.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
            {
                BlockNode blockNode = node as BlockNode;
                if (!blockNode.m_Block.IsLoaded)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void UpdateUI()
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            blockNode.m_Block.UpdateUI();
        }
    }
    
    BlockNode GetBlockNodeAt(Coordinate location)
    {
        return GetBlockNodeAt(location.K, location.X, location.Y);
    }
    
    /// <summary>
    /// Searches linearly from the front, so the most recently used block containing the point is
    /// returned.
    /// </summary>
    BlockNode GetBlockNodeAt(int k, int x, int y)
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            if (blockNode.m_Block.ContainsPoint(k, x, y))
                return blockNode;
        }
        
        return null;
    }
    
    BlockNode GetBlockNodeByID(int kingdomID, int blockID)
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            BlockData data = blockNode.m_Block;
            if (data.KingdomID == kingdomID && data.BlockID == blockID)
                return blockNode;
        }
        
        return null;
    }
    
    public BlockData GetBlockAt(Coordinate location)
    {
        BlockNode blockNode = GetBlockNodeAt(location);
        return null == blockNode ? null : blockNode.m_Block;
    }
    public BlockData GetBlockAt(int k, int x, int y)
    {
        BlockNode blockNode = GetBlockNodeAt(k, x, y);
        return null == blockNode ? null : blockNode.m_Block;
    }
    
    /// <summary>
    /// Matches BlockID alone, ignoring the kingdom. If two kingdoms share an id, the more recently
    /// used block wins.
    /// </summary>
    public BlockData GetBlockByID(int blockID)
    {
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode blockNode = node as BlockNode;
            BlockData data = blockNode.m_Block;
            if (data.BlockID == blockID)
                return data;
        }
        
        return null;
    }

    public void DrawBlockID()
    {
    }

    /// <summary>
    /// First moves the block holding location to the front. It then asks each held block of
    /// location's kingdom for a candidate and keeps the one with the smallest squared world
    /// distance to location. Returns null if there is none.
    /// </summary>
    public TileData GetSingleNearFarmOrSwamill(Coordinate location)
    {
        BlockNode blockNode = GetBlockNodeAt(location);
        if (blockNode != null)
        {
            m_UsedNodeList.Remove(blockNode);
            m_UsedNodeList.PushFront(blockNode);
        }

        WorldCoordinate wLoc = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData tData = null;
        float wDist = float.MaxValue;
        
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode bNode = node as BlockNode;
            BlockData bData = bNode.m_Block;
            //只建议请求当前城市所在王国的地块
            if (bData.KingdomID == location.K)
            {
                TileData td = bData.GetSingleNearFarmOrSwamill(location);
                if (td != null)
                {
                    WorldCoordinate wTile = m_MapData.ConvertTileKXYToWorldCoordinate(td.Location);
                    // Squared distance keeps the ordering without a square root. The strict <
                    // keeps the earlier, more recently used candidate on ties.
                    float dist = WorldCoordinate.DistanceSquared(wLoc, wTile);
                    if (dist < wDist)
                    {
                        tData = td;
                        wDist = dist;
                    }
                }
            }
        }

        return tData;
    }

    /// <summary>
    /// Same nearest-candidate search as GetSingleNearFarmOrSwamill, but asks each block for a
    /// monster tile.
    /// </summary>
    public TileData GetSingleNearMonster(Coordinate location)
    {
        BlockNode blockNode = GetBlockNodeAt(location);
        if (blockNode != null)
        {
            m_UsedNodeList.Remove(blockNode);
            m_UsedNodeList.PushFront(blockNode);
        }

        WorldCoordinate wLoc = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData tData = null;
        float wDist = float.MaxValue;
        
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode bNode = node as BlockNode;
            BlockData bData = bNode.m_Block;
            //只建议请求当前城市所在王国的地块
            if (bData.KingdomID == location.K)
            {
                TileData td = bData.GetSingleNearMonster(location);
                if (td != null)
                {
                    WorldCoordinate wTile = m_MapData.ConvertTileKXYToWorldCoordinate(td.Location);
                    float dist = WorldCoordinate.DistanceSquared(wLoc, wTile);
                    if (dist < wDist)
                    {
                        tData = td;
                        wDist = dist;
                    }
                }
            }
        }

        return tData;
    }

    /// <summary>
    /// Same nearest-candidate search, passing ignoreWonderArea through to each block's own lookup.
    /// </summary>
    public TileData GetNearEmptyTileForCity(Coordinate location, bool ignoreWonderArea)
    {
        BlockNode blockNode = GetBlockNodeAt(location);
        if (blockNode != null)
        {
            m_UsedNodeList.Remove(blockNode);
            m_UsedNodeList.PushFront(blockNode);
        }

        WorldCoordinate wLoc = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData tData = null;
        float wDist = float.MaxValue;
        
        for(LinkedList.Node node = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); node != end; node = node.m_Next)
        {
            BlockNode bNode = node as BlockNode;
            BlockData bData = bNode.m_Block;
            //只建议请求当前城市所在王国的地块
            if (bData.KingdomID == location.K)
            {
                TileData td = bData.GetNearEmptyTileForCity(location, ignoreWonderArea);
                if (td != null)
                {
                    WorldCoordinate wTile = m_MapData.ConvertTileKXYToWorldCoordinate(td.Location);
                    float dist = WorldCoordinate.DistanceSquared(wLoc, wTile);
                    if (dist < wDist)
                    {
                        tData = td;
                        wDist = dist;
                    }
                }
            }
        }

        return tData;
    }

    /// <summary>
    /// Drains the queue in order. Each ENTER request also takes a pooled block, resets it to that
    /// coordinate, starts its loading, and pushes it to the front while raising the count. LEAVE
    /// requests only add a parameter.
    /// </summary>
    System.Collections.Hashtable GenerateRequest()
    {
        System.Collections.Hashtable postData = new System.Collections.Hashtable();

        System.Collections.ArrayList leaveReqeustList = new System.Collections.ArrayList();
        System.Collections.ArrayList enterReqeustList = new System.Collections.ArrayList();

        while (!m_RequestList.IsEmpty())
        {
            BlockRequest request =  m_RequestList.PopFront() as BlockRequest;
            System.Collections.ArrayList parameter = GenerateBlockParameter(request.KXY);
            m_RequestPool.Release(request);
                
            if (RequestType.ENTER == request.Type)
            {
                //将新建的Block加入已使用队列
                BlockNode node = m_NodePool.Allocate();
                node.m_Block.Reset(request.KXY, m_MapData);
                node.m_Block.BeginLoading();
                m_UsedNodeList.PushFront(node);
                m_UsedNodeCount ++;
                enterReqeustList.Add(parameter);
            }
            else
            {
                leaveReqeustList.Add(parameter);
            }
        }

        postData["leave"] = leaveReqeustList;
        postData["enter"] = enterReqeustList;
        postData["city_id"] = PlayerData.inst.cityId;

        return postData;
    }

    /// <summary>
    /// Each entry is a two-item list of kingdom id then block id, with the block id computed from
    /// the tile X and Y.
    /// </summary>
    System.Collections.ArrayList GenerateBlockParameter(Coordinate location)
    {
        System.Collections.ArrayList requestList = new System.Collections.ArrayList();
        requestList.Add(location.K);
        int blockID = BlockData.CalculateBlockID(location.X, location.Y, m_MapData);
        requestList.Add(blockID);
        return requestList;
    }
}
