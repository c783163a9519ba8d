/// <summary>
/// Language choice as a byte: Chinese 0, English 1.
/// </summary>
public enum Language : byte
{
	Chinese,
	English
}
