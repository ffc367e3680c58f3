/*
 * Provides an ink stroke that paints a bitmap instead of an ink line, placing the image given at
 * construction with its top-left corner on the first stylus point.
 */
namespace LivePenLibImgEdit.Drawable
{
    using System;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Runtime.InteropServices;
    using System.Windows.Media;

    [ComVisible(false)]
    public class CLPBitmapStroke : Stroke
    {
        private ImageSource m_cImgSrc = null;
        public CLPBitmapStroke(StylusPointCollection stylusPts, ImageSource cImageSrc) : base(stylusPts)
        {
            m_cImgSrc = cImageSrc;
        }
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext)
                throw new ArgumentNullException("drawingContext");
            if (null == drawingAttributes)
                throw new ArgumentNullException("drawingAttributes");

            if (m_cImgSrc != null)
            {
                // Size comes from the image's own Width and Height, so stylus points after the
                // first do not affect the drawn rectangle; a null image draws nothing.
                Rect rc = new Rect(StylusPoints[0].X, StylusPoints[0].Y , m_cImgSrc.Width, m_cImgSrc.Height);
                drawingContext.DrawImage(m_cImgSrc, rc);
            }
            
        }
    }
}
