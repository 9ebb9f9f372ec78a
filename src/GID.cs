namespace Common
{
	/// <summary>
	/// User group id; the program using this library names the groups.
	/// </summary>
	public enum GID
	{
	}
}
