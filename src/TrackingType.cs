/// <summary>
/// How a defense building follows its target: a single target, or every direction.
/// </summary>
public enum TrackingType : byte
{
	Single,
	All
}
