/*
 * A WPF stroke that draws a shape, text or numbered badge chosen by its LPDrawAtt instead of
 * freehand ink. DrawCore builds one brush and pen from the stored color and size, uses the passed
 * drawing attributes only for a null check, and branches on the draw type; types without a branch
 * draw nothing. What each stylus point means depends on the type: lines and arrows use points 0
 * and 1, rectangles and ellipses take points 0 and 2 as opposite corners through GetRect, and
 * numbers use points 0, 1 and 3.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace LivePenLib.Drawable
{
    [ComVisible(false)]
    public class CLPStroke : Stroke
    {
        /// <summary>
        /// Copied in at construction; since LPDrawAtt is a struct, later changes to the caller's
        /// value do not reach this stroke.
        /// </summary>
        private LPDrawAtt m_sDrawAtt;

        public CLPStroke(StylusPointCollection stylusPts,LPDrawAtt sDrawAtt)
            : base(stylusPts)
        {
            m_sDrawAtt = sDrawAtt;
            StylusPoints = stylusPts;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            if (null == drawingAttributes)
            {
                throw new ArgumentNullException("drawingAttributes");
            }
   
            
            SolidColorBrush brush = new SolidColorBrush(m_sDrawAtt.m_sColor);
            // The pen's thickness is m_nSize itself, in WPF device-independent units.
            Pen pen = new Pen(brush, m_sDrawAtt.m_nSize);    
            
            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_RECTANGE)
            {
                Rect rect = GetRect(); 

                drawingContext.DrawRectangle(null, pen, rect);
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_ELLIPSE)
            {
                Rect rect = GetRect();
                // The ellipse is inscribed in the rect, e.g. the rect (20,10) with width 30 and
                // height 40 gives center (35,30) and radii 15 and 20.
                Point center = new Point((rect.X + (rect.Width / 2)), (rect.Y + (rect.Height / 2)));

                drawingContext.DrawEllipse( null , pen , center , (rect.Width/2) ,(rect.Height/2) );
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE)
            {
                drawingContext.DrawLine(pen, StylusPoints[0].ToPoint(), StylusPoints[1].ToPoint());
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_TEXT)
            {                
                Typeface typeface = new Typeface(m_sDrawAtt.m_strFont);

                // Text size grows with pen size: an m_nSize of 4 gives 16, which the next line
                // scales by 4/3 to about 21.33.
                double dScreenFontSize = m_sDrawAtt.m_nSize + 12;

                double dFontSize = 1.3333334f * dScreenFontSize;

                FormattedText formattedText = new FormattedText(m_sDrawAtt.m_strText , System.Globalization.CultureInfo.CurrentUICulture , FlowDirection.LeftToRight , typeface , dFontSize , brush); 
                                 
                //Stroke第一點為文字左上端的位置                
                drawingContext.DrawText(formattedText, StylusPoints[0].ToPoint());

            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW)
            {                
                // Skipped when both points are the same, where the shaft has no length and the
                // head's angle would be arbitrary.
                if (StylusPoints[0].ToPoint() != StylusPoints[1].ToPoint())
                {
                    StreamGeometry geometry = new StreamGeometry(); 
                    geometry.FillRule = FillRule.EvenOdd; 
                    using (StreamGeometryContext ctx = geometry.Open())
                    {
                        InternalDrawArrowGeometry(ctx);
                    }
                    geometry.Freeze(); 
                    drawingContext.DrawGeometry(null, pen, geometry);   
                }
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
            {
                // The badge circle uses the stroke color at alpha 128 of 255, i.e. half opacity.
                brush.Color = System.Windows.Media.Color.FromArgb(128,m_sDrawAtt.m_sColor.R, m_sDrawAtt.m_sColor.G, m_sDrawAtt.m_sColor.B);
                // Center x comes from points 0 and 3 and center y from points 0 and 1, e.g. point
                // 0 at (10,10), point 1 at (10,50) and point 3 at (50,10) give center (30,30).
                Point center = new Point(StylusPoints[0].ToPoint().X + ((StylusPoints[3].ToPoint().X - StylusPoints[0].ToPoint().X) / 2)
                            , StylusPoints[0].ToPoint().Y + ((StylusPoints[1].ToPoint().Y - StylusPoints[0].ToPoint().Y) / 2));
                // The radius uses integer division: an m_nSize of 20 gives 20/8+12 = 14, and any
                // size below 8 gives 12.
                drawingContext.DrawEllipse(brush , null , center,  m_sDrawAtt.m_nSize/8 + 12 , m_sDrawAtt.m_nSize/8+12);

                Typeface typeface = new Typeface(m_sDrawAtt.m_strFont);

                // Create the initial formatted text string.
                double dScreenFontSize = m_sDrawAtt.m_nSize/8 + 6;                

                // An m_nSize of 20 gives 20/8+6 = 8 before this line, then about 10.67 after
                // scaling by 4/3.
                double dFontSize = 1.3333334f * dScreenFontSize; 

                FormattedText formattedText = new FormattedText(m_sDrawAtt.m_strText ,
                                System.Globalization.CultureInfo.CurrentUICulture ,
                                FlowDirection.LeftToRight , typeface , dFontSize ,
                                Brushes.White);

                
                // Subtracting the measured text width and height centers the white label in the
                // same box as the circle.
                Point textpoint = new Point(StylusPoints[0].ToPoint().X + ((StylusPoints[3].ToPoint().X - StylusPoints[0].ToPoint().X - formattedText.Width) / 2)
                        , StylusPoints[0].ToPoint().Y + ((StylusPoints[1].ToPoint().Y - StylusPoints[0].ToPoint().Y - formattedText.Height) / 2));

                // Draw the formatted text string to the DrawingContext of the control.
                drawingContext.DrawText(formattedText, textpoint);
            } 
            pen.Freeze();
            brush.Freeze();
        }

        /// <summary>
        /// Turns two corner points into a rect with non-negative width and height, e.g. (50,10) and
        /// (20,40) give X 20, Y 10, width 30 and height 30. For lines and arrows the second corner
        /// is point 1, for other types point 2.
        /// </summary>
        private Rect GetRect()
        {
            Rect rect = new Rect(0, 0, 0, 0); 
            Point point1 = StylusPoints[0].ToPoint();
            Point point2;
            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE)
            {
                point2 = StylusPoints[1].ToPoint();					
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW)
            {
                point2 = StylusPoints[1].ToPoint();
            }
            else
            {
                point2 = StylusPoints[2].ToPoint();					
            }
            
            if (point1.X < point2.X) 
            {
                rect.X = point1.X;
                rect.Width = point2.X - rect.X;
            } 
            else 
            {
                rect.X = point2.X;
                rect.Width = point1.X - rect.X;
            }
            if (point1.Y < point2.Y) 
            {
                rect.Y =  point1.Y;
                rect.Height = point2.Y - rect.Y;
            } 
            else 
            {
                rect.Y = point2.Y;
                rect.Height = point1.Y - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// ang points from the tip back toward the start. Each barb is the vector (size, size) or
        /// (size, -size) rotated by ang, so the two barbs sit 45 degrees either side of the shaft,
        /// each with length size times the square root of two.
        /// </summary>
        private void InternalDrawArrowGeometry(StreamGeometryContext context)
        {
            int size = m_sDrawAtt.m_nSize * 2;

            Point startPt = StylusPoints[0].ToPoint();
            Point endPt = StylusPoints[1].ToPoint();

            double ang = Math.Atan2(startPt.Y - endPt.Y, startPt.X - endPt.X);
            double sinus = Math.Sin(ang);
            double cosinus = Math.Cos(ang);

            // E.g. an m_nSize of 3 (size 6), start (0,0) and end (100,0): ang is pi, so p1 is
            // (94,-6) and p2 is (94,6).
            Point p1 = new Point(endPt.X + (size * cosinus - size * sinus) , endPt.Y + (size * sinus + size * cosinus));
            Point p2 = new Point(endPt.X + (size * cosinus + size * sinus) , endPt.Y - (size * cosinus - size * sinus));
            
            context.BeginFigure(startPt , true, false);
            context.LineTo(endPt, true, true);
            context.LineTo(p1, true, true);
            // This segment returns to the tip without stroking, so the second barb is drawn from
            // the tip.
            context.LineTo(endPt, true, false);
            context.LineTo(p2, true, true);
            context.LineTo(endPt, true, true);
        }

        /// <summary>
        /// Same shaft and tip barbs as InternalDrawArrowGeometry, plus the mirrored barbs p3 and p4
        /// at the start point, giving a head at each end; the figure is begun as filled and closed.
        /// </summary>
        private void InternalDoubleDrawArrowGeometry(StreamGeometryContext context)
        {
            int size = m_sDrawAtt.m_nSize * 2;
            
            Point startPt = StylusPoints[0].ToPoint();
            Point endPt = StylusPoints[1].ToPoint();

            double ang = Math.Atan2(startPt.Y - endPt.Y, startPt.X - endPt.X);
            double sinus = Math.Sin(ang);
            double cosinus = Math.Cos(ang);

            Point p1 = new Point(endPt.X + (size * cosinus - size * sinus), endPt.Y + (size * sinus + size * cosinus));
            Point p2 = new Point(endPt.X + (size * cosinus + size * sinus), endPt.Y - (size * cosinus - size * sinus));


            Point p3 = new Point(startPt.X - (size * cosinus - size * sinus) , startPt.Y - (size * sinus + size * cosinus));
            Point p4 = new Point(startPt.X - (size * cosinus + size * sinus) ,startPt.Y + (size * cosinus - size * sinus));

            
            context.BeginFigure(startPt , true, true);
            context.LineTo(endPt, true, true);
            context.LineTo(p1, true, true);
            context.LineTo(endPt, true, false);
            context.LineTo(p2, true, true);
            context.LineTo(endPt, true, true);
            context.LineTo(startPt, true, true);

            context.LineTo(p3, true, true);
            context.LineTo(startPt, true, false);
            context.LineTo(p4, true, true);
            context.LineTo(startPt, true, true);
        }

       	/// <summary>
       	/// Returns a copy, because LPDrawAtt is a struct.
       	/// </summary>
       	public LPDrawAtt GetDrawAtt()
        {
            return m_sDrawAtt; 
        }

        /// <summary>
        /// Scales by the DPI factor, then divides by the image editor zoom, e.g. a factor of 1.5, a
        /// zoom of 2 and a value of 10 give 15, then 7.5; a zoom of 0 gives infinity.
        /// </summary>
        double AdaptSizeOffset(double value)
        {
            value = DPIScaleDouble(value);

            value /= m_sDrawAtt.m_ImgEditorZoomRatio; 

            return value; 
        }

        double DPIScaleDouble(double value) 
        {
            // A factor of exactly 1.0 leaves the value as is. Any other factor rounds the product
            // half up to a whole number, e.g. 1.25 times 3 = 3.75 becomes 4. For negative products
            // the cast truncates toward zero, so -3.75 becomes -3.
            value = m_sDrawAtt.m_dDPIFactor == 1.0 ? value : (int)(0.5 + m_sDrawAtt.m_dDPIFactor * value);
            return value;
        }
    }
}
