/*
 * Shows a small borderless, always-on-top tab that docks at the left or right edge of the primary
 * screen. It expands to full width while hovered and collapses to a 12-pixel sliver when the mouse
 * leaves or a one-second timer finds it idle. The tab can be dragged, and each left-button release
 * starts the system on-screen keyboard. The form and its picture box share one set of mouse
 * handlers, so both drive the shared _bFocus flag and _curPoint. MAX_WIDTH must be captured before
 * Load shrinks the width.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;// 提供对用来为窗体创建基于 Windows 的应用程序的类的访问。

using System.IO;// 包含允许读写文件和数据流的类型以及提供基本文件和目录支持的类型


namespace Keyboard
{
    public class FrmKeyboard : Form
    {
        /// <summary>
        /// Negated offset of the press point inside the control, so adding it to the screen cursor
        /// position yields the form's new top-left.
        /// </summary>
        private Point _curPoint;//指针对象
        private Color _transparencyKey;//设置控件的透明颜色
        /// <summary>
        /// True while hovered or pressed; the timer only collapses the tab when this is false.
        /// </summary>
        private bool _bFocus;//bool
        private const int MIN_WIDTH = 12;
        /// <summary>
        /// Expanded width, taken from the designed width after InitializeComponent.
        /// </summary>
        private int MAX_WIDTH;
        public static bool isShowNumBoard = false;
        private IContainer components;
        private System.Windows.Forms.Timer onTimer;
        private PictureBox btnKeyboard;
        #region  禁用系统文件重兼定向
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);
        #endregion
        #region 置顶窗口
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Used in Load only to change the z-order.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SetWindowPos(
            IntPtr hWnd,
            int hWndInsertAfter,
            int x,
            int y,
            int Width,
            int Height,
            int flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetForegroundWindow();


        [DllImport("user32.dll", EntryPoint = "ShowWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, Int32 msg, uint wParam, uint lParam);
        #endregion
        public FrmKeyboard()
        {
            this.InitializeComponent();
            // Must run before Load sets Width to MIN_WIDTH, or the expanded width would be lost.
            this.MAX_WIDTH = this.Width;
        }
        private void FrmKeyboard_Load(object sender, EventArgs e)
        {
            try
            {
                this._transparencyKey = this.TransparencyKey;
                // Centres vertically, e.g. a 1080-pixel screen and a 46-pixel form give
                // (1080-46)/2 = 517.
                int nHeight = (Screen.PrimaryScreen.Bounds.Height - this.Height) / 2;
                this.Location = new Point(0, nHeight);
                this.Width = MIN_WIDTH;
                // -1 is HWND_TOPMOST and 0x0003 is SWP_NOSIZE combined with SWP_NOMOVE, so the
                // zero position and size are ignored and only the z-order changes.
                SetWindowPos(this.Handle, -1, 0, 0, 0, 0, 0x0003);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 鼠标划过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmKeyboard_MouseEnter(object sender, EventArgs e)
        {
            this._bFocus = true;
            // X within ±100 counts as the left edge; a tab elsewhere, not near either edge, keeps
            // its current width.
            if (this.Location.X <= 100 && this.Location.X >= -100)
            {
                //靠左,自动显示
                this.Width = MAX_WIDTH;
                this.DesktopLocation = new Point(0, this.Location.Y);
            }
            else if ((this.Location.X + 100) >= Screen.PrimaryScreen.Bounds.Width)
            {
                //靠右，自动显示
                this.Width = MAX_WIDTH;
                // Right edge test, e.g. on a 1920-wide screen a collapsed tab at 1908 gives 2008 ≥
                // 1920, so it widens to MAX_WIDTH and moves to 1920 - MAX_WIDTH.
                this.DesktopLocation = new Point(Screen.PrimaryScreen.Bounds.Width - MAX_WIDTH, this.Location.Y);
            }
        }
        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmKeyboard_MouseLeave(object sender, EventArgs e)
        {
            this._bFocus = false;
            // Once the left branch collapses the tab, the right branch is skipped because Width
            // now equals MIN_WIDTH.
            if (this.Width != MIN_WIDTH)
            {
                if (this.Location.X <= 100 && this.Location.X >= -100)
                {
                    //靠左,隐藏
                    this.Width = MIN_WIDTH;
                    this.DesktopLocation = new Point(0, this.Location.Y);
                }
            }

            if (this.Width != MIN_WIDTH)
            {
                // Unlike MouseEnter, this test adds MAX_WIDTH rather than 100, so an expanded tab
                // flush with the right edge (X + width = screen width) still qualifies.
                if ((this.Location.X + MAX_WIDTH) >= Screen.PrimaryScreen.Bounds.Width)
                {
                    //靠右，隐藏
                    this.Width = MIN_WIDTH;
                    this.DesktopLocation = new Point(Screen.PrimaryScreen.Bounds.Width - MIN_WIDTH, this.Location.Y);
                }
            }
        }
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmKeyboard_MouseDown(object sender, MouseEventArgs e)
        {
            // A press at (30,10) stores (-30,-10); a cursor later at (500,400) places the form at
            // (470,390), keeping the grab point under the cursor.
            this._curPoint = new Point(-e.X, -e.Y);
            this._bFocus = true;
        }
        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmKeyboard_MouseMove(object sender, MouseEventArgs e)
        {
            // Only left-button drags move the form.
            if (e.Button == MouseButtons.Left)
            {
                Point mousePosition = Control.MousePosition;
                mousePosition.Offset(this._curPoint.X, this._curPoint.Y);
                this.DesktopLocation = mousePosition;
            }
        }
        /// <summary>
        /// 鼠标抬起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmKeyboard_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Clearing focus lets the next timer tick collapse a tab dropped near an edge.
                this._bFocus = false;
                Point mousePosition = Control.MousePosition;
                mousePosition.Offset(this._curPoint.X, this._curPoint.Y);
                this.DesktopLocation = mousePosition;
                // Runs on every left-button release, including a plain click with no movement.
                this.StartKeyBoardFun();
            }
        }
        private void onTimer_Tick(object sender, EventArgs e)
        {
            // Reasserts TopMost on every tick, at the one-second interval set in
            // InitializeComponent.
            this.TopMost = true;
            // Repeats the MouseLeave collapse so a tab left expanded without a MouseLeave, such as
            // after a drag, still shrinks.
            if (this._bFocus == false && this.Width != MIN_WIDTH)
            {
                if (this.Location.X <= 100 && this.Location.X >= -100)
                {
                    //靠左,隐藏
                    this.DesktopLocation = new Point(0, this.Location.Y);
                    this.Width = MIN_WIDTH;
                }
            }
            if (this._bFocus == false && this.Width != MIN_WIDTH)
            {
                if ((this.Location.X + MAX_WIDTH) >= Screen.PrimaryScreen.Bounds.Width)
                {
                    //靠右，隐藏
                    this.DesktopLocation = new Point(Screen.PrimaryScreen.Bounds.Width - MIN_WIDTH, this.Location.Y);
                    this.Width = MIN_WIDTH;
                }
            }
        }
        /// <summary>
        /// 打开键盘程序
        /// </summary>
        public void StartKeyBoardFun()
        {
            try
            {
                // If an "osk" process is already running, the first one's main window is asked to
                // close before a new instance starts.
                Process[] oldProccess = Process.GetProcessesByName("osk");
                if (oldProccess != null && oldProccess.Length > 0)
                {
                    try
                    {
                        oldProccess[0].CloseMainWindow();
                    }
                    catch
                    {
                    }
                }
                // Any failure falls through to the outer catch, which tries the start once more
                // and swallows a second failure.
                Process.Start(@"C:\WINDOWS\system32\osk.exe");
            }
            catch
            {
                try
                {
                    Process.Start(@"C:\WINDOWS\system32\osk.exe");
                }
                catch
                {
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                // Disposes the timer, which was created inside this container.
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds a 90x46 client area filled by the picture box, which receives the same mouse
        /// handlers as the form so the image behaves like the form itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(FrmKeyboard));
            this.onTimer = new System.Windows.Forms.Timer(this.components);
            this.btnKeyboard = new PictureBox();
            ((ISupportInitialize)this.btnKeyboard).BeginInit();
            this.SuspendLayout();
            this.onTimer.Enabled = true;
            this.onTimer.Interval = 1000;
            this.onTimer.Tick += this.onTimer_Tick;
            this.btnKeyboard.BackColor = Color.Transparent;
            this.btnKeyboard.Dock = DockStyle.Fill;
            this.btnKeyboard.Image = (Image)componentResourceManager.GetObject("btnKeyboard.Image");
            this.btnKeyboard.Location = new Point(0, 0);
            this.btnKeyboard.Name = "btnKeyboard";
            this.btnKeyboard.Size = new Size(90, 46);
            this.btnKeyboard.SizeMode = PictureBoxSizeMode.AutoSize;
            this.btnKeyboard.TabIndex = 1;
            this.btnKeyboard.TabStop = false;
            this.btnKeyboard.MouseDown += this.FrmKeyboard_MouseDown;
            this.btnKeyboard.MouseEnter += this.FrmKeyboard_MouseEnter;
            this.btnKeyboard.MouseLeave += this.FrmKeyboard_MouseLeave;
            this.btnKeyboard.MouseMove += this.FrmKeyboard_MouseMove;
            this.btnKeyboard.MouseUp += this.FrmKeyboard_MouseUp;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Maroon;
            this.ClientSize = new Size(90, 46);
            this.ControlBox = false;
            this.Controls.Add(this.btnKeyboard);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FrmKeyboard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Keyboard";
            this.TopMost = true;
            this.Load += this.FrmKeyboard_Load;
            this.MouseDown += this.FrmKeyboard_MouseDown;
            this.MouseEnter += this.FrmKeyboard_MouseEnter;
            this.MouseLeave += this.FrmKeyboard_MouseLeave;
            this.MouseMove += this.FrmKeyboard_MouseMove;
            this.MouseUp += this.FrmKeyboard_MouseUp;
            ((ISupportInitialize)this.btnKeyboard).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
