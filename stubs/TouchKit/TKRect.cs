// Stand-in for TouchKit's TKRect: a screen-space rectangle (pixels, origin bottom-left) bounding a recognizer.
using UnityEngine;

public struct TKRect
{
	private float _x;
	private float _y;
	private float _width;
	private float _height;

	/// <summary>
	/// origin is the bottom-left corner: CurrencyBar passes the screen size with Vector2.zero for
	/// a full-screen rect.
	/// </summary>
	public TKRect(float width, float height, Vector2 origin)
	{
		_x = origin.x;
		_y = origin.y;
		_width = width;
		_height = height;
	}

	internal bool contains(Vector2 point)
	{
		return point.x >= _x && point.x <= _x + _width && point.y >= _y && point.y <= _y + _height;
	}
}
