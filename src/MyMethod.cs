/// <summary>
/// Call style as a byte: Synchronous 0, Asynchronous 1.
/// </summary>
public enum MyMethod : byte
{
	Synchronous,
	Asynchronous
}
