/*
 * Measures smoothed mouse velocity: InputTracker keeps per-frame position deltas newest first,
 * trims them to a time window and divides their sum by the time covered, while NewBehaviourScript
 * pushes each frame's mouse delta into a 0.1-second and a 1.0-second tracker. Keypad keys set the
 * target frame rate, and right-click toggles logging of the raw and both smoothed vertical speeds.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;

public class InputTracker
{
	private struct Data
	{
		public Vector3 deltaPosition;
		public float deltaTime;

		public Data(Vector3 _deltaPosition, float _deltaTime)
		{
			deltaPosition = _deltaPosition;
			deltaTime = _deltaTime;
		}
	}
	
	private List<Data> mData;

	private float mTrackDuration;
	private Vector3 mValue;

	public InputTracker(float trackDuration)
	{
		this.mData = new List<Data>();
		this.mTrackDuration = trackDuration;
		this.mValue = Vector3.zero;
	}
	
	public void Clear()
	{
		this.mData.Clear();
		this.mValue = Vector3.zero;
	}

	public void Push(Vector3 deltaPosition, float deltaTime)
	{
		this.mData.Insert(0, new Data(deltaPosition, deltaTime));
		this.UpdateValue();
	}
	
	public Vector3 GetValue()
	{
		return this.mValue;
	}
	
	private void UpdateValue()
	{
		Vector3 valueSum = Vector3.zero;
		float timeTracked = 0;
		float remainTime = 0;
		bool isMoving = false;
		
		// The sample that first brings timeTracked to the duration is still summed, and all older
		// ones are removed. With a 0.1 window and 0.04-second frames, three samples (0.12 s) are
		// kept.
		for (int i = 0; i < this.mData.Count; ++i)
		{
			if (timeTracked < this.mTrackDuration)
			{
				valueSum += this.mData[i].deltaPosition;
				timeTracked += this.mData[i].deltaTime;
				
				// A near-still sample (squared length under 0.001) adds the current frame's
				// deltaTime to remainTime, and half of that total is taken off the divisor.
				if (this.mData[i].deltaPosition.sqrMagnitude < 0.001f)
				{
					remainTime += Time.deltaTime;
				}
				else
				{
					isMoving = true;
				}
			}
			else
			{
				this.mData.RemoveAt(i);
				--i;
			}
		}
		
		if (timeTracked > 0)
		{
			this.mValue = valueSum / (timeTracked - remainTime * 0.5f);
		}
		
		// If no kept sample moved, or none exist, the history is dropped and the value reads zero.
		if (isMoving == false)
		{
			this.mData.Clear();
			this.mValue = Vector3.zero;
		}
	}
}

public class NewBehaviourScript : MonoBehaviour
{
	private InputTracker tracker;
	private InputTracker tracker2;
	
	void Start()
	{
		tracker = new InputTracker(0.1f);
		tracker2 = new InputTracker(1.0f);
	}

	Vector3 lastPosition = Vector3.zero;
	
	bool log = false;
	
	void Update () {
		
		for (int key = (int)KeyCode.Keypad0; key <= (int)KeyCode.Keypad9; ++key)
		{
			if (Input.GetKeyDown((KeyCode)key))
			{
				if (key == (int)KeyCode.Keypad0)
				{
					Application.targetFrameRate = -1;
				}
				else
				{
					// Keypad1 to Keypad9 give 5 to 45 frames per second, and Keypad0 sets -1.
					Application.targetFrameRate = (key - (int)KeyCode.Keypad0) * 5;
				}
			}
		}
		
		if (Input.GetMouseButtonDown(1))
		{
			log = !log;
		}
		
		Vector3 deltaPosition = Input.mousePosition - lastPosition;
		float inputSpeed = Mathf.Abs(deltaPosition.y / Time.deltaTime);
		lastPosition = Input.mousePosition;
		
		tracker.Push(deltaPosition, Time.deltaTime);
		float speed = Mathf.Abs(tracker.GetValue().y);
		
		tracker2.Push(deltaPosition, Time.deltaTime);
		float sensortowerSpeed = Mathf.Abs(tracker2.GetValue().y);
		
		if (log)
		{
			Debug.Log(string.Format("{0:0000.00} | {1:0000.00} | {2:0000.00} | {3:000.00} | {4:0.00000} | {5:000}", inputSpeed, speed, sensortowerSpeed, Mathf.Abs(deltaPosition.y), Time.deltaTime, Application.targetFrameRate));
		}
	}

	void OnGUI()
	{
		GUI.Box(new Rect(0.0f, 0.0f, 150.0f, 25.0f), "FRAMERATE: " + Application.targetFrameRate);
	}
}
