/// <summary>
/// Int-backed message codes, SUB_MSG_NONE at 0, then 1 to 4 in order.
/// </summary>
public enum MessageEnum
{
	SUB_MSG_NONE,
	SUB_MSG_CHANGE_FIGHT_STATE,
	SUB_MSG_ADD_HERO_EXP,
	SUB_MSG_UPDATE_HERO_REVIVER_TIME,
	SUB_MSG_ONE_KEY_REVIVER
}
