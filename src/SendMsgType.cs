/// <summary>
/// The "subMsg" of updateHeroInfoReq sent for one hero. The server's numbers are not in the
/// client; these start at 1 like ResearchUI's subMsg and stay clear of HeroFightMessage's.
/// </summary>
public enum SendMsgType : byte
{
	UPDATE_HERO_INFO_REQ = 1,
	FREEZE_HERO_REQ = 2
}
