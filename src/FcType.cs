/// <summary>
/// Byte codes where None is 0 and each FcN equals N minus 1000.
/// </summary>
public enum FcType : byte
{
	None,
	Fc1001,
	Fc1002,
	Fc1003,
	Fc1004,
	Fc1005,
	Fc1006,
	Fc1007,
	Fc1008,
	Fc1009,
	Fc1010,
	Fc1011,
	Fc1012,
	Fc1013,
	Fc1014,
	Fc1015,
	Fc1016
}
