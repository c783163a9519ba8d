/// <summary>
/// Building categories as bytes, None 0 and All 1 before the concrete kinds.
/// </summary>
public enum BuildingType : byte
{
	None,
	All,
	Wall,
	Town,
	Army,
	Defense,
	Resource,
	Obstacle
}
