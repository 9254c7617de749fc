/*
 * Flag bits for swipe directions, with combined masks for each axis and for all directions.
 */
using System;
using UnityEngine;

[Flags]
public enum TKSwipeDirection
{
	Left = 1 << 0,
	Right = 1 << 1,
	Up = 1 << 2,
	Down = 1 << 4,
	Horizontal = Left | Right,
	Vertical = Up | Down,
	All = Horizontal | Vertical
}
