/// <summary>
/// Strings the server replies with in "result", and the "Yes" the client keeps in PlayerPrefs.
/// </summary>
public static class SubmitString
{
	public const string REQUEST_FAILED = "REQUEST_FAILED";
	public const string NO_DATA = "NO_DATA";
	public const string YES = "Yes";
}
