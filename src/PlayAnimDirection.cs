/// <summary>
/// Unlike BuildMoveDirection, Top is 7 and Bottom 8 here, so values don't convert by cast.
/// </summary>
public enum PlayAnimDirection : byte
{
	None,
	LeftTop,
	Left,
	LeftBottom,
	RightTop,
	Right,
	RightBottom,
	Top,
	Bottom
}
