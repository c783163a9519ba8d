/// <summary>
/// Byte skill target kinds: Human 0, Building 1, Wall 2.
/// </summary>
public enum SkillTargetType : byte
{
	Human,
	Building,
	Wall
}
