using UnityEngine;

/// <summary>
/// 所有建筑数据
/// </summary>
[System.Serializable]
public class BuildingData
{
	/// <summary>
	/// 关键字名
	/// </summary>
	public AllBuildingName name;
	/// <summary>
	/// 建筑升级的属性数据
	/// </summary>
	public BuildingDataItem[] levelItems;
}

[System.Serializable]
public class BuildingLawnRange
{
	/// <summary>
	/// 关键字名
	/// </summary>
	public AllBuildingName name;
	/// <summary>
	/// 建筑草地范围
	/// </summary>
	public LawnRange lawnRange;
}

[System.Serializable]
public class SoldierImagePosDataItem
{
	/// <summary>
	/// 方向
	/// </summary>
	public PlayAnimDirection direction;
	/// <summary>
	/// 士兵精灵坐标
	/// </summary>
	public Vector3 pos;
}

[System.Serializable]
public class SoldierImagePosData
{
	/// <summary>
	/// 动作
	/// </summary>
	public HumanAction action;
	/// <summary>
	/// Per-direction sprite offsets for this action.
	/// </summary>
	public SoldierImagePosDataItem[] dataArray;
}

[System.Serializable]
public class SoldierData
{
	/// <summary>
	/// 关键字名
	/// </summary>
	public AllSoldierNames name;
	/// <summary>
	/// 攻击类型
	/// </summary>
	public ArmyMan.AttackType mAttackType;
	/// <summary>
	/// 搜索范围
	/// </summary>
	public int searchRange;
	/// <summary>
	/// 血量UI条坐标
	/// </summary>
	public Vector3 lifeBarPos;
	/// <summary>
	/// 血量UI条大小
	/// </summary>
	public Vector3 lifeBarSize;
	/// <summary>
	/// 士兵精灵阴影缩放数据
	/// </summary>
	public Vector3 shadowScale;
	/// <summary>
	/// 采集延迟（草地）
	/// </summary>
	public float collectionDuration;
	/// <summary>
	/// 士兵精灵坐标
	/// </summary>
	public SoldierImagePosData[] ImagePosArray;
}

/// <summary>
/// One entry per building level, holding offsets and sizes for placing the image, UI bars and
/// shadow.
/// </summary>
[System.Serializable]
public class BuildingDataItem
{
	/// <summary>
	/// 位置误差补正
	/// </summary>
	public Vector3 buildingImagePos;
	/// <summary>
	/// 缩放比
	/// </summary>
	public Vector3 buildingImageScale;
	/// <summary>
	/// 射击点the firePoint 
	/// </summary>
	public Vector3 firePointsPos;
	/// <summary>
	/// 按钮的位置
	/// </summary>
	public Vector3 buttonPos;
	/// <summary>
	/// 血量UI大小
	/// </summary>
	public Vector3 lifeBarSize;
	/// <summary>
	/// 血量UI条偏移量
	/// </summary>
	public Vector3 lifeBarPos;
	/// <summary>
	/// 倒计时条UI大小
	/// </summary>
	public Vector3 timeBarSize;
	/// <summary>
	/// 倒计时条UI偏移量
	/// </summary>
	public Vector3 timeBarPos;
	/// <summary>
	/// 建筑阴影偏移量坐标
	/// </summary>
	public Vector3 shadowPos;
	/// <summary>
	/// 建筑阴影大小数据
	/// </summary>
	public Vector3 shadowScale;
	/// <summary>
	/// 篱笆血量UI条大小
	/// </summary>
	public Vector3 fenceBarSize;
}
