using UnityEngine;

/// <summary>
/// 障碍 09
/// </summary>
public class Hinder_09 : Obstacle
{
   
}
