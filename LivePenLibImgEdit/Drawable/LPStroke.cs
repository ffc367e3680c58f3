/*
 * Defines the drawing attributes of one shape and a WPF stroke that renders them. LPDrawAtt
 * bundles shape type, size, RGB colour, text, font and laser time. CLPStroke copies one at
 * construction, and DrawCore dispatches on the type to draw a rectangle, ellipse, line, text,
 * single-headed arrow or numbered badge. Colour, width and shape come from the LPDrawAtt rather
 * than the DrawingAttributes passed in. Each type reads fixed stylus-point indices: lines and
 * arrows use 0 and 1, rectangles and ellipses 0 and 2, text 0, and numbers 0, 1 and 3.
 */
namespace LivePenLibImgEdit.Drawable
{
    using System;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Runtime.InteropServices;
    using System.Windows.Media;

    /// <summary>
    /// As a struct it is copied on assignment, so CLPStroke and StrokesAddedOrRemovedCI each keep
    /// their own snapshot of the attributes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct LPDrawAtt
    {
        public CLPType.EDRAW_TYPE m_nType;
        public int m_nSize;
        public System.Windows.Media.Color m_sColor;
        public String m_strText;
        public String m_strFont;
        public int m_nLaserTime;
        public double m_dDPIFactor;
        public double m_ImgEditorZoomRatio;
        public bool m_bImgEditorMode;
        /// <summary>
        /// Leaves the DPI factor, zoom ratio and editor-mode fields unchanged.
        /// </summary>
        public void Set(CLPType.EDRAW_TYPE nType, int nSize, int nColor, String strText, String strFont, int nLaserTime)
        {
            m_nType = nType;
            m_nSize = nSize;
            SetColor(nColor);
            m_strText = strText;
            m_strFont = strFont;
            m_nLaserTime = nLaserTime;
        }
        /// <summary>
        /// nColor is read as a packed ARGB value and its alpha byte is dropped, so the stored
        /// colour is always opaque; e.g. 0x80FF0000 becomes opaque red (255,0,0).
        /// </summary>
        public void SetColor(int nColor)
        {
            System.Drawing.Color c = System.Drawing.Color.FromArgb(nColor);
            m_sColor = System.Windows.Media.Color.FromRgb(c.R, c.G, c.B);
        }
        public Color GetColor()
        {
            return m_sColor;
        }
    }

    [ComVisible(false)]
    public class CLPStroke : Stroke
    {
        private LPDrawAtt m_sDrawAtt = new LPDrawAtt();
        public CLPStroke(StylusPointCollection stylusPts, LPDrawAtt sDrawAtt) : base(stylusPts)
        {
            m_sDrawAtt = sDrawAtt;
            StylusPoints = stylusPts;
        }
        /// <summary>
        /// A new brush and pen are built on each render, with the pen width taken directly from
        /// m_nSize; an unrecognised type draws nothing.
        /// </summary>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext)
                throw new ArgumentNullException("drawingContext");
            if (null == drawingAttributes)
                throw new ArgumentNullException("drawingAttributes");

            SolidColorBrush brush = new SolidColorBrush(m_sDrawAtt.m_sColor);
            Pen pen = new Pen(brush, m_sDrawAtt.m_nSize);
            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_RECTANGE)
            {
                Rect rc = GetRect();
                drawingContext.DrawRectangle(null, pen, rc);
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_ELLIPSE)
            {
                Rect rc = GetRect();
                Point center = new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
                drawingContext.DrawEllipse(null, pen, center, rc.Width / 2, rc.Height / 2);
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE)
            {
                drawingContext.DrawLine(pen, StylusPoints[0].ToPoint(), StylusPoints[1].ToPoint());
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_TEXT)
            {
                Typeface face = new Typeface(m_sDrawAtt.m_strFont);
                // Example: m_nSize 3 gives 15 points, which is 20 device-independent pixels.
                double emSize = (m_sDrawAtt.m_nSize + 12) * (4f / 3f);  // Formula: emSize = fontsize(point)/72*96
                FormattedText ft = new FormattedText(m_sDrawAtt.m_strText, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, face, emSize, brush);

                drawingContext.DrawText(ft, StylusPoints[0].ToPoint());
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW)
            {
                // A zero-length arrow draws nothing.
                if (StylusPoints[0].ToPoint() != StylusPoints[1].ToPoint())
                {
                    StreamGeometry streamgeo = new StreamGeometry();
                    streamgeo.FillRule = FillRule.EvenOdd;
                    using (StreamGeometryContext ctx = streamgeo.Open())
                    {
                        InternalDrawArrowGeometry(ctx);
                    }
                    streamgeo.Freeze();
                    drawingContext.DrawGeometry(null, pen, streamgeo);
                }
            }
            else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
            {
                // Changing brush.Color is possible here because the brush is not frozen until
                // after drawing. The badge is a disc at alpha 128 with radius m_nSize + 12,
                // centred halfway from point 0 to point 3 in X and from point 0 to point 1 in Y.
                brush.Color = System.Windows.Media.Color.FromArgb(128, m_sDrawAtt.m_sColor.R, m_sDrawAtt.m_sColor.G, m_sDrawAtt.m_sColor.B);
                Point center = new Point(StylusPoints[0].ToPoint().X + (StylusPoints[3].ToPoint().X - StylusPoints[0].ToPoint().X) / 2, StylusPoints[0].ToPoint().Y + (StylusPoints[1].ToPoint().Y - StylusPoints[0].ToPoint().Y) / 2);
                drawingContext.DrawEllipse(brush, null, center, m_sDrawAtt.m_nSize + 12, m_sDrawAtt.m_nSize + 12);

                Typeface face = new Typeface(m_sDrawAtt.m_strFont);
                // Digits use m_nSize + 6 points in white, e.g. size 3 gives 9 pt, or 12 pixels.
                double emSize = (m_sDrawAtt.m_nSize + 6) * (4f / 3f);  // Formula: emSize = fontsize(point)/72*96
                FormattedText ft = new FormattedText(m_sDrawAtt.m_strText, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, face, emSize, Brushes.White);
                // Centres the measured text in the same box, then shifts it one pixel up and left.
                // Example: a box from 0 to 40 both ways with text 10 wide and 14 high puts it at
                // (14, 12).
                Point p = new Point(StylusPoints[0].ToPoint().X + ((StylusPoints[3].ToPoint().X - StylusPoints[0].ToPoint().X) - ft.Width) / 2 - 1, StylusPoints[0].ToPoint().Y + ((StylusPoints[1].ToPoint().Y - StylusPoints[0].ToPoint().Y) - ft.Height) / 2 - 1);

                drawingContext.DrawText(ft, p);
            }

