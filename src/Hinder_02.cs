using UnityEngine;

/// <summary>
/// 障碍 02
/// </summary>
public class Hinder_02 : Obstacle
{
   
}
