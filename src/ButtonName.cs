/// <summary>
/// Button identifiers as bytes, None at 0, the rest in declaration order.
/// </summary>
public enum ButtonName : byte
{
	None,
	Boost,
	Cancel,
	Clan,
	Collect,
	Create_Spells,
	Finish_Now,
	Info,
	Upgrade,
	Request_Troops,
	Remove,
	Research,
	Sell,
	Select_Raw,
	Train_Troops,
	Hero,
	HeroInfo,
	HeroRecover
}
