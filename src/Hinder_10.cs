using UnityEngine;

/// <summary>
/// 障碍 10
/// </summary>
public class Hinder_10 : Obstacle
{
   
}
