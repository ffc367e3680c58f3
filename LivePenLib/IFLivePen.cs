/*
 * Declares a COM-visible interface whose members pass native pointers and handles as IntPtr and
 * other values as int or bool, so callers outside .NET can use it through COM. No implementation
 * appears here; each member is only a signature.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace LivePenLib
{
	/// <summary>
	/// The Guid fixes the interface identity that COM clients bind to, and COM vtable slots follow
	/// declaration order, so reordering, inserting or removing members breaks already compiled
	/// callers.
	/// </summary>
	[ComVisible(true), Guid("74EC4122-283E-4CF1-8548-101678658B0E")]
	public interface IFLivePen
	{
		bool Create(IntPtr pParent, int x, int y, int nWidth, int nHeight);
		void Delete();
		void Clear();
		/// <summary>
		/// Takes the callback pointer together with a user data pointer, while UnRegCallBackFunc
		/// takes no arguments.
		/// </summary>
		void RegCallBackFunc(IntPtr pCBFunc, IntPtr pUserData);
		void UnRegCallBackFunc();
		void SetBoardBGColor(int nColor);
		void SetBoardBGImage(IntPtr hBitmap, bool bFixRatio);
		void DoShowBorad(bool bShow);
		void ActiveBoard(bool bActive);
		void SetDrawAtt(int nDrawType, int nPenSize, int nColor, int nLaserTime, IntPtr hStampBit);
		void SetDrawType(int nDrawType, IntPtr hStampBit, IntPtr hStampCursor);
		void SetPenSize(int nPenSize);
		void SetDrawColor(int nColor);
		bool SetStampBitmap(IntPtr hBitmap);
		void SetFontName(IntPtr strFontName);
		void SetStampNum(int nNum);
		void SetLaserTime(int nTime);
		void SetLaserMode(bool bMode);
		void DeleteLaserItem();
		void DeleteAllLaserItem();
		void SetBoardImage(IntPtr hBitmap, int nPosX, int nPosY);
		void Undo();
		void Redo();
		void UpdateLPWndRect(int x, int y, int nWidth, int nHeight);
		IntPtr GetHwndInkcanvas();
		IntPtr GetHwndBoardCanvas();
		void Lock(bool bLock);
		void DoShow(bool bShow);
		void DoActive(bool bActive, bool bBoard);
		void ClearAll(bool bAll);
		void DoMinimize(bool bMinimize);
		bool GetTextBoxVisible();
		void ClearTextBox();
		bool IsBoardMode();
		bool IsLaserMode();
	}
}
