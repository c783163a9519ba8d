using UnityEngine;

/// <summary>
/// 障碍 12
/// </summary>
public class Hinder_12 : Obstacle
{
   
}
