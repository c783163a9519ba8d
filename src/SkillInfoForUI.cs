using UnityEngine;

/// <summary>
/// Display data for one skill.
/// </summary>
public class SkillInfoForUI
{
    /// <summary>
    /// 名称
    /// </summary>
    public string name;
    /// <summary>
    /// 冷却时间
    /// </summary>
    public int coolDown;
    /// <summary>
    /// 图片UV
    /// </summary>
    public string photo;
    /// <summary>
    /// 效果展开
    /// </summary>
    public string desc;
}
