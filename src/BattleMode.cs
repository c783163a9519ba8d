/// <summary>
/// None is 0 and means no battle is running.
/// </summary>
public enum BattleMode : byte
{
	None,
	Level,
	NetworkUser,
	Reveng,
	Replay,
	View
}
