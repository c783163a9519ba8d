/// <summary>
/// Four sides as bytes: Left 0, Right 1, Top 2, Bottom 3.
/// </summary>
public enum BuildingReceiveAttackDirection : byte
{
	Left,
	Right,
	Top,
	Bottom
}
