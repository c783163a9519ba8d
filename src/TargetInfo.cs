/// <summary>
/// Plain value record of three ints, all zero when default-constructed.
/// </summary>
public struct TargetInfo
{
	public int id;
	
	public int key;
	
	public int distance;
}
