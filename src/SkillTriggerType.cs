/// <summary>
/// Byte trigger points: Attack 0, BeingAttack 1, Dead 2.
/// </summary>
public enum SkillTriggerType : byte
{
	Attack,
	BeingAttack,
	Dead
}
