using UnityEngine;

/// <summary>
/// 对象 数据类
/// </summary>
public class CObject : MonoBehaviour
{
    /// <summary>
    /// Id and ObjectId are separate; ObjectId is the one matched against work targets.
    /// </summary>
    public string Id { get; set; }                      //建筑物 序列值
    public string Name { get; set; }                    //建筑物 名字
    public string Description { get; set; }             //建筑物 描述

    public byte Raw { get; set; }                       //所在的 行
    public byte Column { get; set; }                    //所在的 列

    public string ObjectId { get; set; }                //对象 唯一序列值
}
