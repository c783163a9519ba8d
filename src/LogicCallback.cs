/// <summary>
/// Logic server commands sent by name: each member name is the request's cmd string.
/// </summary>
public enum LogicCallback : byte
{
	collectionResourceReq,
	upgradeMapInfoReq
}
