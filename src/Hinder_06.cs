using UnityEngine;

/// <summary>
/// 障碍 06
/// </summary>
public class Hinder_06 : Obstacle
{
   
}
