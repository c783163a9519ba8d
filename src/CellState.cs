/// <summary>
/// Grid cell passability; Wall blocks movement.
/// </summary>
public enum CellState : byte
{
	OPEN,
	// The free cell, under the names the callers use.
	Passable = OPEN,
	WalkArea = OPEN,
	Standby = OPEN,
	Land = OPEN,
	None = OPEN,
	Empty = OPEN,
	CLOSE,
	Wall
}
