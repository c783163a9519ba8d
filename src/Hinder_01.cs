using UnityEngine;

/// <summary>
/// 障碍 01
/// </summary>
public class Hinder_01 : Obstacle
{
   
}
