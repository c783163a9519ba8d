using UnityEngine;

/// <summary>
/// 障碍 04
/// </summary>
public class Hinder_04 : Obstacle
{
   
}
