namespace Common
{
	/// <summary>
	/// How the current session was authorized; the program using this library names the values.
	/// </summary>
	public enum AuthorizedAs
	{
	}
}
