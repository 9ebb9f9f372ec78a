namespace Common
{
	/// <summary>
	/// Kind of database a DBSettings connection string is for.
	/// </summary>
	public enum DBType
	{
		MySql
	}
}
