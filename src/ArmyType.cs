/// <summary>
/// Ground and People both alias Army at 0; Air is 1.
/// </summary>
public enum ArmyType : byte
{
	Army,
	Ground = Army,
	People = Army,
	Air
}
