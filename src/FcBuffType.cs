/// <summary>
/// Two-value byte flag where Yes is 0 and No is 1.
/// </summary>
public enum FcBuffType : byte
{
	Yes,
	No
}
