/// <summary>
/// Two byte unlock modes: Gems 0, Sns 1.
/// </summary>
public enum OpenBigLevelMode : byte
{
	Gems,
	Sns
}
