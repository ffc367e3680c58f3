using System;
using System.Runtime.InteropServices;
using System.Windows;
using LivePenLib;
using LivePenLibImgEdit;

namespace LivePenExample
{
    /// <summary>
    /// Does what a native COM host does: creates both pen layers, registers callbacks and picks a
    /// red pen, then runs the message loop.
    /// </summary>
    static class Program
    {
        // The delegates stay referenced while the layers may call them.
        static CLivePen.CallBackFunc m_pCallBackFunc = OnCallBack;
        static CLivePen.CallBackDrawImage m_pCallBackDrawImage = OnDrawImage;

        /// <summary>
        /// Writes what the layer reports: numbering (0), laser expiry (1) or text box (2).
        /// </summary>
        static int OnCallBack(IntPtr pUserData, int nValue, int nType)
        {
            Console.WriteLine("callback nValue={0} nType={1}", nValue, nType);
            return 0;
        }

        static int OnDrawImage(IntPtr pUserData, IntPtr hBitmap, int nUndoStackUpdate)
        {
            Console.WriteLine("got a bitmap {0} (undo step: {1})", hBitmap, nUndoStackUpdate);
            return 0;
        }

        [STAThread]
        static void Main()
        {
            Application cApp = new Application();

            IFLivePen cLivePen = new CLivePenImp();
            cLivePen.Create(IntPtr.Zero, 100, 100, 800, 600);
            cLivePen.RegCallBackFunc(Marshal.GetFunctionPointerForDelegate(m_pCallBackFunc), IntPtr.Zero);
            cLivePen.SetDrawAtt(1, 4, 0xFF0000, 0, IntPtr.Zero);

            IFLivePenImgEdit cImgEdit = new CLivePenImgEditImp();
            cImgEdit.Create(IntPtr.Zero, 200, 200, 640, 480);
            cImgEdit.SetEditPenMode(true, 640, 480);
            cImgEdit.RegCallBackDrawImage(Marshal.GetFunctionPointerForDelegate(m_pCallBackDrawImage), IntPtr.Zero);

            cApp.Run();
        }
    }
}
