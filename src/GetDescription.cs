/*
 * Returns the Text of a Description attribute on an enum value's member, or the value's name when
 * it has none. A combined flags value matches no single member, so it returns its ToString.
 */
using System;

namespace Common
{

	public static class GetDescription
	{
		public static string ToDescription(this Enum en)
		{
			Type type = en.GetType();

			System.Reflection.MemberInfo[] memInfo = type.GetMember(en.ToString());
			if (memInfo!=null && memInfo.Length>0)
			{
				object[] attrs = memInfo[0].GetCustomAttributes(typeof(Description), false);
				if (attrs!=null && attrs.Length>0)
				{
					return ((Description)attrs[0]).Text;
				}
			}
			return en.ToString();
		}

	}
}
