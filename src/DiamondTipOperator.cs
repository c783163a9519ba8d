/// <summary>
/// Int-backed operation kinds, None at 0 and Callback last at 5.
/// </summary>
public enum DiamondTipOperator
{
	None,
	Upgrade,
	BuyBuilding,
	ContinueBuy,
	HeroRecover,
	Callback
}
