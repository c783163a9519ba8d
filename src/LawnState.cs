/// <summary>
/// Not aliases Nothing at 0, so both compare equal; Exist is 1.
/// </summary>
public enum LawnState : byte
{
	Nothing,
	Not = Nothing,
	Exist
}
