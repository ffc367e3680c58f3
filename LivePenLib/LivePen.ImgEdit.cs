using System;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LivePenLib
{
    /// <summary>
    /// The image editor's pen layer: the members that CLivePenImgEditImp calls on the window
    /// beside those of the screen overlay. Canvas coordinates are image pixels; m_cGrid shows them
    /// at the host's zoom.
    /// </summary>
    public partial class CLivePen
    {
        private int m_nImageWidth;
        private int m_nImageHeight;
        private bool m_bRotate;

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Hands the host the pen layer as a GDI bitmap of the image size; nUndoStackUpdate is 1
        /// when the host is to record the merge as an undo step.
        /// </summary>
        public delegate int CallBackDrawImage(IntPtr pUserData, IntPtr hBitmap, int nUndoStackUpdate);

        /// <summary>
        /// Tells the host of a wheel turn and the pointer position in the window.
        /// </summary>
        public delegate int CallBackMouseWheel(IntPtr pUserData, int nDelta, int nPosX, int nPosY);

        /// <summary>
        /// Asks the host to erase the pixels of its image in the given rectangle, in canvas
        /// coordinates.
        /// </summary>
        public delegate int CallBackGetEraseRect(IntPtr pUserData, int nPosX, int nPosY, int nWidth, int nHeight);

        IntPtr m_pDrawImageUserData;
        CallBackDrawImage m_pCallBackDrawImage;
        IntPtr m_pMouseWheelUserData;
        CallBackMouseWheel m_pCallBackMouseWheel;
        IntPtr m_pEraseRectUserData;
        CallBackGetEraseRect m_pCallBackGetEraseRect;

        /// <summary>
        /// Registers the draw-image callback; a zero pointer unregisters it.
        /// </summary>
        public void RegCallBackDrawImage(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (pCBFunc != IntPtr.Zero)
            {
                m_pCallBackDrawImage = (CallBackDrawImage)Marshal.GetDelegateForFunctionPointer(pCBFunc, typeof(CallBackDrawImage));
                m_pDrawImageUserData = pUserData;
            }
            else
            {
                UnRegCallBackDrawImage();
            }
        }

        public void UnRegCallBackDrawImage()
        {
            m_pDrawImageUserData = IntPtr.Zero;
            m_pCallBackDrawImage = null;
        }

        /// <summary>
        /// Registers the mouse-wheel callback; a zero pointer unregisters it.
        /// </summary>
        public void RegCallBackMouseWheel(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (pCBFunc != IntPtr.Zero)
            {
                m_pCallBackMouseWheel = (CallBackMouseWheel)Marshal.GetDelegateForFunctionPointer(pCBFunc, typeof(CallBackMouseWheel));
                m_pMouseWheelUserData = pUserData;
            }
            else
            {
                m_pMouseWheelUserData = IntPtr.Zero;
                m_pCallBackMouseWheel = null;
            }
        }

        /// <summary>
        /// Registers the erase-rectangle callback; a zero pointer unregisters it.
        /// </summary>
        public void RegCallBackGetEraseRect(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (pCBFunc != IntPtr.Zero)
            {
                m_pCallBackGetEraseRect = (CallBackGetEraseRect)Marshal.GetDelegateForFunctionPointer(pCBFunc, typeof(CallBackGetEraseRect));
                m_pEraseRectUserData = pUserData;
            }
            else
            {
                m_pEraseRectUserData = IntPtr.Zero;
                m_pCallBackGetEraseRect = null;
            }
        }

        /// <summary>
        /// A wheel turn over the window goes to the host with the pointer position in the window,
        /// so the host can zoom its image around that point.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_pCallBackMouseWheel != null)
            {
                Point sPoint = e.GetPosition(this);
                m_pCallBackMouseWheel(m_pMouseWheelUserData, e.Delta, (int)sPoint.X, (int)sPoint.Y);
            }
        }

        /// <summary>
        /// In eraser mode, asks the host to erase the eraser square centred on sPoint, a canvas
        /// position.
        /// </summary>
        void SendEraseRect(Point sPoint)
        {
            if (m_pCallBackGetEraseRect != null && m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_ERASER)
            {
                StylusShape sShape = m_cInkCanvas.EraserShape;
                m_pCallBackGetEraseRect(m_pEraseRectUserData, (int)(sPoint.X - sShape.Width / 2), (int)(sPoint.Y - sShape.Height / 2),
                    (int)sShape.Width, (int)sShape.Height);
            }
        }

        /// <summary>
        /// Sets the eraser to an nSize square and, in eraser mode, shows the host's cursor. The
        /// cursor handle stays the caller's.
        /// </summary>
        public void SetEraserCursur(IntPtr hStampBit, IntPtr hStampCursor, int nSize)
        {
            m_cInkCanvas.EraserShape = new RectangleStylusShape(nSize, nSize);

            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_ERASER && hStampCursor != IntPtr.Zero)
            {
                m_cInkCanvas.Cursor = CursorInteropHelper.Create(new SafeFileHandle(hStampCursor, false));
            }
        }

        /// <summary>
        /// Shows the canvas at the host's zoom; the strokes stay in image pixels.
        /// </summary>
        public void ZoomRatio(double zoomRatio)
        {
            m_sDrawAtt.m_ImgEditorZoomRatio = zoomRatio;
            m_cGrid.LayoutTransform = new ScaleTransform(zoomRatio, zoomRatio);
        }

        public void SetImageSize(int width, int height, double dZoomFactor)
        {
            m_nImageWidth = width;
            m_nImageHeight = height;
            ZoomRatio(dZoomFactor);
        }

        /// <summary>
        /// While the image is shown turned by 90°, its width and height are used swapped.
        /// </summary>
        public void SetRotate(bool bRotate)
        {
            m_bRotate = bRotate;
        }

        /// <summary>
        /// Leaving the edit-pen mode sets the zoom back to 1:1.
        /// </summary>
        public void SetEditPenMode(bool bMode, int width, int height)
        {
            m_sDrawAtt.m_bImgEditorMode = bMode;
            m_nImageWidth = width;
            m_nImageHeight = height;

            if (bMode == false)
            {
                ZoomRatio(1.0);
            }
        }

        /// <summary>
        /// After the host has zoomed on a wheel turn, redraws the shape being dragged from where
        /// the pointer now is on the canvas.
        /// </summary>
        public void ReflectMouseWheelPos()
        {
            if (m_cCurStroke != null)
            {
                m_sMovePos = Mouse.GetPosition(m_cInkCanvas);
                OnShapeDrawing(m_sMovePos);
            }
        }

        /// <summary>
        /// Renders the strokes at the image size into a GDI bitmap that keeps its alpha and hands
        /// it to the host, which merges it into its image. Does nothing without a draw-image
        /// callback or an image size.
        /// </summary>
        public void RenderInkCanvasToBitamp(bool bUndoStackUpdate)
        {
            int nWidth = m_bRotate ? m_nImageHeight : m_nImageWidth;
            int nHeight = m_bRotate ? m_nImageWidth : m_nImageHeight;

            if (m_pCallBackDrawImage == null || nWidth <= 0 || nHeight <= 0)
            {
                return;
            }

            OnTextBoxLostKeyboardFocus();

            DrawingVisual cVisual = new DrawingVisual();
            using (DrawingContext cContext = cVisual.RenderOpen())
            {
                m_cInkCanvas.Strokes.Draw(cContext);
            }

            RenderTargetBitmap cTarget = new RenderTargetBitmap(nWidth, nHeight, 96, 96, PixelFormats.Pbgra32);
            cTarget.Render(cVisual);

            PngBitmapEncoder cEncoder = new PngBitmapEncoder();
            cEncoder.Frames.Add(BitmapFrame.Create(cTarget));

            using (MemoryStream cStream = new MemoryStream())
            {
                cEncoder.Save(cStream);
                using (System.Drawing.Bitmap cBitmap = new System.Drawing.Bitmap(cStream))
                {
                    IntPtr hBitmap = cBitmap.GetHbitmap(System.Drawing.Color.FromArgb(0));
                    m_pCallBackDrawImage(m_pDrawImageUserData, hBitmap, bUndoStackUpdate ? 1 : 0);
                    DeleteObject(hBitmap);
                }
            }
        }

        /// <summary>
        /// Removes the pen strokes and their undo history.
        /// </summary>
        public void ClearEditPen()
        {
            ClearAll();
        }

        /// <summary>
        /// false lets input through to the host; true gives the tool back.
        /// </summary>
        public void ActiveDrawTool(bool bActive)
        {
            Lock(!bActive);
        }

        /// <summary>
        /// Drops to no tool: an open text box is committed and the layer turns click-through, so
        /// the host's selection popup gets the mouse.
        /// </summary>
        public void SetSelectPopupMode()
        {
            SetDrawType((int)CLPType.EDRAW_TYPE.eDRAW_NONE, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
