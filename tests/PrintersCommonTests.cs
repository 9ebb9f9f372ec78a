/*
 * Checks PrintersCommon.Measure and PrintAt by drawing on a bitmap's Graphics wrapped in
 * PrintPageEventArgs and finding where the ink landed. A tilde splits the text into lines, and
 * each line is aligned within the box given.
 */
using System.Drawing;
using System.Drawing.Printing;
using Common.Printers;
using Xunit;

namespace Common.Tests
{
	public class PrintersCommonTests
	{
		private const int PageWidth=400;
		private const int PageHeight=200;
		/// <summary>
		/// Pixel units make the font size count in bitmap pixels.
		/// </summary>
		private static readonly Font font=new Font(FontFamily.GenericSansSerif,20f,GraphicsUnit.Pixel);

		// Prints on a bitmap that stands in for the printer's page and returns the inked area.
		private static Rectangle Print(string text,Alignment horizontal,VertAlignment vertical,float height)
		{
			using(Bitmap page=new Bitmap(PageWidth,PageHeight))
			using(Graphics graphics=Graphics.FromImage(page))
			{
				graphics.Clear(Color.White);
				Rectangle bounds=new Rectangle(0,0,PageWidth,PageHeight);
				PrintersCommon.PrintAt(new PrintPageEventArgs(graphics,bounds,bounds,null),text,font,0,0,PageWidth,height,horizontal,vertical);
				// The box starts inverted so the first dark pixel sets all four sides.
				int left=PageWidth,top=PageHeight,right=-1,bottom=-1;
				for(int y=0;y<PageHeight;y++)
					for(int x=0;x<PageWidth;x++)
						if(page.GetPixel(x,y).R<128)
						{
							left=System.Math.Min(left,x);
							right=System.Math.Max(right,x);
							top=System.Math.Min(top,y);
							bottom=System.Math.Max(bottom,y);
						}
				// FromLTRB takes exclusive right and bottom edges, hence the +1.
				return Rectangle.FromLTRB(left,top,right+1,bottom+1);
			}
		}

		[Fact]
		public void Measure_TakesWidestLineAndCountsLines()
		{
			using(Bitmap page=new Bitmap(10,10))
			using(Graphics graphics=Graphics.FromImage(page))
			{
				PrintPageEventArgs e=new PrintPageEventArgs(graphics,Rectangle.Empty,Rectangle.Empty,null);
				SizeF one=PrintersCommon.Measure(e,"WWWW",font);
				SizeF two=PrintersCommon.Measure(e,"i~WWWW",font);
				// Width is that of the widest line, not of the whole string with its tilde.
				Assert.Equal(one.Width,two.Width);
				// Two lines measure twice one line's height less 0.2.
				Assert.Equal(2*one.Height-.2f,two.Height,3);
			}
		}

		[Fact]
		public void PrintAt_SplitsLinesAndAligns()
		{
			Rectangle oneLine=Print("III",Alignment.Left,VertAlignment.Top,PageHeight);
			Rectangle twoLines=Print("III~III",Alignment.Left,VertAlignment.Top,PageHeight);
			Assert.Equal(oneLine.Width,twoLines.Width);
			// A second line makes the ink more than 1.5 times taller without widening it.
			Assert.True(twoLines.Height>1.5*oneLine.Height);
			Assert.InRange(oneLine.Left,0,8);
			Assert.InRange(oneLine.Top,0,12);

			Rectangle right=Print("III",Alignment.Right,VertAlignment.Bottom,PageHeight);
			// Right and bottom alignment put the ink within 8 px of the right edge and 20 px of
			// the bottom.
			Assert.InRange(right.Right,PageWidth-8,PageWidth);
			Assert.InRange(right.Bottom,PageHeight-20,PageHeight);

			Rectangle center=Print("III",Alignment.Center,VertAlignment.Middle,PageHeight);
			// Left plus right near the page width means the ink's centre is within 3 px of the
			// page centre; likewise within 6 px vertically.
			Assert.InRange(center.Left+center.Right,PageWidth-6,PageWidth+6);
			Assert.InRange(center.Top+center.Bottom,PageHeight-12,PageHeight+12);

			// A box lower than the text prints from its top whatever the alignment.
			Assert.Equal(oneLine.Top,Print("III",Alignment.Left,VertAlignment.Bottom,5f).Top);
		}
	}
}
