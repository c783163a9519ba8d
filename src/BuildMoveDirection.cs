/// <summary>
/// Eight move directions as bytes, with None as the zero default.
/// </summary>
public enum BuildMoveDirection : byte
{
	None,
	LeftTop,
	Left,
	LeftBottom,
	Top,
	Bottom,
	RightTop,
	Right,
	RightBottom
}
