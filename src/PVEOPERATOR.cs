/// <summary>
/// Win aliases Success at 2, so both names compare equal; Failed is 3.
/// </summary>
public enum PVEOPERATOR : byte
{
	None,
	Begin,
	Success,
	Win = Success,
	Failed
}
