using UnityEngine;

/// <summary>
/// Weakness: the unit hits softer, its attack divided by the buff factor (1.25 leaves 80%). A
/// factor of 0 or less has no effect.
/// </summary>
public class Buff1004 : BuffBase
{
	public override void GetDamageBuffFactor(ref float factor)
	{
		if (buffFactor > 0f)
		{
			factor /= buffFactor;
		}
	}
}
