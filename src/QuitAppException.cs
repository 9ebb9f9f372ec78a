/*
 * Exception type that only passes its message to the base Exception.
 */
using System;

namespace Common
{
	public class QuitAppException : Exception
	{
		public QuitAppException(string message):base(message)
		{
		}
	}
}
