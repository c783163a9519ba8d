/// <summary>
/// Int-backed states numbered STATE_NONE 0 through STATE_UPDATING 4 in order.
/// </summary>
public enum SoldierState
{
	STATE_NONE,
	STATE_NORMAL,
	STATE_LEVEL_LIMIT,
	STATE_LOCK,
	STATE_UPDATING
}
