/// <summary>
/// Preferred target kinds as bytes, with Any as the zero default.
/// </summary>
public enum FavoriteTarget : byte
{
	Any,
	Wall,
	Resource,
	Defenses
}
