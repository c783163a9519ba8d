using UnityEngine;

/// <summary>
/// Curse: both the attack and the walking speed are divided by the buff factor (1.25 leaves 80% of
/// each). A factor of 0 or less has no effect.
/// </summary>
public class Buff1005 : BuffBase
{
	public override void GetDamageBuffFactor(ref float factor)
	{
		if (buffFactor > 0f)
		{
			factor /= buffFactor;
		}
	}

	public override void GetSpeedBuffFactor(ref float factor)
	{
		if (buffFactor > 0f)
		{
			factor /= buffFactor;
		}
	}
}
