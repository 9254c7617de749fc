// Stand-in for TouchKit's TKAnyTouchRecognizer: takes every touch that starts inside its rect (CurrencyBar uses one to catch touches).
using UnityEngine;

public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer
{
	public TKAnyTouchRecognizer(TKRect frame)
	{
		boundaryFrame = frame;
	}

	internal override void touchBegan(int fingerId, Vector2 position, float time)
	{
	}

	internal override void touchEnded(int fingerId, Vector2 position, float time, bool canceled)
	{
	}
}
