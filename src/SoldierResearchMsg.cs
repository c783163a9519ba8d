/// <summary>
/// Int-backed research message codes, SUB_MSG_NONE at 0, then 1 to 3.
/// </summary>
public enum SoldierResearchMsg
{
	SUB_MSG_NONE,
	SUB_MSG_BEGIN_RSEARCH,
	SUB_MSG_COMPLETE_RSEARCH,
	SUB_MSG_COMPLETE_IMMEDIATELY
}
