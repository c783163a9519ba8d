/// <summary>
/// Byte statuses: Idle 0, GoBack 1, Attack 2, Defense 3, AddHeal 4.
/// </summary>
public enum SoldierStatus : byte
{
	Idle,
	GoBack,
	Attack,
	Defense,
	AddHeal
}
