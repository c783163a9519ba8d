/// <summary>
/// Buff kinds as bytes, with None at 0 and Buff1001 to Buff1005 at 1 to 5.
/// </summary>
public enum BuffType : byte
{
	None,
	Buff1001,
	Buff1002,
	Buff1003,
	Buff1004,
	Buff1005
}
