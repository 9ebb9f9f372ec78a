/*
 * Tracks the active user for each open form. Change ties a user to a form on a stack, and Restore,
 * called when that form closes, brings back the user of the form beneath it. The query methods
 * read the top entry and fall back to empty, zero, false or null when the stack is empty. User2
 * and User3 hold extra signers, which UserName appends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common
{
	class UserAndForm
	{
		public readonly IUser User;
		public readonly Form Form;
		public UserAndForm(IUser user,Form form)
		{
			User=user;
			Form=form;
		}
	}
	
	public static class CurrentUser
	{
		public static int MinPasswdLength=0;
		public static int PasswdExpirationPeriodDays=0;
		public static DBSettings RemoteUsersDB=null;
		public static DBSettings LocalUsersDB=null;
		private static readonly Stack<UserAndForm> userStack=new Stack<UserAndForm>();

		public static DateTime LastAuthorization=DateTime.Now;

		public const string AdminUsername=@"admin";
		public const string AdminPassword=@"<admin-password>";
		public static AuthorizedAs AuthorizedAs;

		public static void Change(IUser newUser,Form currentForm)
		{
			// A second change from the same form replaces that form's entry rather than stacking
			// another, so a single Restore on closing the form removes it.
			if(userStack.Count>0 && userStack.Peek().Form==currentForm)
			{
				userStack.Pop();
			}
			userStack.Push(new UserAndForm(newUser,currentForm));
		}

		public static bool Restore(Form formBeingClosed)
		{
			// Only the top entry can be removed, and only when it belongs to the closing form; any
			// other form returns false and leaves the stack unchanged.
			if(userStack.Count>0 && userStack.Peek().Form==formBeingClosed)
			{
				userStack.Pop();
				return true;
			}
			return false;
		}
		
		public static IUser User()
		{
			return userStack.Count>0 ? userStack.Peek().User : null;
		}
		
		public static string UserName()
		{
			// Joins up to three names with commas; a missing User2 ends the list even when User3
			// is set.
			if(User()==null || User().UserName==null)
				return string.Empty;

			if(User2==null || User2.UserName==null)
				return User().UserName;

			if(User3==null || User3.UserName==null)
				return string.Format("{0},{1}",User().UserName,User2.UserName);

			return string.Format("{0},{1},{2}",User().UserName,User2.UserName,User3.UserName);
		}
		
		public static string GetEncodedString(string legalizator)
		{
			if(User()==null || User().UserName==null)
				return string.Empty;

			// User name, full name and legalizator are joined with '~', with a null full name or
			// legalizator written as empty.
			return string.Format("{0}~{1}~{2}",User().UserName,User().FullName==null?string.Empty:User().FullName,legalizator==null?string.Empty:legalizator);
		}

		public static int Number()
		{
			return User()!=null? User().Number: 0;
		}

		public static bool IsPowerUser()
		{
			return User()!=null? User().IsPowerUser(): false;
		}
		
		public static bool IsMemberOf(GID groupId)
		{
			return User()!=null? User().IsMemberOf(groupId): false;
		}

		public static bool IsMemberOf(GID[] groupIds)
		{
			// With no user on the stack, only a null group list counts as membership.
			return User()!=null? User().IsMemberOf(groupIds): groupIds==null;
		}
		
		public static IUser User2; // used for two-user signing e.g. in legalization
		public static IUser User3; // used for two-user signing e.g. in legalization
	}
}
