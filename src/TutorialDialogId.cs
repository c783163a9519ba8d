/// <summary>
/// Keys of the tutorial dialog rows in Config: TutorialDiglogSet looks up the member name, so each
/// name must equal a row id, and its value is the number in the name. Empty (0) means no dialog.
/// </summary>
public enum TutorialDialogId
{
	Empty = 0,
	Dialog_10 = 10,
	Dialog_11 = 11,
	Dialog_12 = 12,
	Dialog_16 = 16,
	Dialog_18 = 18,
	Dialog_19 = 19,
	Dialog_21 = 21,
	Dialog_22 = 22,
	Dialog_23 = 23,
	Dialog_25 = 25,
	Dialog_26 = 26,
	Dialog_28 = 28,
	Dialog_37 = 37
}
