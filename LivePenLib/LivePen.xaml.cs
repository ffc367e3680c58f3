/*
 * Runs a drawing overlay window owned by a native parent window, where pen and highlighter ink,
 * lines, arrows, rectangles, ellipses, bitmap stamps, numbered markers, board images and typed
 * text are all held as strokes in one ink canvas. SetDrawType sets the canvas cursor and editing
 * mode and sets bits in m_nFlag, and the mouse, key and text box handlers then build preview or
 * final strokes. Strokes_StrokesChanged turns each change the flags allow into an entry on a
 * CommandStack, which Undo and Redo replay and the laser routines trim. Text box visibility,
 * marker numbering and laser timing are reported to the host through a registered native callback.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;
using LivePenLib.Drawable;

namespace LivePenLib
{
    public partial class CLivePen : Window, INotifyPropertyChanged
    {
        #region method
        /// <summary>
        /// Standard Win32 values: GWL_EXSTYLE selects the extended window style in
        /// Get/SetWindowLong, and WS_EX_TRANSPARENT is the extended-style bit that ClickThrough
        /// adds to let mouse input fall through to the windows below.
        /// </summary>
        public const int WS_EX_TRANSPARENT = 0x00000020;
        public const int GWL_EXSTYLE = (-20);

        /// <summary>
        /// hwnd is this window's handle and extendedStyle its extended style, both read once in
        /// OnSourceInitialized. ClickThrough always writes extendedStyle with or without the
        /// transparent bit, so turning click-through off restores that first value.
        /// </summary>
        IntPtr hwnd;
        /// <summary>
        /// Native parent handle from the constructor; OnSourceInitialized makes it the owner of
        /// this window.
        /// </summary>
        IntPtr WinParent;
        int extendedStyle;
        /// <summary>
        /// True when pointers are 8 bytes wide. It selects the ...Ptr style functions over the
        /// 32-bit ones.
        /// </summary>
        private Boolean bIs64Bit;

        /// <summary>
        /// Last value accepted by the ClickThrough setter; it is not updated while m_bOpacity is
        /// true.
        /// </summary>
        bool bClickThrough;

        /// <summary>
        /// Constructor argument. When true, the ClickThrough setter ignores every assignment.
        /// </summary>
        private bool m_bOpacity;

        /// <summary>
        /// Last drawing color set while the tool was not the highlighter. Text committed in
        /// highlighter mode uses this color.
        /// </summary>
        private System.Windows.Media.Color m_sPrevColor;

        private System.Windows.Rect m_rcWin; // LP window 의 rect
        private System.Windows.Rect m_rcMaxTextBox; // 입력 가능한 최대 textbox

        /// <summary>
        /// Bit set of ELPEN_FLAG values, changed only through SetFlag. SHAPE_DRAW and TEXT_DRAW
        /// follow the current tool, ADD_CMDSTACK and REMOVE_CMDSTACK are raised around single
        /// collection edits, and HAS_MOUSE_MOVE lasts for one press.
        /// </summary>
        private CLPType.ELPEN_FLAG m_nFlag;
        /// <summary>
        /// Last color passed to SetBGColor. SetCanvasBGImage reapplies it behind a background
        /// image.
        /// </summary>
        private int m_nBGColor;

        /// <summary>
        /// Current tool state: type, size, color, font, text and laser time. New strokes and undo
        /// commands are built from it.
        /// </summary>
        private LPDrawAtt m_sDrawAtt;
        /// <summary>
        /// True between Lock(true) and Lock(false). While it is set, the canvas mouse handlers do
        /// nothing.
        /// </summary>
        bool m_bLock;

        // current mouse down stroke
        private Stroke m_cCurStroke;
        /// <summary>
        /// Undo and redo history over the canvas strokes, created in OnInitialized.
        /// </summary>
        CommandStack m_CmdStack;
        /// <summary>
        /// Incremented on each unlocked mouse release and stored in each undo command built
        /// afterwards.
        /// </summary>
        int m_nEditingOperationCount;

        /// <summary>
        /// Where the last canvas press happened. It is the fixed corner for shapes and the origin
        /// of a new text box.
        /// </summary>
        private Point m_sDownPos;
        /// <summary>
        /// Last pointer position seen while dragging a shape. The key handlers reuse it when Shift
        /// changes, to redraw the preview.
        /// </summary>
        Point m_sMovePos;
        /// <summary>
        /// Pointer offset inside the text box where a drag of the box began; it is zeroed on
        /// release.
        /// </summary>
        Point m_sObjDownPos;
        /// <summary>
        /// Top-left corner of the open text box, which is also the origin of the text stroke made
        /// from it.
        /// </summary>
        private Point m_sObjPos;
        /// <summary>
        /// Bitmap that a release places in stamp mode; null when no stamp is set.
        /// </summary>
        BitmapSource m_curStamp;

        /// <summary>
        /// Window handle read in OnLoad. UpdateLPWndRect and GetHwndInkcanvas use it.
        /// </summary>
        private System.IntPtr m_hWnd;

        private bool bIsVisibleBoolean = false;

        /// <summary>
        /// Number of the last placed marker; the next marker shows this number plus one.
        /// </summary>
        private int m_nNumbering;
        #endregion

        #region atom
        /// <summary>
        /// Moves and resizes a native window in screen pixels; UpdateLPWndRect uses it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hwnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        /// <summary>
        /// These read and write the extended window style. OnSourceInitialized and ClickThrough use
        /// the ...Ptr pair when the process is 64-bit.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        public static extern int GetWindowLongPtr(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLongPtr(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// Runs once the native window exists, so the handle and its style can be read here and not
        /// in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            //아키텍처별로 extended_style 설정
            bIs64Bit = Marshal.SizeOf(typeof(IntPtr)) == 8;
            base.OnSourceInitialized(e);
            // As an owned window, it stays above the parent in z-order and is hidden or destroyed
            // along with it.
            WindowInteropHelper wih = new WindowInteropHelper(this);
            wih.Owner = WinParent;
            hwnd = wih.Handle;

            // The style read here is the base that ClickThrough adds the transparent bit to and
            // later restores.
            if(bIs64Bit)
                extendedStyle = GetWindowLongPtr(hwnd, GWL_EXSTYLE);
            else
                extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
        }

        /// <summary>
        /// True sets the transparent style bit and removes the background, so mouse input goes
        /// through the overlay. False restores the base style and a barely visible background, so
        /// the canvas receives input again. With m_bOpacity true, both the window style and the
        /// stored value stay unchanged.
        /// </summary>
        public bool ClickThrough
        {
            set
            {
                if(m_bOpacity == false)
                {
                    bClickThrough = value;
                    if(bClickThrough)
                    {
                        if (bIs64Bit)
                            SetWindowLongPtr(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT);
                        else
                            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT);
                        // A null background leaves nothing on the window surface for WPF hit
                        // testing.
                        this.Background = null;
                    }
                    else
                    {
                        if (bIs64Bit)
                            SetWindowLongPtr(hwnd, GWL_EXSTYLE, extendedStyle);
                        else
                            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle);
                        // An alpha of 1 out of 255 is nearly invisible but, unlike a null brush,
                        // it takes part in hit testing.
                        this.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0));
                    }
                }
            }
            get { return bClickThrough; }
        }
        /// <summary>
        /// True while Shift is held. OnShapeDrawing then snaps lines to 45-degree steps and turns
        /// boxes into squares.
        /// </summary>
        bool IsShiftKey { get; set; }
        #endregion

        #region 텍스트박스 컨트롤

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the text box is open. Every assignment, even of an unchanged value, sends 1 or 0
        /// to the host as a text callback and raises PropertyChanged.
        /// </summary>
        public bool IsVisibleBoolean
        {
            get
            {
                return bIsVisibleBoolean;
            }
            set
            {
                bIsVisibleBoolean = value;

                // callback for change text
                SendCallBackFunc(Convert.ToInt32(bIsVisibleBoolean), CLPType.ECALLBACK_TYPE.eCALLBACK_TEXT);

                OnPropertyChanged("IsVisibleBoolean");
            }
        }

        public bool GetTextBoxVisible()
        {
            return IsVisibleBoolean;
        }

        public bool GetLaserMode()
        {
            return IsLaserMode;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property; it does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if(PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Initialized is raised once the XAML content has been built, so m_cInkCanvas exists here
        /// and the command stack can wrap its strokes. Setting DataContext to the window lets
        /// bindings with no explicit source resolve against the window's own properties, such as
        /// IsVisibleBoolean.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            m_CmdStack = new CommandStack(m_cInkCanvas.Strokes);
            this.DataContext = this;
        }

        /// <summary>
        /// The size is stored before InitializeComponent because OnLoad later applies m_rcWin to
        /// the window. The default tool, a normal pen of size 2 with color argument 0, is set
        /// through SetDrawAtt before the StrokesChanged handler is attached.
        /// </summary>
        public CLivePen(IntPtr pParent, int x, int y, int nWidth, int nHeight, bool bOpacity)
        {
            m_bOpacity = bOpacity;
            WinParent = pParent;
            m_nFlag = CLPType.ELPEN_FLAG.eLPEN_FLAG_NONE;

            this.SetSize(x, y, nWidth, nHeight);

            InitializeComponent();

            m_cInkCanvas.UseCustomCursor = true;

            SetDrawAtt((int)CLPType.EDRAW_TYPE.eDRAW_NORMALPEN, 2, 0, 0, IntPtr.Zero);

            // for shape command
            m_cInkCanvas.Strokes.StrokesChanged += Strokes_StrokesChanged;

            m_cTextBox.Cursor = System.Windows.Input.Cursors.SizeAll;

            m_nNumbering = 0;
        }

        /// <summary>
        /// Commits any open text first. It then removes every stroke with ADD_CMDSTACK raised, so
        /// the removal is recorded as an undo entry even in shape or text mode. Marker numbering
        /// returns to 0, with a callback if it changed, laser marks are counted from index 0, and
        /// the text box bounds are zeroed.
        /// </summary>
        public void Clear()
        {
            OnTextBoxLostKeyboardFocus();

            SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
            m_cInkCanvas.Strokes.Clear();
            SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);

            // clear numbering
            this.SetStampNum(0);

            m_nLaserStartIndex = 0;

            // clear textbox
            m_rcMaxTextBox.X = 0;
            m_rcMaxTextBox.Y = 0;
            m_rcMaxTextBox.Width = 0;
            m_rcMaxTextBox.Height = 0;

            m_cInkCanvas.UpdateLayout();
            // Invoke at ApplicationIdle priority blocks until the dispatcher has processed pending
            // work of higher priority, such as layout and rendering, before Clear returns.
            this.Dispatcher.Invoke(new ThreadStart(() => { }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Native callback signature: user data, value, and the ECALLBACK_TYPE passed as an int.
        /// </summary>
        public delegate int CallBackFunc(IntPtr pUserData, int nValue, int nType);
        
        IntPtr m_pCBUserData;
        CallBackFunc m_pCallBackFunc;

        /// <summary>
        /// A non-zero function pointer is wrapped as a CallBackFunc and stored with its user data.
        /// A zero pointer unregisters, exactly as UnRegCallBackFunc does.
        /// </summary>
        public void RegCallBackFunc(IntPtr pCBFunc, IntPtr pUserData)
        {
            if(pCBFunc != IntPtr.Zero)
            {
                m_pCallBackFunc = (CallBackFunc)Marshal.GetDelegateForFunctionPointer(pCBFunc, typeof(CallBackFunc));
                m_pCBUserData = pUserData;
            }
            else
            {
                m_pCBUserData = IntPtr.Zero;
                m_pCallBackFunc = null;
            }
        }

        public void UnRegCallBackFunc()
        {
            m_pCBUserData = IntPtr.Zero;
            m_pCallBackFunc = null;
        }
        /// <summary>
        /// Calls the host only when a callback is registered; its return value is not used.
        /// </summary>
        void SendCallBackFunc(int nValue, CLPType.ECALLBACK_TYPE nType)
        {
            if (m_pCallBackFunc != null)
                m_pCallBackFunc(m_pCBUserData, nValue, (int)nType);
        }

        /// <summary>
        /// Size and color are stored before SetDrawType, which reads them when it configures the
        /// canvas. The laser time comes last and is kept only while laser mode is on.
        /// </summary>
        public void SetDrawAtt(int nDrawType, int nPenSize, int nColor, int nLaserTime, IntPtr hStampBit)
        {
            m_sDrawAtt.m_nSize = nPenSize;
            m_sDrawAtt.SetColor(nColor);
            this.SetDrawType(nDrawType, hStampBit, IntPtr.Zero);
            this.SetLaserTime(nLaserTime);
        }

        /// <summary>
        /// Applies a tool. ClickThrough goes off and any stamp bitmap is dropped, then the matching
        /// case sets the cursor, editing mode and tool type. Pens take size and color from
        /// m_sDrawAtt. Stamp, text, number and image tools turn canvas ink off. An unknown value
        /// means no tool and turns click-through on.
        /// </summary>
        public void SetDrawType(int nDrawType, IntPtr hStampBit, IntPtr hStampCursor)
        {
            ClickThrough = false;

            CLPType.EDRAW_TYPE nType = (CLPType.EDRAW_TYPE)nDrawType;
            ClearStampBitmap();
            
            m_cInkCanvas.UseCustomCursor = true;

            // The shape flag is cleared first, so only a shape case sets it. The text flag stays on
            // while a case commits an open text box, so only the committed text is recorded.
            SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW, false);

            switch (nType)
            {
                case CLPType.EDRAW_TYPE.eDRAW_NORMALPEN:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Pen;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    m_cInkCanvas.DefaultDrawingAttributes.StylusTip = StylusTip.Ellipse;
                    m_cInkCanvas.DefaultDrawingAttributes.IsHighlighter = false;
                    m_cInkCanvas.DefaultDrawingAttributes.Color = m_sDrawAtt.m_sColor;
                    m_cInkCanvas.DefaultDrawingAttributes.Width = m_sDrawAtt.m_nSize;
                    m_cInkCanvas.DefaultDrawingAttributes.Height = m_sDrawAtt.m_nSize;
                    m_sDrawAtt.m_nType = nType;

                    OnTextBoxLostKeyboardFocus();
                    break;

                case CLPType.EDRAW_TYPE.eDRAW_HIGHLIGHTPEN:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Pen;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    // A rectangular tip drawn with IsHighlighter produces flat highlighter marks.
                    m_cInkCanvas.DefaultDrawingAttributes.StylusTip = StylusTip.Rectangle;
                    m_cInkCanvas.DefaultDrawingAttributes.IsHighlighter = true;
                    m_cInkCanvas.DefaultDrawingAttributes.Color = m_sDrawAtt.m_sColor;
                    m_cInkCanvas.DefaultDrawingAttributes.Width = m_sDrawAtt.m_nSize;
                    m_cInkCanvas.DefaultDrawingAttributes.Height = m_sDrawAtt.m_nSize;
                    m_sDrawAtt.m_nType = nType;

                    OnTextBoxLostKeyboardFocus();
                    break;

                case CLPType.EDRAW_TYPE.eDRAW_LINE:
                case CLPType.EDRAW_TYPE.eDRAW_LINEARROW:
                case CLPType.EDRAW_TYPE.eDRAW_RECTANGE:
                case CLPType.EDRAW_TYPE.eDRAW_ELLIPSE:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    m_cInkCanvas.DefaultDrawingAttributes.IsHighlighter = false;
                    // The canvas still collects ink during a drag, but that ink is transparent, so
                    // only the OnShapeDrawing preview shows. With SHAPE_DRAW set and ADD_CMDSTACK
                    // clear, the invisible stroke the canvas adds on release makes no undo entry.
                    m_cInkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Transparent;
                    m_sDrawAtt.m_nType = nType;
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW, true);

                    OnTextBoxLostKeyboardFocus();
                    break;

                case CLPType.EDRAW_TYPE.eDRAW_ERASER:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                    // EraseByStroke removes each stroke it touches whole. Neither shape nor text
                    // flag is set in this mode, so those removals are recorded as undo entries.
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    m_cInkCanvas.DefaultDrawingAttributes.Width = m_sDrawAtt.m_nSize;
                    m_cInkCanvas.DefaultDrawingAttributes.Height = m_sDrawAtt.m_nSize;
                    m_sDrawAtt.m_nType = nType;

                    OnTextBoxLostKeyboardFocus();
                    break;

                case CLPType.EDRAW_TYPE.eDRAW_STAMP:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;

                    // The type is set before SetStampBitmap and SetStampCursor because both act
                    // only when the type is already stamp.
                    m_sDrawAtt.m_nType = nType;
                    this.SetStampBitmap(hStampBit);
                    this.SetStampCursor(hStampCursor);

                    OnTextBoxLostKeyboardFocus();
                    break;
                case CLPType.EDRAW_TYPE.eDRAW_TEXT:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;
                    m_sDrawAtt.m_nType = nType;
                    // This case does not call OnTextBoxLostKeyboardFocus, so an open text box
                    // stays open when text mode is chosen again.
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW, true);
                    break;
                case CLPType.EDRAW_TYPE.eDRAW_NUMBER:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;

                    m_sDrawAtt.m_nType = nType;

                    OnTextBoxLostKeyboardFocus();
                    break;
                case CLPType.EDRAW_TYPE.eDRAW_IMAGE:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;

                    m_sDrawAtt.m_nType = nType;
                    OnTextBoxLostKeyboardFocus();
                    break;
                default:
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;

                    m_sDrawAtt.m_nType = CLPType.EDRAW_TYPE.eDRAW_NONE;
                    // With no tool selected, the overlay passes mouse input through to the windows
                    // below.
                    ClickThrough = true;
                    OnTextBoxLostKeyboardFocus();
                    break;
            }

            if (nType != CLPType.EDRAW_TYPE.eDRAW_TEXT)
            {
                SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW, false);
            }
        }

        /// <summary>
        /// Locking takes effect only when a tool is set: input passes through, canvas ink goes off,
        /// open text is committed, and m_bLock stops the mouse handlers. Unlocking restores the
        /// cursor and, for ink-based tools, the editing mode. Stamp, text, number and image tools
        /// already use None in SetDrawType, so the None set by locking is kept for them.
        /// </summary>
        public void Lock(bool bLock)
        {
            if (bLock)
            {
                if (m_sDrawAtt.m_nType != CLPType.EDRAW_TYPE.eDRAW_NONE)
                {
                    ClickThrough = true;
                    m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                    m_cInkCanvas.EditingMode = InkCanvasEditingMode.None;

                    OnTextBoxLostKeyboardFocus();

                    m_bLock = true;
                }
            }
            else
            {
                if (m_bLock)
                {
                    switch (m_sDrawAtt.m_nType)
                    {
                        case CLPType.EDRAW_TYPE.eDRAW_NORMALPEN:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Pen;
                            m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_HIGHLIGHTPEN:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Pen;
                            m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_LINE:
                        case CLPType.EDRAW_TYPE.eDRAW_LINEARROW:
                        case CLPType.EDRAW_TYPE.eDRAW_RECTANGE:
                        case CLPType.EDRAW_TYPE.eDRAW_ELLIPSE:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                            m_cInkCanvas.EditingMode = InkCanvasEditingMode.Ink;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_ERASER:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                            m_cInkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_STAMP:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_TEXT:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_NUMBER:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Cross;

                            break;
                        case CLPType.EDRAW_TYPE.eDRAW_IMAGE:
                            m_cInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow;

                            break;
                    }

                    m_bLock = false;

                    ClickThrough = false;
                }
            }
        }

        /// <summary>
        /// Applies the size to canvas ink at once and derives the text font size from it. For
        /// example, size 2 gives (2 + 12) * 4 / 3 = 18.67. UpdateTextBox then refits an open box to
        /// the new font.
        /// </summary>
        public void SetPenSize(int nPenSize)
        {
            m_sDrawAtt.m_nSize = nPenSize;
            m_cInkCanvas.DefaultDrawingAttributes.Width = m_sDrawAtt.m_nSize;
            m_cInkCanvas.DefaultDrawingAttributes.Height = m_sDrawAtt.m_nSize;

            m_cTextBox.FontSize = ((m_sDrawAtt.m_nSize + 12) * 4) / 3.0f;

            this.UpdateTextBox();
        }

        /// <summary>
        /// Only the RGB parts of the packed int are used, so the resulting background is opaque.
        /// The int is kept for SetCanvasBGImage.
        /// </summary>
        private void SetBGColor(int nColor)
        {
            System.Drawing.Color bgColor = System.Drawing.Color.FromArgb(nColor);
            this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(bgColor.R, bgColor.G, bgColor.B));
            m_nBGColor = nColor;
        }

        /// <summary>
        /// Puts the color on the window and makes the canvas transparent so the color shows
        /// through.
        /// </summary>
        public void SetCanvasBGColor(int nColor)
        {
            SetBGColor(nColor);
            m_cInkCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        public void SetCanvasBGTransparent()
        {
            this.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            m_cInkCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        /// <summary>
        /// Uniform stretch keeps the image's aspect ratio. Wherever the image does not cover the
        /// canvas, the window color from m_nBGColor shows. Without bFixRatio, the ImageBrush
        /// default of Fill stretches the image over the whole canvas. The brush is frozen after it
        /// is assigned, so it can no longer be changed.
        /// </summary>
        public void SetCanvasBGImage(IntPtr hBitmap, bool bFixRatio)
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, 
                IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (bFixRatio)
            {
                brush.Stretch = System.Windows.Media.Stretch.Uniform;
                m_cInkCanvas.Background = brush;
                SetBGColor(m_nBGColor);
            }
            else
            {
                m_cInkCanvas.Background = brush;
                SetBGColor(m_nBGColor);
            }

            brush.Freeze();
        }

        /// <summary>
        /// In shape mode the canvas ink stays transparent, as SetDrawType set it, while the text
        /// box and later strokes built from m_sDrawAtt take the new color. In text mode, a white
        /// color gets a black text box background so the text stays readable.
        /// </summary>
        public void SetDrawColor(int nColor)
        {
            m_sDrawAtt.SetColor(nColor);

            if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW))
                m_cInkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Transparent;
            else
                m_cInkCanvas.DefaultDrawingAttributes.Color = m_sDrawAtt.m_sColor;
            
            m_cTextBox.Foreground = new SolidColorBrush(m_sDrawAtt.m_sColor);
            m_cTextBox.Background = System.Windows.Media.Brushes.White;

            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_TEXT)
            {
                if (m_sDrawAtt.GetColor().Equals(Colors.White))
                    m_cTextBox.Background = System.Windows.Media.Brushes.Black;
            }
            // 하이라이트 펜 색상은 uint로 넘어오는데 color형으로 변환시
            // alpha가 0이기 때문에 코드를 추가 하였음
            if (m_sDrawAtt.m_nType != CLPType.EDRAW_TYPE.eDRAW_HIGHLIGHTPEN)
            {
                // Left unchanged in highlighter mode, so text committed there keeps the last
                // non-highlighter color.
                m_sPrevColor = m_sDrawAtt.m_sColor;
            }
        }

        /// <summary>
        /// Any previous stamp is dropped first, so a refused or failed call leaves no stamp at all.
        /// Returns true only in stamp mode, with a non-zero handle, when a bitmap is created from
        /// it.
        /// </summary>
        public bool SetStampBitmap(IntPtr hBitmap)
        {
            ClearStampBitmap();

            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_STAMP && hBitmap != IntPtr.Zero)
            {
                m_curStamp = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                if (m_curStamp != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Acts only in stamp mode with a non-zero handle. The handle is wrapped as not owned, so
        /// the SafeFileHandle never destroys the cursor.
        /// </summary>
        public void SetStampCursor(IntPtr hCursor)
        {
            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_STAMP && hCursor != IntPtr.Zero)
            {
                var osCursor = new System.Windows.Forms.Cursor(hCursor);
                if (osCursor != null)
                {
                    SafeFileHandle handle = new SafeFileHandle(osCursor.Handle, false);
                    m_cInkCanvas.Cursor = System.Windows.Interop.CursorInteropHelper.Create(handle);
                }
            }
        }

        /// <summary>
        /// Places the bitmap as a stroke with its top-left at the given point. For example, 200x100
        /// at (10, 20) gives corners (10,20), (10,120), (210,120) and (210,20). ADD_CMDSTACK makes
        /// it an undo entry in any tool mode. A zero handle does nothing.
        /// </summary>
        public void SetBoardImage(IntPtr hBitmap, int nPosX, int nPosY)
        {
            if (hBitmap != IntPtr.Zero)
            {
                BitmapSource board = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                if (board != null)
                {
                    StylusPointCollection ptcollection = new StylusPointCollection();
                    ptcollection.Add(new StylusPoint(nPosX, nPosY));
                    ptcollection.Add(new StylusPoint(nPosX, nPosY + board.Height));
                    ptcollection.Add(new StylusPoint(nPosX + board.Width, nPosY + board.Height));
                    ptcollection.Add(new StylusPoint(nPosX + board.Width, nPosY));

                    Stroke stroke = new CLPBitmapStroke(ptcollection, board);
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
                    m_cInkCanvas.Strokes.Add(stroke);
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);
                }
            }
        }

        /// <summary>
        /// Reads a native string from the pointer. The name goes to the text box and to text and
        /// marker strokes built later.
        /// </summary>
        public void SetFontName(IntPtr strFontName)
        {
            m_sDrawAtt.m_strFont = Marshal.PtrToStringAuto(strFontName);
            m_cTextBox.FontFamily = new FontFamily(m_sDrawAtt.m_strFont);
        }

        /// <summary>
        /// The callback fires only when the number changes. For example, from 4, SetStampNum(4) is
        /// silent and SetStampNum(0) reports 0.
        /// </summary>
        public void SetStampNum(int nNum)
        {
            if (m_nNumbering != nNum)
            {
                // callback for change numbering
                SendCallBackFunc(nNum, CLPType.ECALLBACK_TYPE.eCALLBACK_NUMBER);
            }
            m_nNumbering = nNum;
        }

        /// <summary>
        /// m_nLaserCmdCount counts the undo entries made in laser mode; m_nLaserStartIndex is the
        /// stroke index where laser marks begin.
        /// </summary>
        int m_nLaserCmdCount;
        int m_nLaserStartIndex;

        bool bLaserMode;
        public bool IsLaserMode
        {
            get
            {
                return bLaserMode;
            }
            set
            {
                bLaserMode = value;
            }
        }

        public void SetLaserMode(bool bMode)
        {
            // The laser marks go while laser mode is still on, so their removal is not recorded
            // and undoing their commands does not bring them back.
            if (bMode == false)
            {
                DeleteAllLaserItem();
            }

            IsLaserMode = bMode;

            // Strokes already present are not laser marks. With 3 strokes now, laser marks start
            // at index 3.
            if (IsLaserMode)
            {
                m_nLaserStartIndex = m_CmdStack.StrokeCollection.Count;
                m_nLaserCmdCount = 0;
            }
            else
            {
                m_nLaserStartIndex = 0;
            }
        }

        /// <summary>
        /// Keeps the time only in laser mode and only when it is non-zero; otherwise stores 0.
        /// Calling this before SetLaserMode(true) therefore stores 0.
        /// </summary>
        public void SetLaserTime(int nTime)
        {
            if(IsLaserMode && nTime!=0)
                m_sDrawAtt.m_nLaserTime = nTime;
            else
                m_sDrawAtt.m_nLaserTime = 0;
        }

        public void DeleteAllLaserItem()
        {
            // Outside laser mode there are no laser marks, and every stroke stays.
            if (IsLaserMode == false)
            {
                return;
            }

            // nDeleteCount is the number of strokes added since laser mode began or since the last
            // call to this method.
            int nStrokeCount = m_CmdStack.StrokeCollection.Count;
            int nDeleteCount = nStrokeCount - m_nLaserStartIndex;
            if(nDeleteCount > 0)
            {
                // Strokes from index m_nLaserStartIndex on were drawn in laser mode. Each
                // RemoveAt shifts the rest down, so the same index is removed on every pass. With
                // 5 strokes at the start and 8 now, index 5 is removed three times.
                for(int i=m_nLaserStartIndex; i<nStrokeCount; i++)
                {
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, true);
                    m_CmdStack.StrokeCollection.RemoveAt(m_nLaserStartIndex);
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, false);
                }
            }

            // Pops the laser commands from the undo side without passing them to redo, then resets
            // the command counter. The strokes left are those from before laser mode, so the next
            // laser marks start after them.
            for(int i=0; i<m_nLaserCmdCount; i++)
            {
                // Each call also goes through Undo's text commit and marker-number check before
                // the stack pops.
                Undo(false);
            }
            m_nLaserCmdCount = 0;
            m_nLaserStartIndex = m_CmdStack.StrokeCollection.Count;
        }

        /// <summary>
        /// When the newest undo entry is a stroke command, removes the oldest laser stroke, at
        /// index m_nLaserStartIndex. For line, arrow, rectangle and ellipse entries, a further
        /// stroke at that index is removed. The removals run with REMOVE_CMDSTACK set, so in laser
        /// mode they add no undo entries.
        /// </summary>
        public void DeleteLaserItem()
        {
            // The as-cast yields null for any other kind of entry, and then nothing is removed.
            StrokesAddedOrRemovedCI cic = m_CmdStack.UndoItem() as StrokesAddedOrRemovedCI;

            if (cic != null)
            {
                LPDrawAtt drawAtt = cic.GetDrawAtt;
                Stroke sk = null;
                int nStrokeIndex = m_nLaserStartIndex;
                int nStrokeCount = m_CmdStack.StrokeCollection.Count;

                if (drawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE ||
                    drawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW ||
                    drawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_RECTANGE ||
                    drawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_ELLIPSE)
                {
                    // A negative start index is treated as 0, the first stroke.
                    if (nStrokeIndex < 0)
                        nStrokeIndex = 0;
                    if (nStrokeCount > nStrokeIndex)
                        sk = m_CmdStack.StrokeCollection[nStrokeIndex];
                    
                    if (sk != null)
                    {
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, true);
                        m_cInkCanvas.Strokes.Remove(sk);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, false);
                        sk = null;
                    }
                }
                
                if (nStrokeIndex < 0)
                    nStrokeIndex = 0;
                if (nStrokeCount > nStrokeIndex)
                    sk = m_CmdStack.StrokeCollection[nStrokeIndex];

                if (sk != null)
                {
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, true);
                    m_cInkCanvas.Strokes.Remove(sk);
                    SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK, false);
                    sk = null;
                }
            }
        }

        /// <summary>
        /// Commits an open text box, then sets marker numbering from the newest entry.
        /// SetUndoRedoStampNum has to run before m_CmdStack.Undo because it inspects the entry
        /// about to be undone.
        /// </summary>
        public void Undo(bool bUseRedo = true)
        {
            this.OnTextBoxLostKeyboardFocus();

            if (m_CmdStack.CanUndo)
            {
                // check undo item and change m_nNumbering
                SetUndoRedoStampNum(true);
                // ignore redo for laser mode
                m_CmdStack.Undo(bUseRedo);
            }
        }

        /// <summary>
        /// Same order as Undo: the entry about to be redone sets the marker number before the stack
        /// replays it.
        /// </summary>
        public void Redo()
        {
            this.OnTextBoxLostKeyboardFocus();

            if (m_CmdStack.CanRedo)
            {
                // check redo item and change m_nNumbering
                SetUndoRedoStampNum(false);
                m_CmdStack.Redo();
            }
        }

        /// <summary>
        /// Acts only on stroke entries made with editing mode None by the number tool, and only
        /// when at least one stroke is present. Undoing marker "3" sets numbering to 2, so the next
        /// marker is 3 again; redoing it sets numbering to 3. A result below 0 becomes 0.
        /// </summary>
        private void SetUndoRedoStampNum(bool bUndo)
        {
            StrokesAddedOrRemovedCI cic = null;

            if (bUndo)
            {
                cic = m_CmdStack.UndoItem() as StrokesAddedOrRemovedCI;
            }
            else
            {
                cic = m_CmdStack.RedoItem() as StrokesAddedOrRemovedCI;
            }

            if (cic != null)
            {
                if (cic.GetInkCanvasEditingMode == InkCanvasEditingMode.None)
                {
                    LPDrawAtt drawAtt = cic.GetDrawAtt;
                    if (drawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
                    {
                        int nCount = m_CmdStack.StrokeCollection.Count - 1;
                        Stroke sk = null;
                        if (nCount >= 0)
                            sk = m_CmdStack.StrokeCollection[nCount];

                        if (sk != null)
                        {
                            int nStamp = 0;
                            if (bUndo)
                            {
                                nStamp = Convert.ToInt32(drawAtt.m_strText) - 1;
                            }
                            else
                            {
                                nStamp = Convert.ToInt32(drawAtt.m_strText);
                            }

                            if (nStamp < 0)
                                nStamp = 0;

                            this.SetStampNum(nStamp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clear runs first, so its removal entry is already on the stack when the stack's ClearAll
        /// is called.
        /// </summary>
        public void ClearAll()
        {
            OnTextBoxLostKeyboardFocus();

            this.Clear();
            m_CmdStack.ClearAll();
        }

        /// <summary>
        /// Sets or clears the given bits and leaves the others alone. For example, setting
        /// ADD_CMDSTACK leaves SHAPE_DRAW as it was.
        /// </summary>
        void SetFlag(CLPType.ELPEN_FLAG nFlag, bool bSet)
        {
            if(bSet)
            {
                m_nFlag |= nFlag;
            }
            else
            {
                m_nFlag &= (~nFlag);
            } 
        }

        /// <summary>
        /// True only when every bit of nFlag is set.
        /// </summary>
        bool IsSetFlag(CLPType.ELPEN_FLAG nFlag)
        {
            return (m_nFlag & nFlag) == nFlag;
        }

        /// <summary>
        /// Stores the window rect. OnLoad applies it, and UpdateLPWndRect refreshes it.
        /// </summary>
        private void SetSize(int x, int y, int nWidth, int nHeight)
        {
            m_rcWin.X = x;
            m_rcWin.Y = y;
            m_rcWin.Width = nWidth;
            m_rcWin.Height = nHeight;
        }

        public System.Windows.Rect GetSize()
        {
            return m_rcWin;
        }

        /// <summary>
        /// The stamp is frozen before the reference is dropped.
        /// </summary>
        private void ClearStampBitmap()
        {
            if (m_curStamp != null)
            {
                m_curStamp.Freeze();
                m_curStamp = null;
            }
        }

        /// <summary>
        /// Applies the stored rect to the window at load time. The handle read here is the one that
        /// UpdateLPWndRect moves and GetHwndInkcanvas returns.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Left = m_rcWin.X;
            Top = m_rcWin.Y;
            Width = m_rcWin.Width;
            Height = m_rcWin.Height;

            // for textBox
            WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(this));
            m_hWnd = helper.Handle;
        }

        /// <summary>
        /// Commits any open text and closes the box.
        /// </summary>
        public void ClearTextBox()
        {
            OnTextBoxLostKeyboardFocus();
        }

        /// <summary>
        /// Rebuilds the preview from the press point to sPoint on each call. Lines and arrows get
        /// two points; rectangles and ellipses get a closed five-point box. The old preview is
        /// removed before the new one is added. With SHAPE_DRAW set and ADD_CMDSTACK clear, neither
        /// change reaches the undo stack.
        /// </summary>
        void OnShapeDrawing(Point sPoint)
        {
            StylusPointCollection ptCollection = new StylusPointCollection();

            if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINE ||
                m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_LINEARROW)
            {
                // With Shift held, the end point moves onto the nearest 45-degree direction at the
                // same distance. For example, from (0,0) to (10,2) snaps to 360 degrees, giving
                // about (10.2, 0).
                if (IsShiftKey == true)
                {
                    double angle = GetCalcAngle(m_sDownPos, sPoint);
                    Point calcPoint = GetRotatePoint(angle, m_sDownPos, sPoint);

                    ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    ptCollection.Add(new StylusPoint(calcPoint.X, calcPoint.Y));
                }
                else
                {
                    ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    ptCollection.Add(new StylusPoint(sPoint.X, sPoint.Y));
                }
            }
            else
            {
                // With Shift held, the box becomes a square drawn from the press point into the
                // drag's quadrant, with a side equal to the larger of the two offsets. Press
                // (100,100) and pointer (130,110): the quadrant is 45, the offsets are 30 and 10,
                // so the square reaches (130,130).
                if (IsShiftKey == true)
                {
                    double angle = GetShapeCalcAngle(m_sDownPos, sPoint);
                    double dLen = 0;
                    double nX = 0;
                    double nY = 0;

                    if (angle == 45.0f)
                    {
                        nX = sPoint.X - m_sDownPos.X;
                        nY = sPoint.Y - m_sDownPos.Y;

                        if (nX > nY)
                            dLen = nX;
                        else
                            dLen = nY;

                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y + dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X + dLen, m_sDownPos.Y + dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X + dLen, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    }
                    else if (angle == 135.0f)
                    {
                        nX = m_sDownPos.X - sPoint.X;
                        nY = sPoint.Y - m_sDownPos.Y;

                        if (nX > nY)
                            dLen = nX;
                        else
                            dLen = nY;

                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y + dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X - dLen, m_sDownPos.Y + dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X - dLen, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    }
                    else if (angle == 225.0f)
                    {
                        nX = m_sDownPos.X - sPoint.X;
                        nY = m_sDownPos.Y - sPoint.Y;

                        if (nX > nY)
                            dLen = nX;
                        else
                            dLen = nY;

                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y - dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X - dLen, m_sDownPos.Y - dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X - dLen, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    }
                    else
                    {
                        nX = sPoint.X - m_sDownPos.X;
                        nY = m_sDownPos.Y - sPoint.Y;

                        if (nX > nY)
                            dLen = nX;
                        else
                            dLen = nY;

                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y - dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X + dLen, m_sDownPos.Y - dLen));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X + dLen, m_sDownPos.Y));
                        ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    }
                }
                else
                {
                    // Without Shift, the press point and the pointer are opposite corners, in any
                    // direction.
                    ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                    ptCollection.Add(new StylusPoint(m_sDownPos.X, sPoint.Y));
                    ptCollection.Add(new StylusPoint(sPoint.X, sPoint.Y));
                    ptCollection.Add(new StylusPoint(sPoint.X, m_sDownPos.Y));
                    ptCollection.Add(new StylusPoint(m_sDownPos.X, m_sDownPos.Y));
                }
            }

            // m_cCurStroke stays set between moves, so the key handlers can redraw the preview
            // when Shift changes.
            if (m_cCurStroke != null)
                m_cInkCanvas.Strokes.Remove(m_cCurStroke);

            m_cCurStroke = new CLPStroke(ptCollection, m_sDrawAtt);
            m_cInkCanvas.Strokes.Add(m_cCurStroke);
        }

        // Drawable
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses while locked are ignored. In text mode a press either commits the open text
            // box or opens a new one; other tools act on move and release.
            if (m_bLock == false)
            {
                // Every tool keeps the down point: stamps and markers compare moves against it.
                m_sDownPos = e.GetPosition((IInputElement)sender);
                SendEraseRect(m_sDownPos);
                if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW) ||
                    IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW))
                {
                    if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW))
                    {
                        var color = new SolidColorBrush(m_sDrawAtt.m_sColor);
                        // A press while the box is open commits its text at the box's bounds. The
                        // stroke added here goes in with TEXT_DRAW set and no ADD_CMDSTACK, so it
                        // is not recorded; OnMouseUp then swaps it for a clone under ADD_CMDSTACK,
                        // which is recorded. This press does not open a new box.
                        if (IsVisibleBoolean)
                        {
                            StylusPointCollection ptCollection = new StylusPointCollection();
                            ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y));
                            ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y + m_rcMaxTextBox.Height));
                            ptCollection.Add(new StylusPoint(m_sObjPos.X + m_rcMaxTextBox.Width, m_sObjPos.Y + m_rcMaxTextBox.Height));
                            ptCollection.Add(new StylusPoint(m_sObjPos.X + m_rcMaxTextBox.Width, m_sObjPos.Y));
                            ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y));

                            m_sDrawAtt.m_strText = m_cTextBox.Text;

                            if (string.IsNullOrEmpty(m_sDrawAtt.m_strFont))
                            {
                                m_sDrawAtt.m_strFont = Fonts.SystemTypefaces.ToString();
                            }

                            if (m_cCurStroke != null)
                                m_cInkCanvas.Strokes.Remove(m_cCurStroke);

                            m_cCurStroke = new CLPStroke(ptCollection, m_sDrawAtt);
                            m_cInkCanvas.Strokes.Add(m_cCurStroke);
                            IsVisibleBoolean = false;
                            m_cTextBox.Text = string.Empty;
                            color.Freeze();
                        }
                        else
                        {
                            // Initialize TextBox Font Size
                            m_cTextBox.FontSize = ((m_sDrawAtt.m_nSize + 12) * 4) / 3.0f;

                            //Text color 설정
                            m_cTextBox.Foreground = color;
                            // The box opens at the press point at its minimum size. m_rcMaxTextBox
                            // and m_sObjPos start at the same point, so the text stroke lands
                            // where the box is.
                            m_cTextBox.SetValue(Canvas.LeftProperty, m_sDownPos.X);
                            m_cTextBox.SetValue(Canvas.TopProperty, m_sDownPos.Y);
                            m_cTextBox.Width = m_cTextBox.MinWidth;
                            m_cTextBox.Height = m_cTextBox.MinHeight;

                            m_rcMaxTextBox.X = m_sDownPos.X;
                            m_rcMaxTextBox.Y = m_sDownPos.Y;
                            m_rcMaxTextBox.Width = m_cTextBox.MinWidth;
                            m_rcMaxTextBox.Height = m_cTextBox.MinHeight;

                            m_sObjPos = m_sDownPos;

                            IsVisibleBoolean = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only drags with the left button count. Shapes redraw their preview on each move. Stamp
        /// and number tools only note that the pointer left the press point, which stops OnMouseUp
        /// from placing anything for that press.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_bLock == false)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    SendEraseRect(e.GetPosition((IInputElement)sender));
                    if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW))
                    {
                        m_sMovePos = e.GetPosition((IInputElement)sender);
                        OnShapeDrawing(m_sMovePos);
                    }
                    else if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_STAMP ||
                        m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
                    {
                        Point sPoint = e.GetPosition((IInputElement)sender);
                        if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_HAS_MOUSE_MOVE) == false &&
                            m_sDownPos.Equals(sPoint) == false)
                        {
                            SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_HAS_MOUSE_MOVE, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every unlocked release counts as an editing operation. Stamp and number tools place
        /// their item at the release point unless the pointer moved during the press; other tools
        /// commit their preview stroke. HAS_MOUSE_MOVE is cleared at the end, so the next press
        /// starts fresh.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_bLock == false)
            {
                ++m_nEditingOperationCount;
                if (m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_STAMP ||
                    m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
                {
                    Point sPoint = e.GetPosition((IInputElement)sender);
                    StylusPointCollection ptCollection = new StylusPointCollection();
                    // The stamp is centered on the release point: a 40x30 stamp at (100,100) spans
                    // (80,85) to (120,115), and the fifth point closes the outline. In stamp mode
                    // with no bitmap, nothing is placed.
                    if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_HAS_MOUSE_MOVE) == false &&
                        m_curStamp != null)
                    {
                        ptCollection.Add(new StylusPoint(sPoint.X - m_curStamp.Width / 2, sPoint.Y - m_curStamp.Height / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X - m_curStamp.Width / 2, sPoint.Y + m_curStamp.Height / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X + m_curStamp.Width / 2, sPoint.Y + m_curStamp.Height / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X + m_curStamp.Width / 2, sPoint.Y - m_curStamp.Height / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X - m_curStamp.Width / 2, sPoint.Y - m_curStamp.Height / 2));

                        Stroke stroke = new CLPBitmapStroke(ptCollection, m_curStamp);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
                        m_cInkCanvas.Strokes.Add(stroke);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);
                    }
                    else if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_HAS_MOUSE_MOVE) == false &&
                         m_curStamp == null &&
                         m_sDrawAtt.m_nType == CLPType.EDRAW_TYPE.eDRAW_NUMBER)
                    {
                        // Markers count up from the last number. Marker 999 is drawn, numbering
                        // then resets to 0, and the next marker is 1. SetStampNum reports the new
                        // number to the host.
                        int nNum = m_nNumbering;

                        nNum++;
                        m_sDrawAtt.m_strText = nNum.ToString("D");
                        if (nNum == 999)
                        {
                            nNum = 0;
                        }

                        if (string.IsNullOrEmpty(m_sDrawAtt.m_strFont))
                        {
                            m_sDrawAtt.m_strFont = Fonts.SystemTypefaces.ToString();
                        }

                        this.SetStampNum(nNum);

                        // The marker box is centered on the release point with side m_nSize; at
                        // size 20 it reaches 10 in each direction.
                        ptCollection.Add(new StylusPoint(sPoint.X - m_sDrawAtt.m_nSize / 2, sPoint.Y - m_sDrawAtt.m_nSize / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X - m_sDrawAtt.m_nSize / 2, sPoint.Y + m_sDrawAtt.m_nSize / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X + m_sDrawAtt.m_nSize / 2, sPoint.Y + m_sDrawAtt.m_nSize / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X + m_sDrawAtt.m_nSize / 2, sPoint.Y - m_sDrawAtt.m_nSize / 2));
                        ptCollection.Add(new StylusPoint(sPoint.X - m_sDrawAtt.m_nSize / 2, sPoint.Y - m_sDrawAtt.m_nSize / 2));

                        Stroke stroke = new CLPStroke(ptCollection, m_sDrawAtt);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
                        m_cInkCanvas.Strokes.Add(stroke);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);
                    }
                }
                else
                {
                    // The preview is removed and a clone is re-added under ADD_CMDSTACK. Since
                    // shape or text mode is active, the undo stack records the clone's addition
                    // and not the preview's removal.
                    if (m_cCurStroke != null)
                    {
                        m_cInkCanvas.Strokes.Remove(m_cCurStroke);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
                        m_cInkCanvas.Strokes.Add(m_cCurStroke.Clone());
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);

                        m_cCurStroke = null;
                    }
                }
                SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_HAS_MOUSE_MOVE, false);
            }
        }

        /// <summary>
        /// Decides whether a collection change becomes an undo entry. Two kinds are skipped: shape-
        /// or text-mode changes made without ADD_CMDSTACK, such as previews, and laser-mode
        /// removals made under REMOVE_CMDSTACK. Everything else, including plain pen ink and
        /// erasing, is recorded with the current editing mode, operation count and tool state.
        /// </summary>
        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            bool bCheck = true;

            if ((IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_SHAPE_DRAW) || IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW)) &&
                !IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK))
                bCheck = false;

            if (IsLaserMode && IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_REMOVE_CMDSTACK))
                bCheck = false;

            if (bCheck == true)
            {
                StrokeCollection newStrokes = new StrokeCollection(e.Added);
                StrokeCollection removedStrokes = new StrokeCollection(e.Removed);

                CommandItem command = new StrokesAddedOrRemovedCI(m_CmdStack, m_cInkCanvas.EditingMode,
                                          newStrokes, removedStrokes, m_nEditingOperationCount, m_sDrawAtt);
                m_CmdStack.Enqueue(command);

                if (IsLaserMode)
                {
                    // The host receives the time of day in milliseconds plus the laser time. At
                    // 10:00:00.000 with a laser time of 3000, that is 36000000 + 3000 = 36003000.
                    int nOutTime = (int)DateTime.Now.TimeOfDay.TotalMilliseconds + m_sDrawAtt.m_nLaserTime;

                    SendCallBackFunc(nOutTime, CLPType.ECALLBACK_TYPE.eCALLBACK_LASER);
                    // Each recorded laser entry is counted, so DeleteAllLaserItem can pop the same
                    // number.
                    m_nLaserCmdCount++;
                }
            }
        }

        /// <summary>
        /// Updates the stored rect and moves the native window directly through the handle read in
        /// OnLoad.
        /// </summary>
        public void UpdateLPWndRect(int x, int y, int nWidth, int nHeight)
        {
            SetSize(x, y, nWidth, nHeight);
            MoveWindow(m_hWnd, x, y, nWidth, nHeight, true);
        }

        /// <summary>
        /// Returns the handle read in OnLoad; it is zero before the window has loaded.
        /// </summary>
        public System.IntPtr GetHwndInkcanvas()
        {
            return m_hWnd;
        }

        /// <summary>
        /// DoShow and DoMinimize are inverses of each other, and DoMinimize(true) hides the window
        /// rather than minimizing it.
        /// </summary>
        public void DoShow(bool bShow)
        {
            if (bShow)
                Show();
            else
                Hide();
        }

        public void DoMinimize(bool bMinimize)
        {
            if (bMinimize)
                Hide();
            else
                Show();
        }

        /// <summary>
        /// Stores where inside the box the press landed; this is the drag offset.
        /// </summary>
        void OnTextBoxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_sObjDownPos = e.GetPosition((UIElement)sender);
        }

        void OnTextBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_sObjDownPos.X = 0;
            m_sObjDownPos.Y = 0;
        }

        /// <summary>
        /// While the box is open in text mode, any pointer move over it takes keyboard focus and is
        /// marked handled. With the left button down, the box follows the pointer and keeps the
        /// grab offset: grabbed at (5,3), with the pointer at (200,150) in the parent, the box's
        /// top-left moves to (195,147). m_rcMaxTextBox and m_sObjPos follow, so committed text
        /// lands there.
        /// </summary>
        void OnTextBoxMouseMove(object sender, MouseEventArgs e)
        {
            if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW) && IsVisibleBoolean)
            {
                m_cTextBox.Focus();
                e.Handled = true;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_sObjPos.X = e.GetPosition(this.m_cTextBox.Parent as FrameworkElement).X - m_sObjDownPos.X;
                m_sObjPos.Y = e.GetPosition(this.m_cTextBox.Parent as FrameworkElement).Y - m_sObjDownPos.Y;

                m_cTextBox.SetValue(Canvas.LeftProperty, m_sObjPos.X);
                m_cTextBox.SetValue(Canvas.TopProperty, m_sObjPos.Y);

                m_rcMaxTextBox.X = m_sObjPos.X;
                m_rcMaxTextBox.Y = m_sObjPos.Y;
            }
        }

        /// <summary>
        /// Refits the box on each text change.
        /// </summary>
        void AutoFitTextBox(object sender, TextChangedEventArgs e)
        {
            UpdateTextBox();
        }

        /// <summary>
        /// Width is the right edge of the position after the last character plus 10, and it only
        /// grows; height follows the text and can shrink. With that edge at 80 and the bottom at
        /// 20, the box becomes 90 by 30, and deleting text keeps it 90 wide. Empty text measures
        /// from MinWidth and MinHeight instead.
        /// </summary>
        void UpdateTextBox()
        {
            int nTextBoxWidth = 10;
            int nTextBoxHeight = 10;

            if (m_cTextBox.Text.Length != 0)
            {
                Rect sRect = m_cTextBox.GetRectFromCharacterIndex(m_cTextBox.Text.Length);
                nTextBoxWidth += (int)sRect.Right;
                nTextBoxHeight += (int)sRect.Bottom;
            }
            else
            {
                nTextBoxWidth += (int)m_cTextBox.MinWidth;
                nTextBoxHeight += (int)m_cTextBox.MinHeight;
            }

            if (nTextBoxWidth > m_rcMaxTextBox.Width)
            {
                m_rcMaxTextBox.Width = nTextBoxWidth;
            }

            m_rcMaxTextBox.Height = nTextBoxHeight;

            m_cTextBox.Width = m_rcMaxTextBox.Width;
            m_cTextBox.Height = m_rcMaxTextBox.Height;
        }

        /// <summary>
        /// Commits non-empty text as a text-type stroke at the box's bounds, then closes and
        /// empties the box; empty text just closes it. The type and color are swapped in only for
        /// the stroke and restored afterwards, and in highlighter mode the text takes m_sPrevColor.
        /// </summary>
        void OnTextBoxLostKeyboardFocus()
        {
            if (IsVisibleBoolean)
            {
                if (m_cTextBox.Text.Length != 0)
                {
                    System.Windows.Media.Color tmpColor = m_sDrawAtt.m_sColor;
                    CLPType.EDRAW_TYPE tmpType = m_sDrawAtt.m_nType;
                    m_sDrawAtt.m_nType = CLPType.EDRAW_TYPE.eDRAW_TEXT;
                    if (tmpType == CLPType.EDRAW_TYPE.eDRAW_HIGHLIGHTPEN)
                    {
                        m_sDrawAtt.m_sColor = m_sPrevColor;
                    }

                    StylusPointCollection ptCollection = new StylusPointCollection();
                    ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y));
                    ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y + m_rcMaxTextBox.Height));
                    ptCollection.Add(new StylusPoint(m_sObjPos.X + m_rcMaxTextBox.Width, m_sObjPos.Y + m_rcMaxTextBox.Height));
                    ptCollection.Add(new StylusPoint(m_sObjPos.X + m_rcMaxTextBox.Width, m_sObjPos.Y));
                    ptCollection.Add(new StylusPoint(m_sObjPos.X, m_sObjPos.Y));

                    m_sDrawAtt.m_strText = m_cTextBox.Text;

                    if (string.IsNullOrEmpty(m_sDrawAtt.m_strFont))
                    {
                        m_sDrawAtt.m_strFont = System.Windows.Media.Fonts.SystemTypefaces.ToString();
                    }

                    m_cCurStroke = new CLPStroke(ptCollection, m_sDrawAtt);
                    // This plain add is recorded only when neither the shape nor the text flag is
                    // set. With TEXT_DRAW set, as during SetDrawType, only the clone added under
                    // ADD_CMDSTACK is recorded.
                    m_cInkCanvas.Strokes.Add(m_cCurStroke);
                    if (m_cCurStroke != null)
                    {
                        m_cInkCanvas.Strokes.Remove(m_cCurStroke);
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, true);
                        m_cInkCanvas.Strokes.Add(m_cCurStroke.Clone());
                        SetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_ADD_CMDSTACK, false);

                        m_cCurStroke = null;
                    }
                    m_sDrawAtt.m_nType = tmpType;
                    m_sDrawAtt.m_sColor = tmpColor;
                }

                IsVisibleBoolean = false;
                m_cTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Pressing Shift immediately redraws a shape preview from the last move point, with
        /// snapping. Alt+F4 arrives as Key.System with SystemKey F4 and is marked handled here.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (IsShiftKey == false)
                {
                    IsShiftKey = true;
                    if (m_cCurStroke != null)
                    {
                        OnShapeDrawing(m_sMovePos);
                    }
                }
            }

            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releasing any key, not only Shift, clears the Shift state and redraws a shape preview
        /// without snapping.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (IsShiftKey == true)
            {
                IsShiftKey = false;
                if (m_cCurStroke != null)
                {
                    OnShapeDrawing(m_sMovePos);
                }
            }
        }

        /// <summary>
        /// Atan2 takes dx first, so 0 degrees points down the screen's y axis and positive angles
        /// turn toward +x. Right gives 90, down 0, left -90 and up 180.
        /// </summary>
        public static double GetAngle(Point ptSrc, Point ptDst)
        {
            double dx = ptDst.X - ptSrc.X;
            double dy = ptDst.Y - ptSrc.Y;

            return (Math.Atan2(dx, dy) * 180.0f / Math.PI);
        }

        /// <summary>
        /// Maps that angle to the nearest of eight directions, returned in the cos/sin convention
        /// that GetRotatePoint uses, where 360 is right and 90 is down because screen y grows
        /// downward. A raw 45 (down-right) stays 45, and a raw 0 (down) becomes 90.
        /// </summary>
        public static double GetCalcAngle(Point ptSrc, Point ptDst)
        {
            double dAngle = GetAngle(ptSrc, ptDst);

            if (dAngle >= 112.5f && dAngle < 157.5f)
            {
                dAngle = 315.0f; // up-right
            }
            else if (dAngle >= 67.5f && dAngle < 112.5f)
            {
                dAngle = 360.0f; // right
            }
            else if (dAngle >= 22.5f && dAngle < 67.5f)
            {
                dAngle = 45.0f; // down-right
            }
            else if (dAngle >= -22.5f && dAngle < 22.5f)
            {
                dAngle = 90.0f; // down
            }
            else if (dAngle >= -67.5f && dAngle < -22.5f)
            {
                dAngle = 135.0f; // down-left
            }
            else if (dAngle >= -112.5f && dAngle < -67.5f)
            {
                dAngle = 180.0f; // left
            }
            else if (dAngle >= -157.5f && dAngle < -112.5f)
            {
                dAngle = 225.0f; // up-left
            }
            else
            {
                dAngle = 270.0f; // up
            }

            return dAngle;
        }

        /// <summary>
        /// Picks the quadrant of the drag for square boxes: down-right 45, down-left 135, up-left
        /// 225, up-right 315. A point straight below the start, or equal to it, gives 45; a point
        /// straight to the right gives 315.
        /// </summary>
        public static double GetShapeCalcAngle(Point ptSrc, Point ptDst)
        {
            double dAngle = GetAngle(ptSrc, ptDst);

            if (dAngle >= 0.0f && dAngle < 90.0f)
            {
                dAngle = 45.0f;
            }
            else if (dAngle >= -90.0f && dAngle < 0.0f)
            {
                dAngle = 135.0f;
            }
            else if (dAngle >= -180.0f && dAngle < -90.0f)
            {
                dAngle = 225.0f;
            }
            else
            {
                dAngle = 315.0f;
            }

            return dAngle;
        }

        public static double GetDistance(Point ptSrc, Point ptDst)
        {
            double dx = ptDst.X - ptSrc.X;
            double dy = ptDst.Y - ptSrc.Y;

            return (Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2)));
        }

        /// <summary>
        /// Returns the point at the same distance from ptSrc as ptDst, in the direction nAngle
        /// degrees with y pointing down.
        /// </summary>
        Point GetRotatePoint(double nAngle, Point ptSrc, Point ptDst)
        {
            double dRadian = (nAngle * Math.PI) / 180.0f;

            double dDist = GetDistance(ptSrc, ptDst);

            double x = ptSrc.X + (dDist * Math.Cos(dRadian));
            double y = ptSrc.Y + (dDist * Math.Sin(dRadian));


            return new Point(x, y);
        }

        /// <summary>
        /// A double click while the text box is open in text mode selects all of its text.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsSetFlag(CLPType.ELPEN_FLAG.eLPEN_FLAG_TEXT_DRAW) && IsVisibleBoolean)
                m_cTextBox.SelectAll();
        }

        // system close message prevention
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close is cancelled, including Close() from code, and the window is hidden
            // instead, so Delete takes it off the screen. A closing window cannot hide itself, so
            // the hiding waits for the dispatcher.
            e.Cancel = true;
            this.Dispatcher.BeginInvoke(new Action(Hide));
        }
    }
}
