using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Common.UIControls
{
   /// <summary>
   /// Abstract only so that it serves as a holder for the static Create overloads; there is no
   /// instance state.
   /// </summary>
   public abstract class RoundedRectangle
   {
       // This is a static public method that will return a correctly
       // configured GraphicsPath.  This should be the only way that GraphicsPath's
       // of this type are created.
       // X - The X coordinate of the upper-left corner of the rectangle.
       // Y - The Y coordinate of the upper-left corner of the rectangle.
       // width - The total width for the rectangle.
       // height - The total height for the rectangle.
       // radius - The radius to use for the corners.
       public static GraphicsPath Create(int x, int y, int width,
           int height, int radius, RectangleCorners corners)
       {
           // The right side of the rectangle
           int RightSide = x + width;
           // The bottom side of the rectangle
           int BottomSide = y + height;
           // The inside of the right side (left side of the right corners)
           int InsideRightSide = RightSide - radius;
           // The inside of the bottom (the top of the bottom corners)
           int InsideBottom = BottomSide - radius;
           // The inside of the left side (the right side of the left corners)
           int InsideLeftSide = x + radius;
           // The inside of the top (the bottom of the top corners)
           int InsideTop = y + radius;
           // The diameter of the arc drawn to create the rounded corners
           int diameter = radius * 2;
           // The X coordinate of the right corners
           int RightArcX = RightSide - diameter;
           // The Y coordinate of the bottom corners
           int BottomArcY = BottomSide - diameter;
           // The GraphicsPath that is returned
           GraphicsPath graphPath = new GraphicsPath();
           // The outline is traced clockwise from the top-left. Each segment starts where the
           // previous one ends, so each corner branch must leave the pen at the same point as the
           // other branch would.
           graphPath.StartFigure();
           // The top-left corner
           if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
           {
               // GDI+ measures angles clockwise from the positive x-axis. This arc runs from (x,
               // InsideTop) to (InsideLeftSide, y). With x=10, y=10, radius=5 that is (10,15) to
               // (15,10).
               graphPath.AddArc(x, y, diameter, diameter, 180, 90);
           }
           else
           {
               // A square corner is drawn as two lines through the corner point. They share their
               // endpoints with the arc they replace, so the straight edges stay identical in both
               // modes.
               graphPath.AddLine(x, InsideTop, x, y);
               graphPath.AddLine(x, y, InsideLeftSide, y);
           }
           graphPath.AddLine(InsideLeftSide, y, InsideRightSide, y);
           // The top-right corner
           if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
           {
               // Arcs sit in a diameter-sized box inset from the right edge. With x=10, width=100,
               // radius=5, RightArcX = 100 and InsideRightSide = 105.
               graphPath.AddArc(RightArcX, y, diameter, diameter, 270, 90);
           }
           else
           {
               graphPath.AddLine(InsideRightSide, y, RightSide, y);
               graphPath.AddLine(RightSide, y, RightSide, InsideTop);
           }
           graphPath.AddLine(RightSide, InsideTop, RightSide, InsideBottom);
           // The bottom-right corner
           if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
           {
               graphPath.AddArc(RightArcX, BottomArcY, diameter, diameter,
                   0, 90);
           }
           else
           {
               graphPath.AddLine(RightSide, InsideBottom, RightSide, BottomSide);
               graphPath.AddLine(RightSide, BottomSide, InsideRightSide, BottomSide);
           }
           graphPath.AddLine(InsideRightSide, BottomSide, InsideLeftSide, BottomSide);
           // The bottom-left corner
           if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
           {
               graphPath.AddArc(x, BottomArcY, diameter, diameter, 90, 90);
           }
           else
           {
               graphPath.AddLine(InsideLeftSide, BottomSide, x, BottomSide);
               graphPath.AddLine(x, BottomSide, x, InsideBottom);
           }
           graphPath.AddLine(x, InsideBottom, x, InsideTop);
           // Joins the last point of the left edge back to the first point of the figure.
           graphPath.CloseFigure();
           return graphPath;
       }
       /// <summary>
       /// The corner radius should not exceed half the width or height. Otherwise the inside
       /// coordinates cross over and the straight edges run backwards.
       /// </summary>
       public static GraphicsPath Create(Rectangle rect, int radius,
           RectangleCorners c)
       {
           return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
       }
       // This static public method returns a rounded rectangle
       // with all corners rounded.
       public static GraphicsPath Create(int x, int y, int width,
           int height, int radius)
       {
           return Create(x, y, width, height, radius,
               RectangleCorners.All);
       }
       public static GraphicsPath Create(Rectangle rect, int radius)
       {
           return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
       }
       // This static public method returns a rounded rectangle
       // with all corners rounded and a default radius of 5 pixels.
       public static GraphicsPath Create(int x, int y, int width,
           int height)
       {
           // Default radius of 5 pixels with all four corners rounded.
           return Create(x, y, width, height, 5);
       }
       public static GraphicsPath Create(Rectangle rect)
       {
           return Create(rect.X, rect.Y, rect.Width, rect.Height);
       }
       // This enumeration is used to indicate which corners
       // should be rounded in the rectangle
       /// <summary>
       /// Values are separate bits so that corners can be OR-ed together; All equals 15.
       /// </summary>
       [Flags]
       public enum RectangleCorners
       {
           None = 0,
           TopLeft = 1,
           TopRight = 2,
           BottomLeft = 4,
           BottomRight = 8,
           All = 1 + 2 + 4 + 8
       }
   }
}
