using UnityEngine;

/// <summary>
/// 障碍 08
/// </summary>
public class Hinder_08 : Obstacle
{
   
}
