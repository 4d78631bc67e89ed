/*
 * Measures frame rate by counting frames between real-time checkpoints more than one second apart.
 * It keeps the last ten samples in a queue and publishes their mean as CurrentFPS.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FramerateSampler : MonoBehaviour {
	private const int _recordCount = 10;
	private static FramerateSampler _instance;
	private float _lastInterval;
	private int _frames;
	private float _fps;
	private float _updateInterval = 1.0f;
	/// <summary>
	/// Holds at most _recordCount samples. The extra slot of capacity covers the moment after an
	/// enqueue and before the oldest sample is dequeued.
	/// </summary>
	private Queue<float> _recordQueue = new Queue<float>(_recordCount + 1);

	public bool needFake = false;
	public static FramerateSampler Instance {
		get {
			if(null == _instance) {
				_instance = FindObjectOfType<FramerateSampler>() as FramerateSampler;
				if(null == _instance) {
					throw new ArgumentException("FramerateSampler hasn't been created yet.");
				}
			}

			return _instance;
		}
	}

	private float _currentFPS = 0;
	public float CurrentFPS {
		get {
			if (needFake)
				return 2;
			else
				return _currentFPS;
		}
	}

	public void Startup() {
		
	}

	// Update is called once per frame
	void Update () {
		++_frames;

		float timeNow = Time.realtimeSinceStartup;
		if(timeNow > _lastInterval + _updateInterval) {
			// Example: 30 frames counted over 1.05 real seconds gives about 28.6 fps. Unscaled
			// real time is used, so pausing or slowing game time does not change the sample.
			_fps = _frames / (timeNow - _lastInterval);
			_frames = 0;
			_lastInterval = timeNow;
			_recordQueue.Enqueue(_fps);
			if(_recordQueue.Count > _recordCount) {
				_recordQueue.Dequeue();
			}

			_currentFPS = GetAverageFPS();
		}
	}

	private float GetAverageFPS() {
		float average = 0;
		foreach(float fps in _recordQueue) {
			average += fps;
		}
		return average / _recordQueue.Count;
	}
}
