/// <summary>
/// The "subMsg" of updateHeroInfoReq sent for all heroes (revive all, line-up). It shares the
/// request with SendMsgType, so its numbers follow on from SendMsgType's (chosen here, as the
/// server's are not in the client).
/// </summary>
public enum HeroFightMessage : byte
{
	Reviver = 3,
	UpdateState = 4
}
