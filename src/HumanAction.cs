/// <summary>
/// Action states as bytes: Run 0, Attack 1, Idle 2, Stop 3.
/// </summary>
public enum HumanAction : byte
{
	Run,
	Attack,
	Idle,
	Stop
}
