/// <summary>
/// Byte target filters: None 0, Army 1, Air 2, All 3.
/// </summary>
public enum TargetType : byte
{
	None,
	Army,
	Air,
	All
}
