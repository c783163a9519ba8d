/// <summary>
/// Purchase contexts as bytes; Default is 0, the two Tutorial modes come last.
/// </summary>
public enum BuyBuildingMode : byte
{
	Default,
	Normal,
	Shop,
	ContinueBuy,
	Tutorial_InitBuilding,
	Tutorial_Shop
}
