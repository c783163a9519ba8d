/// <summary>
/// Tags each sent field; the value itself always travels as a string.
/// </summary>
public enum SubmitDataType : byte
{
	STRING,
	INT
}
