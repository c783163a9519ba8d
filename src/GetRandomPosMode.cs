/// <summary>
/// Two byte modes for picking a position: Building 0, Obstacle 1.
/// </summary>
public enum GetRandomPosMode : byte
{
	Building,
	Obstacle
}
