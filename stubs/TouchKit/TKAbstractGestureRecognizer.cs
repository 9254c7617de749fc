// Stand-in for TouchKit's TKAbstractGestureRecognizer: the base the TouchKit driver feeds touches to.
using UnityEngine;

public abstract class TKAbstractGestureRecognizer
{
	/// <summary>
	/// A touch goes to the recognizers of the highest zIndex whose boundary holds its start, so a
	/// recognizer with a higher zIndex keeps touches from those below it.
	/// </summary>
	public int zIndex;

	/// <summary>
	/// No boundary means the whole screen.
	/// </summary>
	internal TKRect? boundaryFrame;

	internal bool isTouchWithinBoundaryFrame(Vector2 point)
	{
		return !boundaryFrame.HasValue || boundaryFrame.Value.contains(point);
	}

	/// <summary>
	/// time is TouchKit's clock in unscaled seconds.
	/// </summary>
	internal abstract void touchBegan(int fingerId, Vector2 position, float time);

	/// <summary>
	/// Every began touch ends once: canceled when its phase is Canceled or it vanished from Input.
	/// </summary>
	internal abstract void touchEnded(int fingerId, Vector2 position, float time, bool canceled);
}
