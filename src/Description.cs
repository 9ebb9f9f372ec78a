/*
 * Attribute carrying the display text that ToDescription returns for enum members.
 */
using System;

namespace Common
{

	public class Description : Attribute
	{
		public string Text;
		public Description(string t)
		{
			Text=t;
		}

	}
}
