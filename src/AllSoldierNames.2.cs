/// <summary>
/// Soldier and hero identifiers as bytes: Soldiers_01 is 0 through Hero024 at 35, while Worker is
/// pinned at 100, leaving 36 to 99 unused.
/// </summary>
public enum AllSoldierNames : byte
{
	Soldiers_01,
	Soldiers_02,
	Soldiers_03,
	Soldiers_04,
	Soldiers_05,
	Soldiers_06,
	Soldiers_07,
	Soldiers_08,
	Soldiers_09,
	Soldiers_100,
	Soldiers_101,
	Soldiers_102,
	Hero001,
	Hero002,
	Hero003,
	Hero004,
	Hero005,
	Hero006,
	Hero007,
	Hero008,
	Hero009,
	Hero010,
	Hero011,
	Hero012,
	Hero013,
	Hero014,
	Hero015,
	Hero016,
	Hero017,
	Hero018,
	Hero019,
	Hero020,
	Hero021,
	Hero022,
	Hero023,
	Hero024,
	Worker = 100
}
