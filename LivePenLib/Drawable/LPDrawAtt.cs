/*
 * A value-type bundle of drawing settings that CLPStroke and the command history store by copy;
 * Set fills the tool, size, color, text, font and laser time but leaves the DPI, zoom and
 * editor-mode fields as they were.
 */
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace LivePenLib.Drawable
{
    [ComVisible(false)]
    public struct LPDrawAtt
    {
        public CLPType.EDRAW_TYPE m_nType;
        public int m_nSize;
        public System.Windows.Media.Color m_sColor;
        public string m_strText;
        public string m_strFont;
        public int m_nLaserTime;

        public double m_dDPIFactor;
        public double m_ImgEditorZoomRatio;
        public bool m_bImgEditorMode;

        public void Set(CLPType.EDRAW_TYPE nType, int nSize, int nColor, string strText, string strFont, int nLaserTime)
        {
            m_nType = nType;
            m_nSize = nSize;
            SetColor(nColor);
            m_strText = strText;
            m_strFont = strFont;
            m_nLaserTime = nLaserTime;
        }

        /// <summary>
        /// FromArgb reads nColor as ARGB and its alpha is then dropped, so the result is always
        /// opaque, e.g. 0x00FF0000 becomes opaque red.
        /// </summary>
        public void SetColor(int nColor)
        {          
            System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(nColor);
            m_sColor = System.Windows.Media.Color.FromRgb(drawingColor.R, drawingColor.G, drawingColor.B);            
        }

        public System.Windows.Media.Color GetColor()
        {
            return m_sColor;
        }
    }
}
