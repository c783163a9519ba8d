/// <summary>
/// Hero groupings as bytes: Strength 0, Agility 1, Wit 2, AllHero 3, All 4.
/// </summary>
public enum FavoriteHeroType : byte
{
	Strength,
	Agility,
	Wit,
	AllHero,
	All
}
