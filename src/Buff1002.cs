using UnityEngine;

/// <summary>
/// Rage: the unit hits harder, its attack multiplied by the buff factor (1.2 hits a fifth
/// harder).
/// </summary>
public class Buff1002 : BuffBase
{
	public override void GetDamageBuffFactor(ref float factor)
	{
		factor *= buffFactor;
	}
}
