/// <summary>
/// Play order as a byte: Forward 0, Reverse 1.
/// </summary>
public enum PlayDirection : byte
{
	Forward,
	Reverse
}
