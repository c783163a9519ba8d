/// <summary>
/// Five byte-backed attack areas, numbered 0 for Area0 through 4.
/// </summary>
public enum AttackRange : byte
{
	Area0,
	Area1,
	Area2,
	Area3,
	Area4
}
