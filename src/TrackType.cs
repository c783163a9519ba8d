/// <summary>
/// Account and purchase events handed to TrackingManager.SubmitData.
/// </summary>
public enum TrackType : byte
{
	TRACK_TYPE_REGISTERS,
	TRACK_TYPE_LOGIN,
	TRACK_TYPE_BINDING,
	TRACK_TYPE_ACCOUNT_REGISTERS,
	BUYGEMS
}
