/// <summary>
/// Byte codes where None is 0 and each Medicament_0N equals N.
/// </summary>
public enum Medicament : byte
{
	None,
	Medicament_01,
	Medicament_02,
	Medicament_03,
	Medicament_04
}
