// Stand-in for TouchKit's TouchKit: a hidden object, made on demand, that feeds UnityEngine.Input touches to the registered recognizers each frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	private static TouchKit _instance;

	private List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();
	// The recognizers each live touch (by fingerId) was given when it began.
	private Dictionary<int, List<TKAbstractGestureRecognizer>> _touches = new Dictionary<int, List<TKAbstractGestureRecognizer>>();
	private float _time;

	/// <summary>
	/// Adding the same recognizer twice registers it twice.
	/// </summary>
	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("TouchKit");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<TouchKit>();
		}
		_instance._recognizers.Add(recognizer);
	}

	/// <summary>
	/// Touches already given to the recognizer still end on it.
	/// </summary>
	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (_instance != null)
			_instance._recognizers.Remove(recognizer);
	}

	private void Update()
	{
		_time += Time.unscaledDeltaTime;

		List<int> present = new List<int>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			present.Add(touch.fingerId);

			List<TKAbstractGestureRecognizer> owners;
			if (!_touches.TryGetValue(touch.fingerId, out owners))
			{
				if (touch.phase == TouchPhase.Began)
					_touches[touch.fingerId] = beginTouch(touch);
				continue;
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				_touches.Remove(touch.fingerId);
				for (int j = 0; j < owners.Count; j++)
					owners[j].touchEnded(touch.fingerId, touch.position, _time, touch.phase == TouchPhase.Canceled);
			}
		}

		// A touch that is gone from Input without ending is canceled.
		foreach (int fingerId in _touches.Keys.Where(id => !present.Contains(id)).ToList())
		{
			List<TKAbstractGestureRecognizer> owners = _touches[fingerId];
			_touches.Remove(fingerId);
			for (int j = 0; j < owners.Count; j++)
				owners[j].touchEnded(fingerId, Vector2.zero, _time, true);
		}
	}

	private List<TKAbstractGestureRecognizer> beginTouch(Touch touch)
	{
		List<TKAbstractGestureRecognizer> owners = new List<TKAbstractGestureRecognizer>();
		foreach (TKAbstractGestureRecognizer recognizer in _recognizers.OrderByDescending(r => r.zIndex).ToList())
		{
			if (owners.Count > 0 && recognizer.zIndex < owners[0].zIndex)
				break;
			if (!recognizer.isTouchWithinBoundaryFrame(touch.position))
				continue;
			owners.Add(recognizer);
			recognizer.touchBegan(touch.fingerId, touch.position, _time);
		}
		return owners;
	}
}
