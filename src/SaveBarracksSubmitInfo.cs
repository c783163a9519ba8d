/// <summary>
/// Barracks save data sent to the server.
/// </summary>
public class SaveBarracksSubmitInfo
{
	/// <summary>
	/// 位置索引： 范围 0 ～ 2
	/// </summary>
	public int index;
    /// <summary>
	/// Barrack 的 objectId.
	/// </summary>
	public string objectId;
    /// <summary>
	/// Barrack 的 标记.
	/// </summary>
	public string flag;
}
