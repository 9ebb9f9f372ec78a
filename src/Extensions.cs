/*
 * Copies length floats starting at offset into a new array; Array.Copy throws if that range runs
 * past the source.
 */
using System;

namespace Common
{
	public static class Extensions
	{
		public static float[] SubArray(this float[] array, int offset, int length)
		{
			float[] s=new float[length];
			Array.Copy(array, offset, s, 0, length);
			return s;
		}
	}
}
