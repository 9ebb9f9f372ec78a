/*
 * Checks CurrentUser, the static holder of the logged-in user, against Windows Forms forms. Each
 * Change ties a user to a form, and Restore of that form takes the login back and returns whether
 * it did. While nobody is logged in, the queries fall back to null, zero, false or empty text.
 * Both tests finish with no user logged in, because the static state carries over to whichever
 * test runs next.
 */
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
	public class CurrentUserTests
	{
		// A user as the program hands it in.
		private class User : IUser
		{
			public string UserName { get; set; }
			public string FullName { get; set; }
			public int Number { get; set; }
			public bool PowerUser;
			public GID Group;
			public bool IsPowerUser() { return PowerUser; }
			public bool IsMemberOf(GID groupId) { return groupId==Group; }
			/// <summary>
			/// This stub answers false for a null list, yet CurrentUser is expected to answer true
			/// for null even with no user at all.
			/// </summary>
			public bool IsMemberOf(GID[] groupIds) { return groupIds!=null && System.Array.IndexOf(groupIds,Group)>=0; }
		}

		[Fact]
		public void ChangeAndRestore_FollowTheForms()
		{
			User operatorUser=new User{UserName="op",Number=12,Group=(GID)1};
			User admin=new User{UserName="admin",Number=1,PowerUser=true};
			using(Form main=new Form())
			using(Form dialog=new Form())
			{
				Assert.Null(CurrentUser.User());
				Assert.Equal(0,CurrentUser.Number());
				Assert.False(CurrentUser.IsPowerUser());
				Assert.False(CurrentUser.IsMemberOf((GID)1));
				Assert.False(CurrentUser.IsMemberOf(new GID[]{(GID)1}));
				// With nobody logged in, a null group list still passes, so null is read as no
				// group restriction.
				Assert.True(CurrentUser.IsMemberOf((GID[])null));

				CurrentUser.Change(operatorUser,main);
				CurrentUser.Change(admin,dialog);
				Assert.Same(admin,CurrentUser.User());
				Assert.True(CurrentUser.IsPowerUser());
				// The main form cannot restore while the dialog's later login stands; the dialog's
				// restore then brings the operator back.
				Assert.False(CurrentUser.Restore(main));
				Assert.True(CurrentUser.Restore(dialog));

				Assert.Same(operatorUser,CurrentUser.User());
				Assert.Equal(12,CurrentUser.Number());
				Assert.True(CurrentUser.IsMemberOf((GID)1));
				Assert.False(CurrentUser.IsMemberOf((GID)2));
				Assert.True(CurrentUser.IsMemberOf(new GID[]{(GID)2,(GID)1}));

				// Logging in again on the same form replaces its user.
				CurrentUser.Change(admin,main);
				// Main's login now holds the admin in place of the operator, so restoring it
				// leaves no user at all rather than the operator.
				Assert.True(CurrentUser.Restore(main));
				Assert.Null(CurrentUser.User());
			}
		}

		[Fact]
		public void UserNameAndEncodedString_JoinSigners()
		{
			using(Form main=new Form())
			{
				Assert.Equal(string.Empty,CurrentUser.UserName());
				Assert.Equal(string.Empty,CurrentUser.GetEncodedString("L"));
				CurrentUser.Change(new User{UserName="op",FullName="Operator One"},main);
				try
				{
					Assert.Equal("op",CurrentUser.UserName());
					// User3 alone does not show in the joined name; it is listed only once User2
					// is set, and after it.
					CurrentUser.User3=new User{UserName="third"};
					Assert.Equal("op",CurrentUser.UserName());
					CurrentUser.User2=new User{UserName="second"};
					Assert.Equal("op,second,third",CurrentUser.UserName());
					CurrentUser.User3=null;
					Assert.Equal("op,second",CurrentUser.UserName());
					// The encoded form is user name, full name and the given text joined by
					// tildes; a null text leaves the last field empty.
					Assert.Equal("op~Operator One~L",CurrentUser.GetEncodedString("L"));
					Assert.Equal("op~Operator One~",CurrentUser.GetEncodedString(null));
				}
				finally
				{
					// Clears the extra signers and the login so the shared static state is empty
					// for other tests.
					CurrentUser.User2=CurrentUser.User3=null;
					CurrentUser.Restore(main);
				}
			}
		}
	}
}
