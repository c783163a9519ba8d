/// <summary>
/// None is 0 and means no battle is running.
/// </summary>
public enum BattleMode : byte
{
	None,
	Self = None,
	Attacking = None,	// Army_04 holds its heroes back at home and on a View; in every battle they defend
	Level,
	Attack = Level,
	Pve = Level,
	PublicLevel = Level,
	NetworkUser,
	Reveng,
	Replay,
	Binary = Replay,	// the replay is rebuilt from the recorded binary data
	View,
	// No such battle in this game: nothing sets these two, so Soldiers_100 to 102, which test
	// them, keep their collider off.
	Challenge,
	Defense
}
