/// <summary>
/// Byte follow modes: None 0, Dweller 1, Soldier 2.
/// </summary>
public enum ShadowFollowMode : byte
{
	None,
	Dweller,
	Soldier
}
