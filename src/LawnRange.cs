/// <summary>
/// Lawn sizes as bytes; unlike BuildingRange, Area_1_1 here is 0, not 1.
/// </summary>
public enum LawnRange : byte
{
	Area_1_1,
	Area_2_2,
	Area_3_3,
	Area_4_4,
	Area_5_5
}
