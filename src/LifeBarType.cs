/// <summary>
/// Life bar kinds as bytes: None 0, Self 1, Enemy 2.
/// </summary>
public enum LifeBarType : byte
{
	None,
	Self,
	Enemy
}
