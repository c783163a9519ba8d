/// <summary>
/// Tags a submitted value's type: every string-named alias is 0 and every integer-named alias is 1,
/// so only two distinct values exist.
/// </summary>
public enum SubmitDataType : byte
{
	STRING,
	String = STRING,
	Str = STRING,
	Type_String = STRING,
	TYPE_STRING = STRING,
	SFS_STRING = STRING,
	SFS_TEXT = STRING,
	SubmitDataType_String = STRING,
	简单String = STRING,
	INT,
	Int = INT,
	Integer = INT,
	INT_NUMBER = INT,
	Type_Int = INT,
	TYPE_INT = INT,
	SFS_INT = INT,
	SubmitDataType_Integer = INT
}
