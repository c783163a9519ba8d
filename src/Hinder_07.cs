using UnityEngine;

/// <summary>
/// 障碍 07
/// </summary>
public class Hinder_07 : Obstacle
{
   
}
