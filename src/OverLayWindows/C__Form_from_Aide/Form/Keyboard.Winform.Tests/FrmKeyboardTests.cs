/*
 * Runs FrmKeyboard through a subclass that calls its mouse handlers directly and moves the real
 * cursor, since the form reads the pointer from Cursor.Position rather than from the event
 * coordinates. The tests check that the bar collapses to MIN_WIDTH at the left or right screen
 * edge and expands again, that dragging works only with the left button held, and that its timer
 * restores TopMost and snaps the bar to an edge. They also check that a left-button release
 * replaces any running osk process. WaitFor pumps messages so the timer can tick on the test
 * thread, and Dispose kills any osk processes left behind.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Keyboard
{
    public class FrmKeyboardTests : IDisposable
    {
        /// <summary>
        /// Width of the bar when it is collapsed at an edge; the form is already at this width once
        /// Show returns.
        /// </summary>
        private const int MIN_WIDTH = 12;
        /// <summary>
        /// 如 Program 所建的窗体: 显示后经窗体自己的事件连接发出鼠标事件
        /// </summary>
        private class TestKeyboard : FrmKeyboard
        {
            /// <summary>
            /// Read before Show, so it holds the expanded width that entering the bar restores.
            /// </summary>
            public readonly int MaxWidth;
            public TestKeyboard()
            {
                this.MaxWidth = this.Width;
                //指针移离窗体, 免得 X 的鼠标进出事件干扰测试
                Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Width / 2, Screen.PrimaryScreen.Bounds.Height - 1);
                this.Show();
            }
            public void PointerEnter()
            {
                this.OnMouseEnter(EventArgs.Empty);
            }
            public void PointerLeave()
            {
                this.OnMouseLeave(EventArgs.Empty);
            }
            public void Press(int x, int y)
            {
                // Client coordinates set the drag offset: pressing at (5,7) and then moving the
                // cursor to (300,200) leaves the form at (295,193).
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
            public void MoveTo(int x, int y, MouseButtons button)
            {
                Cursor.Position = new Point(x, y);
                // The event coordinates are zero, so the cursor must be placed before the handler
                // runs.
                this.OnMouseMove(new MouseEventArgs(button, 0, 0, 0, 0));
            }
            public void ReleaseAt(int x, int y, MouseButtons button)
            {
                Cursor.Position = new Point(x, y);
                this.OnMouseUp(new MouseEventArgs(button, 1, 0, 0, 0));
            }
        }
        /// <summary>
        /// 处理消息(含 onTimer), 至多等待 milliseconds 毫秒
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            // Each pass lets queued messages, including timer ticks, run and then sleeps for 20
            // ms; the last check reports whether the condition held when the wait ended.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }
        private static Process[] Keyboards()
        {
            return Process.GetProcessesByName("osk");
        }
        /// <summary>
        /// 结束测试启动的键盘程序
        /// </summary>
        public void Dispose()
        {
            // xUnit calls this after every test, so no osk process carries over into the next one;
            // each kill waits up to 2 s for the process to exit.
            foreach (Process process in Keyboards())
            {
                process.Kill();
                process.WaitForExit(2000);
            }
        }
        [Fact]
        public void StartsCollapsedAtTheLeftEdgeVerticallyCentred()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                // With integer division, a 1080-pixel screen and a 301-pixel form give Y = 389.
                Assert.Equal(new Point(0, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2), form.Location);
                Assert.Equal(MIN_WIDTH, form.Width);
                Assert.True(form.TopMost);
            }
        }
        [Fact]
        public void ShowsOnEnterAndHidesOnLeaveAtTheLeftEdge()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                int y = form.Location.Y;
                form.PointerEnter();
                Assert.Equal(new Rectangle(0, y, form.MaxWidth, form.Height), form.Bounds);
                form.PointerLeave();
                Assert.Equal(new Rectangle(0, y, MIN_WIDTH, form.Height), form.Bounds);
            }
        }
        [Fact]
        public void DragCarriesTheBarOnlyWithTheLeftButton()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                form.Press(5, 7);
                form.MoveTo(300, 200, MouseButtons.Left);
                Assert.Equal(new Point(295, 193), form.Location);
                form.MoveTo(400, 300, MouseButtons.None);
                Assert.Equal(new Point(295, 193), form.Location);
            }
        }
        [Fact]
        public void LeftReleaseEndsTheRunningKeyboardAndStartsAnother()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                // A right-button release must not start a keyboard within 500 ms.
                form.ReleaseAt(300, 200, MouseButtons.Right);
                Assert.False(WaitFor(() => Keyboards().Length > 0, 500));
                //找不到键盘程序时, 抬起不抛出异常
                string osk = "/WINDOWS/system32/osk.exe";
                File.Move(osk, osk + ".bak");
                try
                {
                    form.ReleaseAt(300, 200, MouseButtons.Left);
                }
                finally
                {
                    // Runs even if the release throws, so the later steps and the other tests find
                    // the file again.
                    File.Move(osk + ".bak", osk);
                }
                // A zero offset means the release at (300,200) puts the form's corner exactly
                // there.
                form.Press(0, 0);
                form.ReleaseAt(300, 200, MouseButtons.Left);
                Assert.Equal(new Point(300, 200), form.Location);
                Assert.True(WaitFor(() => Keyboards().Length == 1, 3000));
                int first = Keyboards()[0].Id;
                form.ReleaseAt(300, 200, MouseButtons.Left);
                // The second release must end the first process and leave exactly one new one with
                // a different Id.
                Assert.True(WaitFor(() => Keyboards().Length == 1 && Keyboards()[0].Id != first, 3000));
            }
        }
        [Fact]
        public void TimerKeepsTheBarOnTopAndHidesItOnlyAtTheLeftEdge()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                // Away from the edges, the timer must bring back TopMost without collapsing or
                // moving the bar.
                form.Bounds = new Rectangle(400, 300, form.MaxWidth, form.Height);
                form.TopMost = false;
                Assert.True(WaitFor(() => form.TopMost, 3000));
                Assert.Equal(new Rectangle(400, 300, form.MaxWidth, form.Height), form.Bounds);
                // 40 px from the left edge is close enough for the timer to collapse the bar and
                // move it to X = 0.
                form.Location = new Point(40, 300);
                Assert.True(WaitFor(() => form.Width == MIN_WIDTH, 3000));
                Assert.Equal(new Point(0, 300), form.Location);
            }
        }
        [Fact]
        public void ShowsAndHidesAgainAtTheRightEdge()
        {
            using (TestKeyboard form = new TestKeyboard())
            {
                int right = Screen.PrimaryScreen.Bounds.Width;
                int y = form.Location.Y;
                // At the right edge the bar expands leftwards, so its right side stays on the
                // screen edge.
                form.Location = new Point(right - MIN_WIDTH, y);
                form.PointerEnter();
                Assert.Equal(new Rectangle(right - form.MaxWidth, y, form.MaxWidth, form.Height), form.Bounds);
                form.PointerLeave();
                Assert.Equal(new Rectangle(right - MIN_WIDTH, y, MIN_WIDTH, form.Height), form.Bounds);
                form.Bounds = new Rectangle(right - form.MaxWidth, y, form.MaxWidth, form.Height);
                // When the bar is expanded flush with the right edge, the timer collapses it and
                // keeps its right side in place.
                Assert.True(WaitFor(() => form.Width == MIN_WIDTH, 3000));
                Assert.Equal(new Point(right - MIN_WIDTH, y), form.Location);
            }
        }
    }
}
