/// <summary>
/// Map background kinds as bytes: Town 0, Pve 1, Boss 2.
/// </summary>
public enum BackgroundMapMode : byte
{
	Town,
	Pve,
	Boss
}
