using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;


namespace Common.Printers
{
    public class PrintersCommon : System.Drawing.Printing.PrintDocument 
    {

        /// <summary>
        /// The cache is static and shared by every call. Fonts are compared by reference, so an
        /// equal but separate Font instance triggers a new measurement.
        /// </summary>
        private static Font lastFont;
        private static float lastSpacing;
                
        public static System.Drawing.SizeF Measure(System.Drawing.Printing.PrintPageEventArgs e,
                string text, System.Drawing.Font font)
        {
            // This the most expensive operation, so we only do it
            // when the font changes.
            if (font != lastFont)
            {
                // We will only look at the height of one one-line string
                //  in our calculation.
                lastFont = font;
                // The sample has both ascenders and descenders, so its height covers a full text
                // line.
                lastSpacing = e.Graphics.MeasureString("Abcgq", font).Height;
            }

            // Split the multi-line string based on the newline ('~') character
            string[] lines = text.Split('~');
            float maxWidth = 0F;
            // Find the largest width of the lines
            foreach (string s in lines)
            {
                float width = e.Graphics.MeasureString(s, font).Width;
                if (width > maxWidth)
                    maxWidth = width;
            }

            // The line pitch is 80% of the measured height, plus a 0.2 margin. Example: 3 lines
            // with spacing 20 give 0.8*3*20+0.2 = 48.2. PrintAt steps by the same 0.8 pitch.
            return new System.Drawing.SizeF(maxWidth,
                .8F * lines.Length * lastSpacing + .2F);
        }

        public static void PrintAt(System.Drawing.Printing.PrintPageEventArgs e,
            string text, System.Drawing.Font font, float x, float y,
            float width, float height, Alignment horizAlignment,
            VertAlignment vertAlignment)
        {
            // This must run before the drawing loop because it sets lastSpacing, which is used for
            // the line advance.
            SizeF size = Measure(e, text, font);
            // Split the multi-line string based on the newline ('~') character
            string[] lines = text.Split('~');

            // Calling measureString is the most expensive operation in PrintAt, 
            //  so we only do it as necessary.
            if (height <= size.Height)
                vertAlignment = VertAlignment.Top;

            //  Holds the y coordinate of where the line should be printed
            //   It is initialized for VertAlignment.Top.
            float locV = y;

            // When the text is at least as tall as the box, top alignment is forced. Middle or
            // bottom alignment would then start the text above y.
            switch (vertAlignment)
            {
                case VertAlignment.Middle:
                    locV = y + (height - size.Height) / 2;
                    break;
                case VertAlignment.Bottom:
                    locV = y + (height - size.Height);
                    break;
            }

            foreach (string s in lines)
            {
                //  Holds the x coordinate of where the line should be printed
                //   It is initialized for HorizAlignment.Left.
                float locH = x;
                switch (horizAlignment)
                {
                    case Alignment.Center:
                        // Each line is aligned on its own width, not on the widest line.
                        locH = x + (width - e.Graphics.MeasureString(s, font).Width) / 2;
                        break;
                    case Alignment.Right:
                        locH = x + width - e.Graphics.MeasureString(s, font).Width;
                        break;
                }

                e.Graphics.DrawString(s, font, Brushes.Black, new PointF(locH, locV));

                locV += .8f * lastSpacing;
            }
        }
    }
}
