/// <summary>
/// Grid cell passability; Wall blocks movement.
/// </summary>
public enum CellState : byte
{
	OPEN,
	CLOSE,
	Wall
}
