/*
 * These are shared helpers and screen tests for the form. Start writes a script file, points
 * ADJSTUF_SCRIPT at it and shows the form. Type, Press and Click push raw window messages through
 * the same path the message loop uses, and Row and AssertColors read back the topmost window's
 * cell grid. The tests change process-wide state, namely the environment variable and the current
 * folder, so the assembly turns off test parallelization.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Adjstuf.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Writes the stand-in's script, byte for byte, and starts the form as the program does:
        /// Show runs Load, which hands the listener to the stand-in and plays the script.
        /// </summary>
        internal static MainForm Start(params string[] lines)
        {
            string script = Path.GetTempFileName();
            File.WriteAllLines(script, lines, Encoding.GetEncoding(28591));
            Environment.SetEnvironmentVariable("ADJSTUF_SCRIPT", script);
            MainForm form = new MainForm();
            form.Show();
            return form;
        }

        /// <summary>
        /// Starts the form as Start does, and hands the first dialog to act as soon as it is shown.
        /// </summary>
        internal static MainForm StartWithDialog(Action<CustomDialog> act, params string[] lines)
        {
            // The timer is started before Start, so it is already ticking if a dialog opens while
            // the script plays. It polls every 50 ms for a visible CustomDialog.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open is CustomDialog dialog && dialog.Visible)
                    {
                        // The timer is disposed before act runs, so act is called once, for the
                        // first visible dialog only.
                        timer.Dispose();
                        act(dialog);
                        return;
                    }
            };
            timer.Start();
            return Start(lines);
        }

        /// <summary>
        /// Hands a message to the control as the message loop does: first PreProcessMessage, where
        /// ProcessCmdKey takes the keys without a character, then WndProc, where KeyPress runs.
        /// </summary>
        private static void Send(Control control, int msg, int wParam, int lParam = 0)
        {
            Message message = Message.Create(control.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
            // PreProcessMessage returns true when it has handled the key. Otherwise WndProc, which
            // is protected, is called through reflection.
            if (!control.PreProcessMessage(ref message))
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { message });
        }

        /// <summary>
        /// 0x0102 is WM_CHAR, which carries a typed character.
        /// </summary>
        internal static void Type(MainForm form, char character) => Send(form, 0x0102, character);

        /// <summary>
        /// 0x0100 is WM_KEYDOWN, which carries a virtual-key code with no character.
        /// </summary>
        internal static void Press(Control control, Keys key) => Send(control, 0x0100, (int)key);

        /// <summary>
        /// Presses and releases the left mouse button inside the dialog's button with this text.
        /// </summary>
        internal static void Click(CustomDialog dialog, string text)
        {
            foreach (Control button in dialog.Controls[0].Controls)
                if (button is Button && button.Text == text)
                {
                    // The buttons sit inside the dialog's first child control. WM_LBUTTONDOWN with
                    // wParam 1 (MK_LBUTTON) and then WM_LBUTTONUP are sent at client point (4,4),
                    // since lParam packs y in the high word and x in the low word. A button clicks
                    // on the release.
                    Send(button, 0x0201, 1, 4 << 16 | 4);
                    Send(button, 0x0202, 0, 4 << 16 | 4);
                }
        }

        internal static string Row(MainForm form, int row)
        {
            string text = "";
            // The last window in the list is the topmost one. A cell with an empty character reads
            // as a space, so a row's length equals its cell count.
            foreach (Cell cell in form.windows[form.windows.Count - 1].cells[row])
                text += cell.character == "" ? " " : cell.character;
            return text;
        }

        private static void AssertColors(Color character, Color background, Cell cell)
        {
            // ARGB values are compared because Color equality also compares names, so a named
            // colour would not equal the same value built from numbers.
            Assert.Equal(character.ToArgb(), ((SolidBrush)cell.color.character).Color.ToArgb());
            Assert.Equal(background.ToArgb(), ((SolidBrush)cell.color.background).Color.ToArgb());
        }

        [Fact]
        public void StartPlaysTheScript()
        {
            using (MainForm form = Start("printstring:1,2,Hello"))
                Assert.Equal("  Hello ", Row(form, 1).Substring(0, 8));
        }

        [Fact]
        public void TypedKeysReachTheNativeSide()
        {
            using (MainForm form = Start("ready_for_next_keystroke", "ready_for_next_keystroke"))
            {
                Type(form, 'a');
                Assert.StartsWith("key 97  ", Row(form, 24));
                Press(form, Keys.Right);
                Assert.StartsWith("key 333 ", Row(form, 24));
            }
        }

        [Fact]
        public void DrawingCommandsLandWithTheirCharactersAndColours()
        {
            // The final "clearscreen:0,0,1,1" runs last, so cell (0,0) is expected blank in yellow
            // on dark blue. Cell (1,3) is expected in the same colours while cell (1,1) keeps
            // white on dark red.
            using (MainForm form = Start(
                "clearscreen:0,0,3,4,30",
                "fillscreen:1,1,1,2,0,79",
                "setattrib:2,0,1,1,32",
                "printstring:2,0,a,b",
                "printone:4,0,65",
                "printcenter:5,10,abcd",
                "printstring:6,0,\u00CD",
                "clearscreen:0,0,1,1"))
            {
                Cell[][] cells = form.windows[0].cells;
                Assert.Equal(" ", cells[0][0].character);
                AssertColors(Color.Yellow, Color.DarkBlue, cells[0][0]);
                AssertColors(Color.White, Color.DarkRed, cells[1][1]);
                AssertColors(Color.Yellow, Color.DarkBlue, cells[1][3]);
                AssertColors(Color.Black, Color.Green, cells[2][0]);
                // Everything after the second comma is the text, commas included.
                Assert.Equal("a,b ", Row(form, 2).Substring(0, 4));
                AssertColors(Color.Yellow, Color.DarkBlue, cells[2][1]);
                Assert.StartsWith("A ", Row(form, 4));
                // "abcd" centred on column 10 starts at 10 - 4/2 = 8. Columns 6 to 13 therefore
                // read "  abcd  ".
                Assert.Equal("  abcd  ", Row(form, 5).Substring(6, 8));
                Assert.StartsWith("═ ", Row(form, 6));
            }
        }

        [Fact]
        public void CursorMovesAndTurnsOffAndOn()
        {
            using (MainForm form = Start("setcurpos:3,4", "cursoroff", "ready_for_next_keystroke", "cursoron"))
            {
                // setcurpos, then cursoroff, run before the script waits for a key. Typing 'x'
                // lets cursoron run.
                Assert.Equal(3, form.cursorRow);
                Assert.Equal(4, form.cursorCol);
                Assert.False(form.ShowCursor);
                Type(form, 'x');
                Assert.True(form.ShowCursor);
            }
        }

        [Fact]
        public void WindowOpensDrawsAndClosesBackToTheScreen()
        {
            using (MainForm form = Start(
                "open_window:5,10,4,9,3,20,0,112",
                "draw_window:0,0,1,20,255,61,16777215",
                "setcurpos:1,1",
                "printstring:2,18,xyz",
                "ready_for_next_keystroke",
                "close_window",
                "close_window"))
            {
                // The count is the base screen plus the one open window, and Row reads that
                // window.
                Assert.Equal(2, form.windows.Count);
                Window window = form.windows[1];
                Assert.Equal(5, window.rowOrigin);
                Assert.Equal(10, window.colOrigin);
                Assert.Equal(new string('=', 20), Row(form, 0));
                AssertColors(Color.White, Color.Red, window.cells[0][19]);
                AssertColors(Color.Black, Color.LightGray, window.cells[1][0]);
                // Text is clipped at the window's width of 20, so "xyz" from column 18 keeps only
                // "xy".
                Assert.Equal("xy", Row(form, 2).Substring(18));
                // The cursor position is window-relative plus the origin: 5 + 1 = 6 and 10 + 1 =
                // 11.
                Assert.Equal(6, form.cursorRow);
                Assert.Equal(11, form.cursorCol);

                Type(form, 'x');
                // The first close_window removes the window. The second leaves the base screen in
                // place.
                Assert.Single(form.windows);
            }
        }

        [Fact]
        public void ExitApplicationClosesTheForm()
        {
            MainForm form = Start("exit_application");
            bool closedByTimeout = false;
            // Application.Run returns only once the form closes. The 5-second timer closes it as a
            // fallback and marks the test as failed, so a form that ignores exit_application
            // cannot hang the test.
            Timer timeout = new Timer { Interval = 5000 };
            timeout.Tick += (sender, e) => { closedByTimeout = true; form.Close(); };
            timeout.Start();
            Application.Run(form);
            timeout.Stop();
            Assert.False(closedByTimeout);
        }
    }
}
