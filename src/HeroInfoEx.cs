using UnityEngine;
using LitJson;

/// <summary>
/// 英雄信息类.
/// </summary>
public class HeroInfoEx
{
	/// <summary>
	/// 英雄ID.
	/// </summary>
	public AllSoldierNames id;
	
	/// <summary>
	/// 英雄当前等级.
	/// </summary>
	public int level;
	
	/// <summary>
	/// 英雄当前星级 (Maybe ....)
	/// </summary>
	public int starLevel;

	/// <summary>
	/// 英雄冷却时间.
    /// </summary>
	public int coolingTime;

	/// <summary>
	/// 所属的 ‘战役’ 索引
	/// </summary>
	public string uid;

	/// <summary>
	/// 装备信息列表.
	/// </summary>
	public string equipInfo;

	/// <summary>
	/// 所属的 ‘英雄小屋’ 的ObjectId.
	/// </summary>
	public string houseObjectId;

	/// <summary>
	/// 技能信息列表 .
	/// </summary>
	public string skillInfo;
}

/// <summary>
/// Holds one equipment id and its level.
/// </summary>
public class EquipInfo 
{
	public string id;
	public int level;
}
