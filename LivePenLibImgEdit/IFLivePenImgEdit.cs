/*
 * Declares the contract a drawing overlay exposes through COM, with a fixed interface GUID so
 * clients can bind to it by that identity. A host creates it over a parent window handle and
 * rectangle, registers native callbacks, sets pen, stamp, laser and background attributes, and
 * drives undo/redo, visibility, zoom and board mode. Window handles, bitmaps, cursors, font names
 * and callback pointers cross the boundary as IntPtr, and draw types, sizes and colors as int.
 */
using System;

using System.Runtime.InteropServices;

namespace LivePenLibImgEdit
{
    // support to comtype

    [Guid("9C7CE688-1775-4C6C-A24C-C3D1938946A6")]
    [ComVisible(true)]
    public interface IFLivePenImgEdit
    {
        bool Create(IntPtr pParent, int x, int y, int nWidth, int nHeight);
        void Delete();
        void Clear();
        /// <summary>
        /// Each registration pairs a native function pointer with an opaque user-data pointer, and
        /// only the general and draw-image callbacks have matching unregister methods here.
        /// </summary>
        void RegCallBackFunc(IntPtr pCBFunc, IntPtr pUserData);
        void RegCallBackDrawImage(IntPtr pCBFunc, IntPtr pUserData);
        void RegCallBackMouseWheel(IntPtr pCBFunc, IntPtr pUserData);
        void RegCallBackGetEraseRect(IntPtr pCBFunc, IntPtr pUserData);
        void UnRegCallBackFunc();
        void UnRegCallBackDrawImage();
        void SetBoardBGColor(int  nColor);
        void SetBoardBGImage(IntPtr hBitmap, bool bFixRatio);
        void DoShowBorad(bool bShow);
        void ActiveBoard(bool bActive);

        //pen
        void SetDrawAtt(int nDrawType, int nPenSize, int nColor, int nLaserTime, IntPtr hStampBit);
        void SetDrawType(int nDrawType, IntPtr hStampBit, IntPtr hStampCursor);
        void SetPenSize(int nPenSize);
        void SetDrawColor(int nColor);
        bool SetStampBitmap(IntPtr hBitmap);
        /// <summary>
        /// The font name is passed as a raw pointer rather than a managed string.
        /// </summary>
        void SetFontName(IntPtr strFontName);
        void SetStampNum(int nNum);
        void SetLaserTime(int nTime);
        void SetLaserMode(bool bMode);
        void DeleteLaserItem();

        void SetBoardImage(IntPtr hBitmap, int nPosX, int nPosY);
        // undo/redo
        void Undo();
        void Redo();

        //control window
        void UpdateLPWndRect(int x, int y, int nWidth, int nHeight);
        //util
        IntPtr GetHwndInkcanvas();
        IntPtr GetHwndBoardCanvas();
        //control
        void Lock(bool bLock);
        void DoShow(bool bShow);
        void DoActive(bool bActive, bool bBoard);

        void ClearAll(bool bAll);
        void DoMinimize(bool bMinimize);

        bool GetTextBoxVisible();
        void ClearTextBox();

        void ZoomRatio(double zoomRatio);

        void SetEditPenMode(bool bMode, int width, int height);
        void RenderInkCanvasToBitamp(bool bUndoStackUpdate);
        void ClearEditPen();
        void ActiveDrawTool(bool bActive);
        void ReflectMouseWheelPos();
        bool IsBoardMode();
        bool IsLaserMode();
        void SetEraserCursur(IntPtr hStampBit, IntPtr hStampCursor, int nSize);
        void SetSelectPopupMode();
        void SetRotate(bool bRotate);
        void SetImageSize(int width , int height , double dZoomFactor);
    };
}
