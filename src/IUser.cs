namespace Common
{
	/// <summary>
	/// A logged-in user; the program using this library implements it and hands users in through
	/// CurrentUser.Change.
	/// </summary>
	public interface IUser
	{
		string UserName { get; }
		string FullName { get; }
		int Number { get; }
		bool IsPowerUser();
		bool IsMemberOf(GID groupId);
		bool IsMemberOf(GID[] groupIds);
	}
}
