/// <summary>
/// Per-cell search record: a parent link, three integer scores and a list-membership mark.
/// </summary>
public struct A_StarInfo
{
	public MapCellInfo parents;
	public short parent;
	public int f;
	public int g;
	public int h;
	public ListState listState;
}
