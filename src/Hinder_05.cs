using UnityEngine;

/// <summary>
/// 障碍 05
/// </summary>
public class Hinder_05 : Obstacle
{
   
}