            pen.Freeze();
            brush.Freeze();
        }
        /// <summary>
        /// Orders the two corners so width and height are never negative, whichever way the user
        /// dragged, which also keeps Rect from rejecting a negative size. Example: start (50,40)
        /// and end (10,60) give X 10, Y 40, width 40, height 20.
        /// </summary>
        private Rect GetRect()
        {
            Rect rc = new Rect(0, 0, 0, 0);

            Point start = StylusPoints[0].ToPoint();
            Point end = (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE || m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW) ? StylusPoints[1].ToPoint() : StylusPoints[2].ToPoint();
            if (start.X < end.X)
            {
                rc.X = start.X;
                rc.Width = end.X - rc.X;
            }
            else
            {
                rc.X = end.X;
                rc.Width = start.X - rc.X;
            }
            if (start.Y < end.Y)
            {
                rc.Y = start.Y;
                rc.Height = end.Y - rc.Y;
            }
            else
            {
                rc.Y = end.Y;
                rc.Height = start.Y - rc.Y;
            }

            return rc;
        }
        /// <summary>
        /// Each barb is nArrow times the square root of 2 long, at 45 degrees either side of the
        /// shaft, and points back along the end-to-start direction. Example: start (0,0), end
        /// (100,0), size 2 gives nArrow 4, an angle of pi, c = -1 and s = 0, so the barbs sit at
        /// (96,-4) and (96,4).
        /// </summary>
        private void InternalDrawArrowGeometry(StreamGeometryContext context)
        {
            int nArrow = m_sDrawAtt.m_nSize * 2;
            Point startPt = StylusPoints[0].ToPoint();
            Point endPt = StylusPoints[1].ToPoint();

            double radians = Math.Atan2(startPt.Y - endPt.Y, startPt.X - endPt.X);
            double s = Math.Sin(radians);
            double c = Math.Cos(radians);

            Point pt2 = new Point(endPt.X + (nArrow * c - nArrow * s), endPt.Y + (nArrow * s + nArrow * c)); //Upper side
            Point pt3 = new Point(endPt.X + (nArrow * c + nArrow * s), endPt.Y - (nArrow * c - nArrow * s)); //Lower side

            // The open path runs start, tip, upper barb, back to tip, lower barb, tip, with every
            // segment stroked.
            context.BeginFigure(startPt, true, false);
            context.LineTo(endPt, true, true);
            context.LineTo(pt2, true, true);
            context.LineTo(endPt, true, false);
            context.LineTo(pt3, true, true);
            context.LineTo(endPt, true, true);
        }
        /// <summary>
        /// Builds the same head at the end point plus a mirrored head at the start point, in a
        /// figure marked closed.
        /// </summary>
        private void InternalDoubleDrawArrowGeometry(StreamGeometryContext context)
        {
            int nArrow = m_sDrawAtt.m_nSize * 2;
            Point startPt = StylusPoints[0].ToPoint();
            Point endPt = StylusPoints[1].ToPoint();

            double radians = Math.Atan2(startPt.Y - endPt.Y, startPt.X - endPt.X);
            double s = Math.Sin(radians);
            double c = Math.Cos(radians);

            Point pt2 = new Point(endPt.X + (nArrow * c - nArrow * s), endPt.Y + (nArrow * s + nArrow * c)); //Upper side
            Point pt3 = new Point(endPt.X + (nArrow * c + nArrow * s), endPt.Y - (nArrow * c - nArrow * s)); //Lower side
            Point pt4 = new Point(startPt.X - (nArrow * c - nArrow * s), startPt.Y - (nArrow * s + nArrow * c)); //Upper side
            Point pt5 = new Point(startPt.X - (nArrow * c + nArrow * s), startPt.Y + (nArrow * c - nArrow * s)); //Lower side

            context.BeginFigure(startPt, true, true);
            context.LineTo(endPt, true, true);
            context.LineTo(pt2, true, true);
            context.LineTo(endPt, true, false);
            context.LineTo(pt3, true, true);
            context.LineTo(endPt, true, true);
            context.LineTo(startPt, true, true);
            context.LineTo(pt4, true, true);
            context.LineTo(startPt, true, false);
            context.LineTo(pt5, true, true);
            context.LineTo(startPt, true, true);
        }
        /// <summary>
        /// Returns a copy of the struct, so changing the result does not alter the stroke.
        /// </summary>
        public LPDrawAtt GetDrawAtt()
        {
            return m_sDrawAtt;
        }
    }
}
