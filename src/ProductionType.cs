/// <summary>
/// Golds aliases Gold at 0, so both compare equal; Elixir is 1.
/// </summary>
public enum ProductionType : byte
{
	Gold,
	Golds = Gold,
	Elixir
}
