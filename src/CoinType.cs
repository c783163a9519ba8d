/// <summary>
/// Currency kinds as bytes: Gold 0, Elixir 1, Gems explicitly 2.
/// </summary>
public enum CoinType : byte
{
	Gold,
	Elixir,
	Gems = 2
}
