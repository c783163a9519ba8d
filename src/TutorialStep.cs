/// <summary>
/// None is 0 and means no tutorial is running, so it also stands for a finished tutorial:
/// Over and TUTORIAL_DONE are the same value.
/// </summary>
public enum TutorialStep : byte
{
	None,
	Over = None,
	TUTORIAL_DONE = None,
	Init,
	BuyBuilding,
	TrainSoldier,
	Attack,
	Upgrade
}
