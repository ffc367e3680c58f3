/*
 * Wraps two CLivePen surfaces behind the IFLivePen interface: an overlay created at the caller's
 * rect under the given parent window, and a board of the same size whose parent is the overlay's
 * ink canvas window. Style settings (tool, size, color, laser, callbacks and window rect) go to
 * both surfaces. Per-surface work (undo and redo, lock, stamps, text, laser items and clearing)
 * goes only to the board while board mode is on, otherwise to the overlay. Create must come first:
 * before it, and after Delete, every call does nothing or returns false or IntPtr.Zero.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;  
using System.Drawing.Imaging;

namespace LivePenLib
{
    /// <summary>
    /// Exposed to COM with a fixed class GUID and no generated class interface, so COM clients
    /// reach it only through IFLivePen.
    /// </summary>
    [ComVisible(true)]
    [Guid("18D93D13-6907-45B6-B156-C11552F38BC6")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CLivePenImp : IFLivePen 
    {
        /// <summary>
        /// Overlay surface, set by Create and cleared by Delete.
        /// </summary>
        private CLivePen m_hLivePen = null;
        /// <summary>
        /// Board surface, created only after the overlay and closed before it, so it exists only
        /// while the overlay does.
        /// </summary>
        private CLivePen m_hBoard = null;
        /// <summary>
        /// Board mode. ActiveBoard, DoShowBorad and DeleteBoard keep it false whenever m_hBoard is
        /// null, which is what lets the routed methods use m_hBoard without a null check.
        /// </summary>
        private bool m_bActiveBoard = false;

        public bool Create(IntPtr pParent, int x, int y, int nWidth, int nHeight)
        {
            // Existing surfaces are torn down first, so a second Create replaces them.
            Delete();
            m_hLivePen = new CLivePen(pParent, x, y, nWidth, nHeight, false);
            if (m_hLivePen != null)
            {
                m_hLivePen.Show();
                // The board takes its parent window and size from the overlay, so it is made only
                // after the overlay.
                CreateBoard();
            }
            else
            {
                return false;
            }

            return true;            
        }

        public void Delete()
        {
            if (m_hLivePen != null)
            {
                // The board's parent is the overlay's canvas window, so the board is closed first;
                // with no overlay there can be no board, and nothing is done.
                DeleteBoard();
                m_hLivePen.Close();
                m_hLivePen = null;
            }
        }

        public void Clear()
        {
            // Calls Clear on both surfaces regardless of board mode, unlike ClearAll(false), which
            // clears only the selected one.
            ClearBoard();
            if (m_hLivePen != null)
            {
                m_hLivePen.Clear();
            }
        }        

        private void CreateBoard()
        {
            // A board that already exists is kept, so only one is made per overlay.
            if (m_hBoard == null)
            {
                Rect rt = m_hLivePen.GetSize();
                // The rect's doubles are truncated to ints, e.g. an X of 10.7 becomes 10; the
                // final true is the only argument that differs from the overlay's construction.
                m_hBoard = new CLivePen(m_hLivePen.GetHwndInkcanvas(), (int)rt.X, (int)rt.Y, (int)rt.Width, (int)rt.Height, true);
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
                // Without a board, per-surface calls go back to the overlay.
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
        /// Only changes where per-surface calls are routed; nothing is shown or hidden. DoShowBorad
        /// sets the same flag together with the board's visibility. Without a board, board mode
        /// stays off.
        /// </summary>
        public void ActiveBoard(bool bActive)
        {
            m_bActiveBoard = bActive && (m_hBoard != null);
        }
        public void SetBoardBGColor(int nColor)
        {
            // Background color and image apply only to the board; with no board they are ignored.
            if (m_hBoard != null)
            {
                m_hBoard.SetCanvasBGColor(nColor);
            }
        }

        public void SetBoardBGImage(IntPtr hBitmap, bool bFixRatio)
        {
            if (m_hBoard != null)
            {
                m_hBoard.SetCanvasBGImage(hBitmap, bFixRatio);
            }
        }

        public void RegCallBackFunc(IntPtr pCBFunc, IntPtr pUserData)
        {
            // The same native callback pointer and user data go to both surfaces, so either can
            // report through it.
            if (m_hLivePen != null)
            {
                m_hLivePen.RegCallBackFunc(pCBFunc, pUserData);
            }
            if (m_hBoard != null)
            {
                m_hBoard.RegCallBackFunc(pCBFunc, pUserData);
            }
        }

        public void UnRegCallBackFunc()
        {
            if (m_hLivePen != null)
            {
                m_hLivePen.UnRegCallBackFunc();
            }
            if (m_hBoard != null)
            {
                m_hBoard.UnRegCallBackFunc();
            }
        }

        public void SetDrawAtt(int nDrawType, int nPenSize, int nColor, int nLaserTime, IntPtr hStampBit)
        {
            // Sent to both surfaces regardless of board mode, so the tool and its settings stay
            // the same when the mode switches.
            if (m_hBoard != null)
            {
                m_hBoard.SetDrawAtt(nDrawType,nPenSize, nColor , nLaserTime , hStampBit); 
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.SetDrawAtt(nDrawType, nPenSize, nColor  , nLaserTime, hStampBit);
            }
        }

        public void SetDrawType(int nDrawType, IntPtr hStampBit , IntPtr hStampCursor)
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

        public bool SetStampBitmap(IntPtr hBitmap)
        {
            // Per-surface call: the board in board mode, otherwise the overlay; the result is
            // false when no overlay exists.
            if (m_bActiveBoard)
            {
                return m_hBoard.SetStampBitmap(hBitmap);
            }
            else
            {
                return ((m_hLivePen != null) && m_hLivePen.SetStampBitmap(hBitmap));
            }
        }
        public void SetBoardImage(IntPtr hBitmap, int nPosX, int nPosY)
        {
            // Image placement at nPosX, nPosY targets only the surface selected by board mode.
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
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.SetFontName(strFontName);
                }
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

        /// <summary>
        /// Laser time and laser mode are style settings and reach both surfaces.
        /// </summary>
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
            // Removes laser items only on the selected surface; DoShowBorad clears them on the
            // surface being left.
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

        public void DeleteAllLaserItem()
        {
            if (m_bActiveBoard)
            {
                m_hBoard.DeleteAllLaserItem();
            }
            else
            {
                if (m_hLivePen != null)
                {
                    m_hLivePen.DeleteAllLaserItem();
                }
            }
        }

        public void Undo()
        {
            // Undo and redo act only on the surface selected by board mode; Undo always passes
            // true.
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
            if (m_bActiveBoard)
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

        public void UpdateLPWndRect(int x, int y, int nWidth, int nHeight)
        {
            // Both surfaces get the same rect; DoActive(false) sends all zeros here.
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
            // Returns IntPtr.Zero when the surface does not exist; the board's handle comes from
            // GetHwndBoardCanvas.
            if (m_hLivePen != null)
            {
                return m_hLivePen.GetHwndInkcanvas();
            }
            else
            {
                return IntPtr.Zero;
            }
        }
        public IntPtr GetHwndBoardCanvas()
        {
            if (m_hBoard != null)
            {
                return m_hBoard.GetHwndInkcanvas();
            }
            else
            {
                return IntPtr.Zero;
            }
        }
        public void Lock(bool bLock)
        {
            if (m_bActiveBoard)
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
        public void DoShow(bool bShow)
        {
            // Nothing happens without an overlay; the board is touched only in board mode.
            if (m_hLivePen != null)
            {
                // On show the board is shown before the overlay, on hide the overlay is hidden
                // before the board, so the order reverses between the two.
                if (bShow)
                {
                    if (m_bActiveBoard)
                    {
                        m_hBoard.DoShow(true); 
                    }
                    m_hLivePen.DoShow(true);
                }
                else
                {
                    m_hLivePen.DoShow(false);
                    if (m_bActiveBoard)
                    {
                        m_hBoard.DoShow(false);
                    }
                }
            }
        }

        /// <summary>
        /// bBoard matters only when activating; deactivating always hides the board and turns board
        /// mode off.
        /// </summary>
        public void DoActive(bool bActive , bool bBoard)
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
                    // Unlocking runs before DoShowBorad(false) resets board mode, so it reaches
                    // the board when board mode was on; the zero rect then goes to both surfaces.
                    Lock(false); 
                    UpdateLPWndRect(0, 0, 0, 0);
                    DoShowBorad(false);
                    m_hLivePen.DoShow(false);
                }
            }
        }

        /// <summary>
        /// Besides showing or hiding the board, this sets board mode to bShow, but only when a
        /// board exists.
        /// </summary>
        public void DoShowBorad(bool bShow)
        {
            if (m_hBoard != null)
            {
                m_bActiveBoard = bShow;
                ActiveBoard(bShow);

                // Laser items are removed from the surface being left: the overlay's when the
                // board is shown, the board's when it is hidden.
                if (bShow)
                {
                    if (m_hLivePen != null)
                    {
                        m_hLivePen.DeleteAllLaserItem();
                    }
                }
                else
                {
                    if (m_hBoard != null)
                    {
                        m_hBoard.DeleteAllLaserItem();
                    }                    
                }
                m_hBoard.DoShow(bShow);
            }
        }

        public void ClearAll(bool bAll)
        {
            // true clears both surfaces; false clears only the one selected by board mode.
            if (bAll)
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
                if (m_bActiveBoard)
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

        public void DoMinimize(bool bMinimize)
        {
            // The board is minimized only in board mode; the overlay always is, when it exists.
            if ((m_hBoard != null) && m_bActiveBoard)
            {
                m_hBoard.DoMinimize(bMinimize); 
            }
            if (m_hLivePen != null)
            {
                m_hLivePen.DoMinimize(bMinimize);
            }
        }

        public bool GetTextBoxVisible()
        {
            if (m_bActiveBoard)
            {
                return m_hBoard.GetTextBoxVisible();
            }
            else
            {
                return ((m_hLivePen != null) && m_hLivePen.GetTextBoxVisible());
            }
        }

        public bool IsBoardMode()
        {
            // Reports the routing flag, which is false whenever no board exists.
            return m_bActiveBoard;
        }
        /// <summary>
        /// Laser mode is read from the selected surface, even though SetLaserMode writes to both.
        /// </summary>
        public bool IsLaserMode()
        {            
            if (m_bActiveBoard)
            {
                return m_hBoard.GetLaserMode();
            }
            else
            {
                return ((m_hLivePen != null) && m_hLivePen.GetLaserMode());
            }
        }

        public void ClearTextBox()
        {
            if (m_bActiveBoard)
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
    }
}
