/*
 * Outlines a rectangle on screen with a borderless, topmost window that lets mouse input through.
 * Black is removed by a colour key, so only the 2-pixel edges can show, and they are magenta only
 * while the visible flag is set. MoveCurWin sets the flag and moves the window onto the target
 * area. MoveCurWinClear clears the flag and parks the window. Both calls repaint, and the Paint
 * handler draws with whatever flag value is current at that moment.
 */
namespace BelteDex
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    /// <summary>
    /// キャレットが見えない場合にキャレットをエミュレートさせる為、枠表示するためのフォーム
    /// </summary>
    public class BelteDexCurWin : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Chooses the edge colour in CurWinPaint: true gives magenta edges, and false gives black
        /// ones that the colour key hides.
        /// </summary>
        private bool _VisibleFlag = false;

        [DllImport("user32.dll",EntryPoint="SetLayeredWindowAttributes",
                  CharSet=CharSet.Auto)]
        public static extern bool SetLayeredWindowAttributes(
                                              IntPtr hWnd,       //フォームのハンドル
                                              Int32 crKey,       //透明色
                                              Byte Alpha,        //透明度（0は完全に透明になる）
                                              Int32 dwFlags);    //フラグ

        [DllImport("user32.dll",EntryPoint="SetWindowPos",
                  CharSet=CharSet.Auto)]
        public static extern bool SetWindowPos(
                                              IntPtr hWnd,       //ウィンドウのハンドル
                                              Int32 hWndInsertAfter, //z順
                                              Int32 X,           //Ｘ座標
                                              Int32 Y,           //Ｙ座標
                                              Int32 cx,          //幅
                                              Int32 cy,          //高さ
                                              UInt32 uFlags);    //フラグ

        [DllImport("user32.dll",EntryPoint="MoveWindow",
                  CharSet=CharSet.Auto)]
        public static extern Int32 MoveWindow(
                                              IntPtr hWnd,       //ウィンドウのハンドル
                                              Int32 X,           //Ｘ座標
                                              Int32 Y,           //Ｙ座標
                                              Int32 nWidth,      //幅
                                              Int32 nHeight,     //高さ
                                              Int32 bRepaint);    //再描画

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        #region Windows フォーム デザイナで生成されたコード 

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BelteDexCurWin
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.ControlBox = false;
            this.Name = "BelteDexCurWin";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "BelteDexCurWin";
            this.Load += new System.EventHandler(BelteDexCurWin_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BelteDexCurWin_Paint);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Setting this does not repaint. The change shows at the next Paint, such as the one that
        /// MoveWindow triggers.
        /// </summary>
        public bool VisibleFlag
        {
            get { return _VisibleFlag; }
            set { _VisibleFlag = value; }
        }

        public BelteDexCurWin()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            this._VisibleFlag = false;
        }

        public void    CurWinPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Fills the window black, which the colour key in Load makes transparent, then draws
            // the four 2-pixel edges along its sides.
            Rectangle rect = this.ClientRectangle;

            // Black must equal the colour key 0 given in Load, or the fill would show as an opaque
            // block.
            Color bgc = Color.FromArgb(0, 0, 0);
            Brush bgb = new SolidBrush(bgc);
            e.Graphics.FillRectangle(bgb, rect);
            bgb.Dispose();

            Color c;
            if (_VisibleFlag){
                c = Color.FromArgb(255, 0, 255);
            } else {
                // Black edges vanish along with the background, so a cleared frame leaves the
                // whole window invisible while it is still shown.
                c = Color.FromArgb(0, 0, 0);
            }

            // For a 50×50 client area the top edge covers rows 0–1 and the bottom edge rows 48–49.
            // The side edges cover columns 0–1 and 48–49 over rows 2–47 only, so no corner is
            // painted twice.
            Brush b = new SolidBrush(c);
            //上辺
            e.Graphics.FillRectangle(b, rect.Left, rect.Top, rect.Width, 2);

            //下辺
            e.Graphics.FillRectangle(b, rect.Left, rect.Bottom - 2, rect.Width, 2);

            //左辺
            e.Graphics.FillRectangle(b, rect.Left, rect.Top + 2, 2, rect.Height - 4);

            //右辺
            e.Graphics.FillRectangle(b, rect.Right - 2, rect.Top + 2, 2, rect.Height - 4);
            b.Dispose();
        }

        public void MoveCurWin(int X, int Y, int nWidth, int nHeight)
        {
            _VisibleFlag = true;
            // The flag is set first because the repaint requested by the last argument reads it.
            // The rectangle is the frame's outer edge in screen coordinates, since the window has
            // no border.
            MoveWindow(this.Handle, X, Y, nWidth, nHeight, 1);
        }

        public void MoveCurWinClear()
        {
            _VisibleFlag = false;
            // Parks the window at (10,10) with a 50×50 size, where its all-black paint makes it
            // invisible without hiding it.
            MoveWindow(this.Handle, 10,10,50,50,1);
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get { 
                System.Windows.Forms.CreateParams thisCP = base.CreateParams;
                // Replaces the base style outright with WS_VISIBLE alone, so the window gets no
                // caption or frame. WS_EX_LAYERED is required by SetLayeredWindowAttributes in
                // Load, and WS_EX_TRANSPARENT passes mouse input to the windows beneath.
                thisCP.Style = 0x10000000;
                thisCP.ExStyle = 0x00080000 | 0x00000020;

                if (this.FormBorderStyle != System.Windows.Forms.FormBorderStyle.None)
                {
                    thisCP.Style &= ~0x00800000;
                    //WS_BORDER
                    thisCP.Style &= ~0x00040000;
                    //WS_THICKFRAME
                }

                return thisCP; 
            }
        }

        /// <summary>
        /// Runs once the handle exists. It applies the colour key (flag 1 uses key 0, and the alpha
        /// argument is not used), then makes the window topmost without activating it. That call
        /// also moves the window to (0,0) at 10×10, because its flags keep neither the position nor
        /// the size.
        /// </summary>
        private void BelteDexCurWin_Load(object sender, System.EventArgs e)
        {
            //透明メソッドの呼び出し。透明色をＢｌａｃｋとし、色キーで抜けるようにする。
            SetLayeredWindowAttributes(this.Handle, 0, 0, 0x00000001);

            // 最前面に表示
            SetWindowPos(this.Handle, -1, 0, 0, 10, 10,0x0010);
        }

        private void BelteDexCurWin_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            CurWinPaint(e);
        }
    }
}
