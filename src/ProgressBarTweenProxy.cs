/*
 * Animates a UIProgressBar toward a target value with a speed that rises every second. Each frame,
 * OnUpdateHandler adds direction × speeds[index] × BaseValue ÷ MaxSize × deltaTime to
 * CurrentValue. Each second event advances the index, which is capped at the last entry. Example:
 * BaseValue 1 and MaxSize 100 move 0.01 per second at first and 1.9 per second after twelve
 * seconds. IsFinish clamps any overshoot to the target and ends the run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressBarTweenProxy
{
	private float elapseTime;
	private List<int> speeds = new List<int>();
	private int speedIndex;
	private float factor = 6;

	private float _targetValue = 1;

	private int direction = 1;
	public int BaseValue = 1;
	
	private bool isInit;
	
	/// <summary>
	/// Gates the per-frame step; Pause clears it but leaves the Oscillator subscriptions in place,
	/// so a later Play resumes without resubscribing.
	/// </summary>
	private bool isRuning;
	public UIProgressBar Slider{ get; set; }
	
	public int MinSize { get; set; }
	public int MaxSize { get; set; }
	
	public double CurrentValue { get; private set; }

	public List<EventDelegate> onChange;
	
	public float GetSpeed()
	{
		float speed = (float)speeds[SpeedIndex] * BaseValue;

		return direction * speed;
	}
	
	public ProgressBarTweenProxy()
	{
		speeds.Add(1);
		speeds.Add(3);
		speeds.Add(5);
		speeds.Add(9);
		speeds.Add(13);
		speeds.Add(19);
		speeds.Add(27);
		speeds.Add(37);
		speeds.Add(50);
		speeds.Add(70);
		speeds.Add(100);
		speeds.Add(140);
		speeds.Add(190);
	}
	
	private void AddEventHandler()
	{
		Oscillator.Instance.updateEvent += OnUpdateHandler;
		Oscillator.Instance.secondEvent += OnSecondHandler;
	}
	
	void OnSecondHandler(int time)
	{
		speedIndex++;
	}
	
	int SpeedIndex
	{
		get
		{
			// Clamps the stored index too, so extra second events after reaching the top speed
			// have no effect.
			if(speedIndex >= speeds.Count)
				speedIndex = speeds.Count - 1;
			return speedIndex;
		}
	}
	
	private void RemoveEventHandler()
	{
		// Resetting isInit here makes the next Play take its first step again and resubscribe.
		speedIndex = 0;
		isInit = false;
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.updateEvent -= OnUpdateHandler;
			Oscillator.Instance.secondEvent -= OnSecondHandler;
		}
	}

	private void OnUpdateHandler(double time)
	{
		if(!isRuning) return;

		float speed = GetSpeed();
		double progress = speed / MaxSize;

		progress *= Time.deltaTime;

		CurrentValue = CurrentValue + progress;
		float result= (float)CurrentValue;
		if(IsFinish(ref result))
		{
			isRuning = false;
			RemoveEventHandler();
		}
		Slider.value = result;
	}

	bool IsFinish(ref float result)
	{
		bool isFinish = false;
		if(direction > 0)
		{
						// Overshoot is clamped: going up with a target of 1, a computed 1.02
						// becomes 1 and the run ends.
						if (result > _targetValue)
						{
							result = _targetValue;
							isFinish = true;
						}
		}
		else
		{
						if (result < _targetValue)
						{
							result = _targetValue;
							isFinish = true;
						}

		}

		return isFinish;
	}

	public void Stop()
	{
		RemoveEventHandler();
		iTween.Stop(Slider.foregroundWidget.gameObject);
	}
	
	public void Pause()
	{
		isRuning = false;
	}
	
	public void Play(int direction = 1,float targetValue = -1)//auto 1 up -1 down
	{
		// Compared against the explicit target only; with the default -1 this check does not stop
		// the call.
		if(targetValue == Slider.value)
		{
			return;
		}

		// Every Play restarts at the slowest speed, even when the animation is already running.
		speedIndex = 0;

		this.direction = direction;
		isRuning = true;

		if(direction > 0)
		{
			_targetValue = 1;
		}
		else
		{
			// Example: MinSize 20 and MaxSize 100 make the downward target 0.2 unless targetValue
			// is given.
			_targetValue = (float)MinSize / MaxSize;
		}

		if(targetValue != -1)
		{
			_targetValue = targetValue;
		}

		// The first Play of a run steps immediately by BaseValue ÷ MaxSize from the slider's
		// value, and subscribes to the Oscillator only when that step has not already reached the
		// target. Later calls while subscribed only change direction and target.
		if(!isInit)
		{
			bool isFinish = false;
			if (MaxSize > 0)
			{
				float progress = (float)BaseValue / (float) MaxSize;
				CurrentValue = Slider.value + direction * progress;
				float result= (float)CurrentValue;
				isFinish = IsFinish(ref result);
				
				Slider.value = result;
			}

			if (isFinish)
			{
				return;
			}
			AddEventHandler();
			isInit = true;
		}
	}
}
