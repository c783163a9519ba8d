/// <summary>
/// Win condition for local levels.
/// </summary>
public enum LocalLevelWinMode : byte
{
	Normal,
	Gold = Normal,	// the plain level, on the PvE background
	Boss,
	BossAndDestroyAllBuilding = Boss	// its life total holds the buildings and the boss
}
