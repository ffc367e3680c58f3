/*
 * Wraps two drawing surfaces behind one COM-visible object: a pen layer created over the caller's
 * parent window, and a board layer created inside that pen layer's ink canvas window at the same
 * rectangle. Create must run before anything else, because every other method only forwards to
 * whichever surfaces exist. Each command reaches the surfaces in one of three ways. Tool, colour,
 * laser, rectangle and main-callback calls go to both surfaces. Zoom, rotation, image-size and
 * editing calls go to the pen layer only. Stamp, text, undo/redo, lock, clear and laser-item calls
 * go to the single surface chosen by m_bActiveBoard.
 */
namespace LivePenLibImgEdit
{
    using System;
    using LivePenLibImgEdit.Drawable;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Runtime.InteropServices;
    using System.Windows.Media.Animation;
    using System.Windows.Controls.Primitives;
    using CLivePenImgEdit = global::LivePenLib.CLivePen;

    /// <summary>
    /// Exposed to COM under a fixed class id with no generated class interface, so COM clients
    /// reach it through IFLivePenImgEdit.
    /// </summary>
    [ComVisible(true)]
    [Guid("AF8F7C4E-0E00-4E01-84D4-FCBAEB88FE0C")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CLivePenImgEditImp : LivePenLibImgEdit.IFLivePenImgEdit
    {
        /// <summary>
        /// Pen layer, null before Create and after Delete; every public method that uses it checks
        /// it for null first.
        /// </summary>
        private CLivePenImgEdit m_hLivePen;
        /// <summary>
        /// Board layer, parented to the pen layer's ink canvas handle; it exists only between
        /// Create and Delete.
        /// </summary>
        private CLivePenImgEdit m_hBoard;
        /// <summary>
        /// Selects which surface receives per-surface commands such as stamp, text, undo/redo,
        /// lock, clear and laser item. It is set by ActiveBoard and DoShowBorad, and cleared when
        /// the board is closed.
        /// </summary>
        private bool m_bActiveBoard;
        /// <summary>
        /// Tears down any existing surfaces first, so a second call replaces both layers, and the
        /// wrapper does not re-register earlier callbacks on the new instances. The board is built
        /// after the pen layer exists, because it takes its parent handle and rectangle from that
        /// layer.
        /// </summary>
        public bool Create(IntPtr pParent, int x, int y, int nWidth, int nHeight)
        {
            Delete();
            m_hLivePen = new CLivePenImgEdit(pParent, x, y, nWidth, nHeight, false);
            if (m_hLivePen != null)
            {
                m_hLivePen.Show();
                CreateBoard();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Closes the board before the pen layer whose ink canvas window hosts it, then resets the
        /// field so most later calls do nothing until Create. The board is only ever created
        /// alongside the pen layer, so checking the pen field is enough to reach it.
        /// </summary>
        public void Delete()
        {
            if (m_hLivePen != null)
            {
                DeleteBoard();
                m_hLivePen.Close();
                m_hLivePen = null;
            }
        }
        /// <summary>
        /// Clears the board first, then the pen layer; unlike ClearAll(false), it ignores board
        /// mode and affects both.
        /// </summary>
        public void Clear()
        {
            ClearBoard();
            if (m_hLivePen != null)
                m_hLivePen.Clear();
        }
        public void ClearEditPen()
        {
            if (m_hLivePen != null)
                m_hLivePen.ClearEditPen();
        }
        /// <summary>
        /// Requires m_hLivePen to be non-null and does nothing if a board already exists. The pen
        /// layer's rectangle is truncated to ints, e.g. an X of 10.7 becomes 10.
        /// </summary>
        private void CreateBoard()
        {
            if (m_hBoard == null)
            {
                Rect rc = m_hLivePen.GetSize();
                m_hBoard = new CLivePenImgEdit(m_hLivePen.GetHwndInkcanvas(), (int)rc.X, (int)rc.Y, (int)rc.Width, (int)rc.Height, true);
                if (m_hBoard != null)
                {
                    m_hBoard.Show();
                }
            }
        }
        private void DeleteBoard()
        {
            if (m_hBoard != null)
            {
                m_hBoard.Close();
                m_hBoard = null;
                // Without a board, per-surface commands go back to the pen layer.
                m_bActiveBoard = false;
            }
        }
        private void ClearBoard()
        {
            if (m_hBoard != null)
            {
                m_hBoard.Clear();
            }    
        }
        /// <summary>
        /// Only records the mode and neither shows nor hides anything. DoShowBorad sets the same
        /// flag and also toggles the board window. Without a board, board mode stays off.
        /// </summary>
        public void ActiveBoard(bool bActive)
        {
            m_bActiveBoard = bActive && (m_hBoard != null);
        }
        /// <summary>
        /// Board background settings are silently ignored when no board exists.
        /// </summary>
        public void SetBoardBGColor(int nColor)
        {
            if(m_hBoard != null)
            {
                m_hBoard.SetCanvasBGColor(nColor);
            }    
        }

        public void SetBoardBGImage(IntPtr hBitmap, bool bFixRatio)
        {
            if(m_hBoard != null)
            {
                m_hBoard.SetCanvasBGImage(hBitmap, bFixRatio);
            }    
        }
        /// <summary>
        /// This is the only callback registered on both surfaces; the draw-image, mouse-wheel and
        /// erase-rect callbacks go to the pen layer alone. Calling it before Create has no effect,
        /// since the pointers are not stored for later.
        /// </summary>
        public void RegCallBackFunc(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.RegCallBackFunc(pCBFunc, pUserData);
            }
            if(m_hBoard != null)
            {
                m_hBoard.RegCallBackFunc(pCBFunc, pUserData);
            }
        }
        public void RegCallBackDrawImage(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.RegCallBackDrawImage(pCBFunc, pUserData);
            }
        }
        public void RegCallBackMouseWheel(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.RegCallBackMouseWheel(pCBFunc, pUserData);
            }
        }
        public void RegCallBackGetEraseRect(IntPtr pCBFunc, IntPtr pUserData)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.RegCallBackGetEraseRect(pCBFunc, pUserData);
            }
        }
        /// <summary>
        /// Unregisters from both surfaces, matching RegCallBackFunc, while UnRegCallBackDrawImage
        /// touches only the pen layer.
        /// </summary>
        public void UnRegCallBackFunc()
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.UnRegCallBackFunc();
            }
            if(m_hBoard != null)
            {
                m_hBoard.UnRegCallBackFunc();
            }
        }
        public void UnRegCallBackDrawImage()
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.UnRegCallBackDrawImage();
            }
        }
        /// <summary>
        /// Sent to both surfaces regardless of board mode, as are the type, size, colour and laser
        /// setters below, while stamp, text, undo and lock commands go only to the active surface.
        /// </summary>
        public void SetDrawAtt(int nDrawType, int nPenSize, int nColor, int nLaserTime, IntPtr hStampBit)
        {
            if (m_hBoard != null)
            {
                m_hBoard.SetDrawAtt(nDrawType, nPenSize, nColor, nLaserTime, hStampBit);
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.SetDrawAtt(nDrawType, nPenSize, nColor, nLaserTime, hStampBit);
            }
        }
        public void SetDrawType(int nDrawType, IntPtr hStampBit, IntPtr hStampCursor)
        {
            if (m_hBoard != null)
            {
                m_hBoard.SetDrawType(nDrawType, hStampBit, hStampCursor);
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.SetDrawType(nDrawType, hStampBit, hStampCursor);
            }    
        }
        public void SetPenSize(int nPenSize)
        {
            if (m_hBoard != null)
            {
                m_hBoard.SetPenSize(nPenSize);
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.SetPenSize(nPenSize);
            }
        }
        public void SetDrawColor(int nColor)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetDrawColor(nColor);
            }
            if (m_hBoard != null)
            {
                m_hBoard.SetDrawColor(nColor);
            }
        }
        /// <summary>
        /// Calls m_hBoard without a null check, which relies on m_bActiveBoard being true only
        /// while a board exists, as ActiveBoard, DoShowBorad and DeleteBoard maintain. Returns
        /// false when board mode is off and there is no pen layer.
        /// </summary>
        public bool SetStampBitmap(IntPtr hBitmap)
        {
            if (m_bActiveBoard)
                return m_hBoard.SetStampBitmap(hBitmap);
            else
            {
                if (m_hLivePen != null)
                    return m_hLivePen.SetStampBitmap(hBitmap);
            }
            return false;
        }
        public void SetBoardImage(IntPtr hBitmap, int nPosX, int nPosY)
        {
            if (m_bActiveBoard)
            {
                m_hBoard.SetBoardImage(hBitmap, nPosX, nPosY);
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.SetBoardImage(hBitmap, nPosX, nPosY);
                }
            }
        }
        public void SetFontName(IntPtr strFontName)
        {
            if (m_bActiveBoard)
            {
                m_hBoard.SetFontName(strFontName);
            }    
            else if (m_hLivePen != null)
            {
                m_hLivePen.SetFontName(strFontName);
            }
        }
        public void SetStampNum(int nNum)
        {
            if (m_bActiveBoard)
            {
                m_hBoard.SetStampNum(nNum);
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.SetStampNum(nNum);
                }
            }
        }
        public void SetLaserTime(int nTime)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetLaserTime(nTime);
            }
            if (m_hBoard != null)
            {
                m_hBoard.SetLaserTime(nTime);
            }
        }
        public void SetLaserMode(bool bMode)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetLaserMode(bMode);
            }
            if (m_hBoard != null)
            {
                m_hBoard.SetLaserMode(bMode);
            }
        }
        public void DeleteLaserItem()
        {
            if (m_bActiveBoard)
            {
                m_hBoard.DeleteLaserItem();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.DeleteLaserItem();
                }
            }
        }
        /// <summary>
        /// Undo and Redo reach only the active surface, so strokes on the other surface are left as
        /// they are.
        /// </summary>
        public void Undo()
        {
            if (m_bActiveBoard)
            {
                m_hBoard.Undo(true);
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.Undo(true);
                }
            }
        }
        public void Redo()
        {
            if(m_bActiveBoard)
            {
                m_hBoard.Redo();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.Redo();
                }
            }
        }
        /// <summary>
        /// The same rectangle goes to both layers so the board stays aligned with the pen layer;
        /// DoActive(false) passes all zeros here.
        /// </summary>
        public void UpdateLPWndRect(int x, int y, int nWidth, int nHeight)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.UpdateLPWndRect(x, y, nWidth, nHeight);
            }
            if (m_hBoard != null)
            {
                m_hBoard.UpdateLPWndRect(x, y, nWidth, nHeight);
            }
        }
        public IntPtr GetHwndInkcanvas()
        {
            if (m_hLivePen != null)
            {
                return m_hLivePen.GetHwndInkcanvas();
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Returns the board's ink canvas handle, or IntPtr.Zero when no board exists.
        /// </summary>
        public IntPtr GetHwndBoardCanvas()
        {
            if (m_hBoard != null)
            {
                return m_hBoard.GetHwndInkcanvas();
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Locks or unlocks only the active surface, which is why DoActive(false) unlocks before it
        /// leaves board mode.
        /// </summary>
        public void Lock(bool bLock)
        {
            if(m_bActiveBoard)
            {
                m_hBoard.Lock(bLock);
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.Lock(bLock);
                }
            }
        }
        /// <summary>
        /// Shows the board before the pen layer and hides it after, touching the board only while
        /// board mode is on. Board mode itself is not changed here, so a board hidden by
        /// DoShowBorad(false) stays hidden on DoShow(true).
        /// </summary>
        public void DoShow(bool bShow)
        {
            if (m_hLivePen != null)
            {
                if (bShow == true)
                {
                    if (m_bActiveBoard == true)
                    {
                        m_hBoard.DoShow(true);
                    }
                    m_hLivePen.DoShow(true);
                }
                else
                {
                    m_hLivePen.DoShow(false);
                    if (m_bActiveBoard == true)
                    {
                        m_hBoard.DoShow(false);
                    }   
                }
            }    
        }
        /// <summary>
        /// On activation the board is shown only when bBoard is true; a false bBoard leaves the
        /// board's current state unchanged. Deactivation follows a fixed order. Lock(false) runs
        /// while the board is still the active surface. Both layer rectangles are then collapsed to
        /// 0,0,0,0, DoShowBorad(false) hides the board and turns board mode off, and the pen layer
        /// is hidden last. In board mode, swapping the first and third steps would unlock the pen
        /// layer and leave the board locked.
        /// </summary>
        public void DoActive(bool bActive, bool bBoard)
        {
            if (m_hLivePen != null)
            {
                if (bActive)
                {
                    if (bBoard)
                    {
                        DoShowBorad(true);
                    }
                    m_hLivePen.DoShow(true);
                }
                else
                {
                    Lock(false);
                    UpdateLPWndRect(0, 0, 0, 0);
                    DoShowBorad(false);
                    m_hLivePen.DoShow(false);
                }
            }
        }
        /// <summary>
        /// When no board exists, does nothing and leaves board mode unchanged; otherwise board mode
        /// follows bShow and the board window is shown or hidden to match.
        /// </summary>
        public void DoShowBorad(bool bShow)
        {
            if (m_hBoard != null)
            {
                m_bActiveBoard = bShow;
                ActiveBoard(bShow);
                m_hBoard.DoShow(bShow);
            }
        }
        /// <summary>
        /// A true bAll clears both surfaces, board first; false clears only the active surface.
        /// </summary>
        public void ClearAll(bool bAll)
        {
            if (bAll == true)
            {
                if (m_hBoard != null)
                {
                    m_hBoard.ClearAll();
                }
                if (m_hLivePen != null)
                {
                    m_hLivePen.ClearAll();
                }
            }
            else
            {
                if (m_bActiveBoard == true)
                {
                    m_hBoard.ClearAll();
                }
                else
                {
                    if (m_hLivePen != null)
                    {
                        m_hLivePen.ClearAll();
                    }
                }
            }
        }
        /// <summary>
        /// The board is minimised only while board mode is on; the pen layer is minimised whenever
        /// it exists.
        /// </summary>
        public void DoMinimize(bool bMinimize)
        {
            if (m_hBoard != null)
            {
                if (m_bActiveBoard)
                {
                    m_hBoard.DoMinimize(bMinimize);
                }
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.DoMinimize(bMinimize);
            }
        }
        public bool GetTextBoxVisible()
        {
            if(m_bActiveBoard == true)
            {
                return m_hBoard.GetTextBoxVisible();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    return m_hLivePen.GetTextBoxVisible();
                }
            }
            return false;
        }
        /// <summary>
        /// Reports the flag alone, which can be true only while a board exists.
        /// </summary>
        public bool IsBoardMode()
        {
            return m_bActiveBoard;
        }
        /// <summary>
        /// Reads laser mode from the active surface, although SetLaserMode writes it to both.
        /// </summary>
        public bool IsLaserMode()
        {
            if (m_bActiveBoard == true)
            {
                return m_hBoard.GetLaserMode();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    return m_hLivePen.GetLaserMode();
                }
            }
            return false;
        }
        public void ClearTextBox()
        {
            if (m_bActiveBoard == true)
            {
                m_hBoard.ClearTextBox();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.ClearTextBox();
                }
            }
        }
        /// <summary>
        /// These remaining image-editing calls reach only the pen layer; the board never receives
        /// zoom, edit-pen, rotation or image-size settings.
        /// </summary>
        public void ZoomRatio(double zoomRatio)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.ZoomRatio(zoomRatio);
            }
        }
        public void SetEditPenMode(bool bMode, int width, int height)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetEditPenMode(bMode, width, height);
            }
        }
        public void RenderInkCanvasToBitamp(bool bUndoStackUpdate)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.RenderInkCanvasToBitamp(bUndoStackUpdate);
            }
        }
        public void ActiveDrawTool(bool bActive)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.ActiveDrawTool(bActive);
            }
        }
        public void ReflectMouseWheelPos()
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.ReflectMouseWheelPos();
            }
        }
        public void SetEraserCursur(IntPtr hStampBit, IntPtr hStampCursor, int nSize)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetEraserCursur(hStampBit, hStampCursor, nSize);
            }
        }
        public void SetSelectPopupMode()
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetSelectPopupMode();
            }
        }
        public void SetRotate(bool bRotate)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetRotate(bRotate);
            }
        }
        public void SetImageSize(int width, int height, double dZoomFactor)
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.SetImageSize(width, height, dZoomFactor);
            }
        }
    }
}
