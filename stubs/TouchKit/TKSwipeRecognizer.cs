// Stand-in for TouchKit's TKSwipeRecognizer: a one-finger swipe, recognized when the touch ends.
using System;
using UnityEngine;

public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
	/// <summary>
	/// A swipe moves at least this many pixels along its main axis, at most half as far across it,
	/// and ends within TIME_TO_SWIPE seconds of its start.
	/// </summary>
	private const float MINIMUM_DISTANCE = 50f;
	private const float TIME_TO_SWIPE = 0.5f;

	public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

	public TKSwipeDirection completedSwipeDirection { get; private set; }
	public Vector2 startPoint { get; private set; }

	private TKSwipeDirection _swipesToDetect;
	private int _fingerId = -1;
	private float _startTime;

	public TKSwipeRecognizer(TKSwipeDirection swipesToDetect)
	{
		_swipesToDetect = swipesToDetect;
	}

	internal override void touchBegan(int fingerId, Vector2 position, float time)
	{
		// Only the first finger down is followed.
		if (_fingerId != -1)
			return;
		_fingerId = fingerId;
		_startTime = time;
		startPoint = position;
	}

	internal override void touchEnded(int fingerId, Vector2 position, float time, bool canceled)
	{
		if (fingerId != _fingerId)
			return;
		_fingerId = -1;

		TKSwipeDirection direction = 0;
		if (!canceled && time - _startTime <= TIME_TO_SWIPE)
			direction = swipeDirection(position - startPoint);

		if (direction == 0 || (direction & _swipesToDetect) == 0)
			return;

		completedSwipeDirection = direction;
		if (gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}

	private static TKSwipeDirection swipeDirection(Vector2 delta)
	{
		float ax = Mathf.Abs(delta.x);
		float ay = Mathf.Abs(delta.y);
		if (ax >= ay)
		{
			if (ax < MINIMUM_DISTANCE || ay > ax * 0.5f)
				return 0;
			return delta.x < 0f ? TKSwipeDirection.Left : TKSwipeDirection.Right;
		}
		if (ay < MINIMUM_DISTANCE || ax > ay * 0.5f)
			return 0;
		// Screen y grows upwards.
		return delta.y < 0f ? TKSwipeDirection.Down : TKSwipeDirection.Up;
	}
}
