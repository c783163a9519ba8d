/// <summary>
/// Unit sound actions; MusicManagers picks the clip by the member name.
/// </summary>
public enum SoundType : byte
{
	Attack,
	Skill,
	Dead
}
