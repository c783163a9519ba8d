/// <summary>
/// Byte membership marks NONE 0, OPEN 1, CLOSE 2, held by A_StarInfo.listState.
/// </summary>
public enum ListState : byte
{
	NONE,
	OPEN,
	CLOSE
}
