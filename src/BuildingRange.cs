/// <summary>
/// Footprint sizes as bytes; Point is 0 and each Area_N_N equals N.
/// </summary>
public enum BuildingRange : byte
{
	Point,
	Area_1_1,
	Area_2_2,
	Area_3_3,
	Area_4_4,
	Area_5_5
}
