/*
 * Keeps kingdom data for the 3×3 kingdoms around the camera center, using exactly nine pooled
 * nodes. Each UpdateCenter moves nodes that are still wanted to the front of the used list and
 * queues requests for missing kingdoms. End then evicts the untouched nodes from the back and
 * fills the requests from the freed nodes. Viewport changes are forwarded to every held kingdom on
 * the next CullAndShow.
 */
using UnityEngine;

public class KingdomAgent
{
	class KingdomNode : LinkedList.Node
	{
		public KingdomData m_Kingdom = new KingdomData();
		public KingdomNode()
		{
		}
	}

	class KingdomRequest : LinkedList.Node
	{
		public int KingdomX;
		public int KingdomY;

		public KingdomRequest()
		{
		}
	}

	private LinkedList m_FreeNodeList = new LinkedList();
	private int m_UsedNodeCount = 0;
	private LinkedList m_UsedNodeList = new LinkedList();
	private int m_HitCount = 0;

	private LinkedList m_RequestList = new LinkedList();

	// RequestPool
	private ObjectPool<KingdomRequest> m_RequestPool = new ObjectPool<KingdomRequest>();
	private Rect m_Viewport;
	private bool m_ViewportChanged;
	private DynamicMapData m_MapData;
	// caution m_MapData;
	public KingdomAgent(DynamicMapData mapData)
	{
		m_MapData = mapData;

		// Nine nodes, one per cell of the 3×3 neighborhood. Used plus free always totals nine.
		for (int i = 0; i < 9; i++)
		{
			KingdomNode node = new KingdomNode();
			m_FreeNodeList.PushBack(node);
		}
	}

	public void UpdateCenter(WorldCoordinate center)
	{
		// load 9 grids per update
		WorldCoordinate kingdomCoords = m_MapData.CalculateKingdomCoordinate(center);

		int centerKingdomX = kingdomCoords.X;
		int centerKindomY = kingdomCoords.Y;

		WorldCoordinate centerConords  = new WorldCoordinate(centerKingdomX, centerKindomY);
		WorldCoordinate leftConords    = new WorldCoordinate(centerKingdomX - 1, centerKindomY) ;
		WorldCoordinate rightConords   = new WorldCoordinate(centerKingdomX + 1, centerKindomY);
		WorldCoordinate topConords     = new WorldCoordinate(centerKingdomX, centerKindomY - 1);
		WorldCoordinate botConords     = new WorldCoordinate(centerKingdomX, centerKindomY + 1);
		WorldCoordinate leftTopConords = new WorldCoordinate(centerKingdomX - 1, centerKindomY - 1);
		WorldCoordinate leftBotConords = new WorldCoordinate(centerKingdomX - 1, centerKindomY + 1);
		WorldCoordinate rightTopConords = new WorldCoordinate(centerKingdomX + 1, centerKindomY - 1);
		WorldCoordinate rightBotConords = new WorldCoordinate(centerKingdomX + 1, centerKindomY + 1);
		Begin();
		SortOrRequest(centerConords);
		SortOrRequest(leftConords);
		SortOrRequest(rightConords);
		SortOrRequest(topConords);
		SortOrRequest(botConords);
		SortOrRequest(leftTopConords);
		SortOrRequest(leftBotConords);
		SortOrRequest(rightTopConords);
		SortOrRequest(rightBotConords);
		End();
	}

	// caution m_MapData;
	public void DrawBlockBorders(Color color)
	{
		for (LinkedList.Node n = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); n != end; n = n.m_Next)
		{
			KingdomNode kNode = n as KingdomNode;
			var kingdom = kNode.m_Kingdom;
			kingdom.DrawBlockBorders(color);
		}
	}

	private void Begin()
	{
		m_HitCount = 0;
	}

	/// <summary>
	/// Hit nodes were moved to the front, so the back holds the nodes not wanted this round.
	/// Popping until used equals hits frees exactly those. With 6 hits and 3 misses, 3 old nodes
	/// are freed and reused for the 3 requests, so the free list never runs out.
	/// </summary>
	private void End()
	{
		// 释放
		while (m_UsedNodeCount > m_HitCount)
		{
			var kNode = m_UsedNodeList.PopBack() as KingdomNode; // 删除最没有用的节点
			kNode.m_Kingdom.Dispose();
			m_FreeNodeList.PushBack(kNode); // 放入可重用链表
			--m_UsedNodeCount;
		}

		while (!m_RequestList.IsEmpty())
		{
			var request = m_RequestList.PopFront() as KingdomRequest; // 读取当前请求
			var kNode = m_FreeNodeList.PopFront() as KingdomNode; // +请空闲（需创建）的数据
			kNode.m_Kingdom.Reset(request.KingdomX, request.KingdomY, m_MapData); // ++请求创建
			m_UsedNodeList.PushFront(kNode);
			++m_UsedNodeCount;
			m_RequestPool.Release(request);
		}
	}

	/// <summary>
	/// A held kingdom is moved to the front and counted as a hit. A missing one gets a pooled
	/// request, which End fills.
	/// </summary>
	private void SortOrRequest(WorldCoordinate kingdomCoords) // 中间部分
	{
		var node = GetKingdomNodeAt(kingdomCoords);
		if (node != null)
		{
			m_UsedNodeList.Remove(node); // remove from list
			m_UsedNodeList.PushFront(node);
			++m_HitCount;
		}
		else
		{
			var request = m_RequestPool.Allocate(); // 请求内容
			request.KingdomX = kingdomCoords.X;
			request.KingdomY = kingdomCoords.Y;
			m_RequestList.PushBack(request);
		}
	}

	private KingdomNode GetKingdomNodeAt(WorldCoordinate kingdomCoords)
	{
		int x = kingdomCoords.X;
		int y = kingdomCoords.Y;

		for (LinkedList.Node n = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); n != end; n = n.m_Next)
		{
			KingdomNode kNode = n as KingdomNode;
			if ((kNode.m_Kingdom.KingdomX == x) && (kNode.m_Kingdom.KingdomY == y))
				return kNode;
		}
		return null;
	}

	public void UpdateViewport(Rect viewport)
	{
		m_Viewport = viewport;
		m_ViewportChanged = true;
	}

	/// <summary>
	/// Does nothing until UpdateViewport has been called since the last cull; then every held
	/// kingdom is culled once.
	/// </summary>
	public void CullAndShow(Transform transform)
	{
		if (m_ViewportChanged)
		{
			for (LinkedList.Node n = m_UsedNodeList.GetFirst(), end = m_UsedNodeList.GetEnd(); n != end; n = n.m_Next)
			{
				KingdomNode kNode = n as KingdomNode;
				kNode.m_Kingdom.CullAndShow(m_Viewport, transform);
			}
			m_ViewportChanged = false;
		}
	}

	/// <summary>
	/// Every node returns to the free list and every pending request to the pool, so a later
	/// UpdateCenter starts with all nine free.
	/// </summary>
	public void Dispose()
	{
		while (!m_UsedNodeList.IsEmpty())
		{
			KingdomNode kNode = m_UsedNodeList.PopFront() as KingdomNode;
			kNode.m_Kingdom.Dispose();
			m_FreeNodeList.PushBack(kNode);
		}

		while (!m_RequestList.IsEmpty())
		{
			var request = m_RequestList.PopFront() as KingdomRequest;
			m_RequestPool.Release(request);
		}

		m_UsedNodeCount = 0;
		m_HitCount = 0;
	}
}
