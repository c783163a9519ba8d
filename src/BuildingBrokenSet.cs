/*
 * Exposes an inspector-filled array of scale vectors through the static self set in Awake.
 */
using UnityEngine;

/// <summary>
/// 建筑损坏（坏血规定）
/// </summary>
public class BuildingBrokenSet : MonoBehaviour
{
	[HideInInspector]
	public static BuildingBrokenSet self;

	public Vector3[] allScales;

	void Awake()
	{
		self = this;
	}
}
