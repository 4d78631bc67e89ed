/*
 * Scrolls system announcements across a banner one after another. ShowMessage queues text in
 * messageQueue, and a new SystemAnnouncementItem starts only when no spawned item is still
 * entering. Each item reports back through two callbacks. onMoveIn spawns the next queued message,
 * and onMoveOut destroys the item at the front of displayQueue, hiding the banner once none
 * remain. displayCount counts spawned items that have fully entered and not yet left, so comparing
 * it with displayQueue.Count tells whether one is still entering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class SystemAnnouncement : UI.Hud {
	
	public GameObject container;
	
	public UISprite background;
	public SystemAnnouncementItem orgItem;
	
	private int curId = 0;
	private int displayCount = 0;
	public Queue<KeyValuePair<long, SystemAnnouncementItem>> displayQueue = new Queue<KeyValuePair<long, SystemAnnouncementItem>>();
	public Queue<KeyValuePair<long, string>> messageQueue = new Queue<KeyValuePair<long, string>>();
	
	private float moveSpeed = 200;
	
	public void Init()
	{
		gameObject.SetActive(false);
		displayCount = 0;
		
		foreach(var item in displayQueue)
			Destroy(item.Value.gameObject);
		
		displayQueue.Clear();
		messageQueue.Clear();
	}

	public void ShowMessage(string message)
	{
		messageQueue.Enqueue(new KeyValuePair<long, string>(curId++, message));
		if(!gameObject.activeSelf)
			Show();
		
		// Equal counts mean no item is mid-entry. For example, one item still entering gives Count
		// 1 and displayCount 0, so this message waits until OnMessageMoveIn spawns it.
		if(displayQueue.Count == displayCount)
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
		if(messageQueue.Count > 0)
		{
			KeyValuePair<long, string> data = messageQueue.Dequeue();
			
			GameObject go = NGUITools.AddChild(container, orgItem.gameObject);
			go.SetActive(true);
			SystemAnnouncementItem item = go.GetComponent<SystemAnnouncementItem>();
			item.Display(data.Key, data.Value, (int)background.width, moveSpeed);
			item.onMoveIn = OnMessageMoveIn;
			item.onMoveOut = OnMessageMoveOut;
			
			displayQueue.Enqueue(new KeyValuePair<long, SystemAnnouncementItem>(
				data.Key, 
				item
				));
		}
	}
	
	void DequeueDisplayQueue()
	{
		if(displayQueue.Count > 0)
		{
			var data = displayQueue.Dequeue();
			SystemAnnouncementItem item = data.Value;
			item.Release();
			
		}
		
		if(displayQueue.Count == 0)
		{
			Hide();
		}
	}
	
	void OnMessageMoveIn(long id)
	{
		EnqueueDisplayQueue();
		
		displayCount++;
	}
	
	void OnMessageMoveOut(long id)
	{
		DequeueDisplayQueue();
		
		displayCount--;
	}
}
