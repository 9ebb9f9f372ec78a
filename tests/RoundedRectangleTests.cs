/*
 * Checks RoundedRectangle.Create: the path keeps the rectangle's bounds, the overload without
 * flags cuts the top-left corner, None cuts none, and TopLeft cuts only that one.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Common.UIControls;
using Xunit;

namespace Common.Tests
{
	public class RoundedRectangleTests
	{
		[Fact]
		public void Create_OutlinesRectangleWithChosenCorners()
		{
			Rectangle rect=new Rectangle(10,20,100,50);
			using(GraphicsPath rounded=RoundedRectangle.Create(rect,10))
			using(GraphicsPath square=RoundedRectangle.Create(rect,10,RoundedRectangle.RectangleCorners.None))
			using(GraphicsPath topLeft=RoundedRectangle.Create(rect,10,RoundedRectangle.RectangleCorners.TopLeft))
			{
				Assert.Equal(new RectangleF(10,20,100,50),rounded.GetBounds());
				Assert.Equal(new RectangleF(10,20,100,50),square.GetBounds());
				// (11,21) lies one pixel inside the top-left corner, inside the part a radius of
				// 10 cuts away.
				Assert.False(rounded.IsVisible(11,21));
				Assert.True(rounded.IsVisible(60,45));
				Assert.True(square.IsVisible(11,21));
				Assert.False(topLeft.IsVisible(11,21));
				// With only the top-left corner rounded, a point just inside the bottom-right
				// corner stays inside the path.
				Assert.True(topLeft.IsVisible(108,68));
			}
		}
	}
}
