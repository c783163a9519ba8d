/// <summary>
/// Two byte values: Man 0, Woman 1.
/// </summary>
public enum SexEnum : byte
{
	Man,
	Woman
}
