/*
 * Checks ToDescription, which takes a Description attribute and falls back to the member name, and
 * SubArray, which copies a range and throws on overrun.
 */
using System;
using Common.UIControls;
using Xunit;

namespace Common.Tests
{
	public class ExtensionsTests
	{
		private enum Phase
		{
			[Description("Start of test")]
			Start,
			End
		}

		[Fact]
		public void ToDescription_UsesAttributeElseName()
		{
			Assert.Equal("Start of test",Phase.Start.ToDescription());
			Assert.Equal("End",Phase.End.ToDescription());
			// A combination of flags comes out as member names joined by a comma and a space.
			Assert.Equal("TopLeft, TopRight",(RoundedRectangle.RectangleCorners.TopLeft|RoundedRectangle.RectangleCorners.TopRight).ToDescription());
		}

		[Fact]
		public void SubArray_CopiesRangeAndRefusesOverrun()
		{
			float[] data=new float[]{1f,2f,3f,4f};
			Assert.Equal(new float[]{2f,3f},data.SubArray(1,2));
			// Start 3 plus length 2 passes the end of the four items, so it throws instead of
			// returning a shorter copy.
			Assert.Throws<ArgumentException>(()=>data.SubArray(3,2));
		}
	}
}
