/*
 * A WPF ink stroke that paints a stored image instead of ink: DrawCore puts the image's top-left
 * corner at the first stylus point and sizes it to the image's own Width and Height.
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
    public class CLPBitmapStroke : Stroke
    {
        private ImageSource m_cImgSrc; 

        public CLPBitmapStroke(StylusPointCollection stylusPts, ImageSource cImageSrc)
            : base(stylusPts)
        {
            m_cImgSrc = cImageSrc; 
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

            // Without an image the stroke draws nothing; the drawing attributes are checked but
            // not used.
            if (m_cImgSrc != null)
            {
                // E.g. a 64 by 32 image with its first point at (10,20) fills the rect from
                // (10,20) to (74,52).
                Rect rt = new Rect(StylusPoints[0].X, StylusPoints[0].Y, m_cImgSrc.Width, m_cImgSrc.Height); 


                drawingContext.DrawImage(m_cImgSrc, rt);
            }
        }
    }
}
