using UnityEngine;

/// <summary>
/// Slow: the unit walks slower, its speed divided by the buff factor (1.25 leaves 80%). A factor
/// of 0 or less has no effect.
/// </summary>
public class Buff1003 : BuffBase
{
	public override void GetSpeedBuffFactor(ref float factor)
	{
		if (buffFactor > 0f)
		{
			factor /= buffFactor;
		}
	}
}
