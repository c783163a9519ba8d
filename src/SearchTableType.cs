/// <summary>
/// Table kinds as bytes, None at 0 and Town last at 7.
/// </summary>
public enum SearchTableType : byte
{
	None,
	Decorate,
	Obstacle,
	Resource,
	Army,
	Defense,
	Soldier,
	Town
}
