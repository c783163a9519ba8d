/// <summary>
/// Building identifiers stored as bytes and numbered from zero in declaration order, so Null is 0
/// and Hinder_12 is 49; inserting a member shifts every later value.
/// </summary>
public enum AllBuildingName : byte
{
	Null,
	Town,
	Army_01,
	Army_02,
	Army_03,
	Army_04,
	Army_05,
	Defense_01,
	Defense_02,
	Defense_03,
	Defense_04,
	Defense_05,
	Defense_06,
	Resource_01,
	Resource_02,
	Resource_03,
	Resource_04,
	Decorate_01,
	Decorate_02,
	Decorate_03,
	Decorate_04,
	Decorate_05,
	Decorate_06,
	ba0001,
	ba0002,
	ba0003,
	ba0004,
	ba0005,
	ba0006,
	ba0007,
	ba0008,
	ba0009,
	ba0010,
	ba0011,
	Protective01,
	Protective02,
	Protective03,
	WorkerHouse,
	Hinder_01,
	Hinder_02,
	Hinder_03,
	Hinder_04,
	Hinder_05,
	Hinder_06,
	Hinder_07,
	Hinder_08,
	Hinder_09,
	Hinder_10,
	Hinder_11,
	Hinder_12
}
