/*
 * Shows megaphone messages as items laid out in a UIGrid. Before adding a new item, it asks the
 * oldest shown item to close whenever two or more are showing. Item objects come from a
 * GameObjectPool set up in Init, which runs its body once and is called lazily by ShowMessage.
 * When an item reports OnFinish, FinishHandler drops it from items, hands it back to the pool,
 * re-lays the grid and shows the next queued message if any.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using System;

/// <summary>
/// 喇叭系统
/// </summary>
public class SystemMegaphone : UI.Hud 
{
	public UIGrid container;
	
	public UISprite background;
	
	public MegaphoneContentItemRenerer orgItem;
	
	public GameObject itemRoot;
	
	private int curId = 0;
	
	private int displayCount = 0;
	
	public Queue<MegaphoneContent> messageQueue = new Queue<MegaphoneContent>();
	
	private float moveSpeed = 300;
	
	private List<MegaphoneContentItemRenerer> items = new List<MegaphoneContentItemRenerer>();
	
	private GameObjectPool pools = new GameObjectPool();
	
	private bool init = false;
	
	public void Init()
	{
		if(!init)
		{
			init = true;
			gameObject.SetActive(false);
			displayCount = 0;
			
			pools.Initialize(orgItem.gameObject, itemRoot);
			
			messageQueue.Clear();
		}
	}

	public void ShowMessage(string userName, string message)
	{
		Init();
		messageQueue.Enqueue(new MegaphoneContent(userName, message));
		if(!gameObject.activeSelf)
			Show();
	
		EnqueueDisplayQueue();
	}
	
	void Show()
	{
		gameObject.SetActive(true);
	}
	
	void Hide()
	{
		gameObject.SetActive(false);
	}
	
	void EnqueueDisplayQueue()
	{
		//当前超过某个长度，就移除移动最多的那条，新的消息直接进
		if(items.Count >= 2)
		{
			MegaphoneContentItemRenerer item = items[0];
			item.OnCloseHandler();
		}
		
		ShowItem();
	}
	
	void ShowItem()
	{
		if(messageQueue.Count > 0)
		{
			MegaphoneContent data = messageQueue.Dequeue();
			
			GameObject go = pools.AddChild(container.gameObject);
			go.SetActive(true);
			MegaphoneContentItemRenerer item = go.GetComponent<MegaphoneContentItemRenerer>();
			item.OnFinish = FinishHandler;
			
			item.SetData(data);
			
			items.Add(item);
			
			container.repositionNow = true;
			container.Reposition();
		}
	}
	
	void FinishHandler(MegaphoneContentItemRenerer item)
	{
		//是否在列表里
		if(items.Contains(item))
		{
			items.Remove(item);
		}
		
		pools.Release(item.gameObject);
		
		container.repositionNow = true;
		container.Reposition();
		
		displayCount--;
		
		//有存在的继续弹出，其他人有弹的请求
		if(messageQueue.Count > 0)
		{
			EnqueueDisplayQueue();
		}		
	}
}
