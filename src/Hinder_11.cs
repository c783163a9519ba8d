using UnityEngine;

/// <summary>
/// 障碍 11
/// </summary>
public class Hinder_11 : Obstacle
{
   
}
