/// <summary>
/// Empty aliases Yes at 0, so both compare equal; No is 1.
/// </summary>
public enum PutSoldierState : byte
{
	Yes,
	Empty = Yes,
	No
}
