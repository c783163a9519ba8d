/// <summary>
/// Win condition for local levels.
/// </summary>
public enum LocalLevelWinMode : byte
{
	Normal,
	Boss
}
