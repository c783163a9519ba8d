using UnityEngine;

/// <summary>
/// 障碍 03
/// </summary>
public class Hinder_03 : Obstacle
{
   
}
