using UnityEngine;

/// <summary>
/// Haste: the unit walks faster, its speed multiplied by the buff factor (1.2 walks a fifth
/// faster).
/// </summary>
public class Buff1001 : BuffBase
{
	public override void GetSpeedBuffFactor(ref float factor)
	{
		factor *= buffFactor;
	}
}
