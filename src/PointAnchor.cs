/// <summary>
/// Eight anchors as bytes, leftTop 0 to rightBottom 7, with no centre member.
/// </summary>
public enum PointAnchor : byte
{
	leftTop,
	middleTop,
	rightTop,
	leftMiddle,
	rightMiddle,
	leftBottom,
	middleBottom,
	rightBottom
}
