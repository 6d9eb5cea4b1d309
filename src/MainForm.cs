/*
 * Mirrors the native program's text screen as a stack of Window cell grids and paints it.
 * ExternalAppListener calls the drawing methods, which change cells of the top window through
 * CellAt and ForEachCell and then Invalidate. MainForm_Paint draws the windows in list order, so
 * later windows cover earlier ones, and then draws the cursor. Keys flow the other way:
 * ProcessCmdKey and KeyPress pass them to SendKey, which logs them while recording and forwards
 * them to the native program. GetKeyFromLogFile reads logged keys back one at a time during
 * replay.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Adjstuf
{
    /// <summary>
    /// The 25 by 80 character screen of the native program. windows[0] is the whole screen and is
    /// never closed; every drawing command works on the last (top) window.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// 80 columns of 9 pixels and 25 rows of 18 pixels give the 720 by 450 client area that
        /// Paint and the cursor bar assume.
        /// </summary>
        private const int CellWidth = 9;
        private const int CellHeight = 18;

        // The 16 text-mode colours, indexed by the low and high nibble of a text attribute.
        private static readonly Brush[] TextColors =
        {
            Brushes.Black, Brushes.DarkBlue, Brushes.Green, Brushes.DarkCyan,
            Brushes.DarkRed, Brushes.DarkMagenta, Brushes.Brown, Brushes.LightGray,
            Brushes.DarkGray, Brushes.Blue, Brushes.Lime, Brushes.Cyan,
            Brushes.Red, Brushes.Magenta, Brushes.Yellow, Brushes.White
        };

        internal List<Window> windows = new List<Window>();
        /// <summary>
        /// Screen coordinates of the cursor, which setcurpos computes from window-relative ones;
        /// cursorCell is the cell whose character brush colours the cursor bar.
        /// </summary>
        internal int cursorRow;
        internal int cursorCol;
        private Cell cursorCell;
        private bool showCursor = true;
        private Font cellFont = new Font("Consolas", 10);
        private ExternalAppListener listener;

        /// <summary>
        /// Log state shared with ExternalAppListener and CustomDialog. LogFileLine indexes the
        /// entry being read and LogFilePos the character within it; Recording makes AddLogEntry
        /// append, and Running lets GetKeyFromLogFile return keys.
        /// </summary>
        public List<string> LogFile;
        public string LogFileFullPath;
        public int LogFileLine;
        public int LogFilePos;
        public bool LogFileRecording;
        public bool LogFileRunning;

        public MainForm()
        {
            InitializeComponent();
            windows.Add(new Window(25, 80, 0, 0));
            // The cursor starts on the top-left cell of the whole screen.
            cursorCell = windows[0].cells[0][0];
            ClientSize = new Size(80 * CellWidth, 25 * CellHeight);
        }

        public bool ShowCursor
        {
            get { return showCursor; }
            set
            {
                showCursor = value;
                // Repainting at once makes the cursor bar appear or disappear immediately.
                Invalidate();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The listener is created first, so its handle has been handed to the native library
            // before Run is called.
            listener = new ExternalAppListener(this);
            ExternalApp.Run();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The native program is stopped before the listener's window is destroyed.
            ExternalApp.Stop();
            // Under Mono, DestroyHandle of a NativeWindow throws InvalidCastException in the X11 driver.
            try
            {
                listener.Dispose();
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// The cell of the top window, or null when (row, col) lies outside it.
        /// </summary>
        private Cell CellAt(int row, int col)
        {
            // Coordinates are relative to the top window. In a 5-row window, row 5 and row -1 both
            // give null.
            Window top = windows[windows.Count - 1];
            if (row < 0 || row >= top.cells.Length || col < 0 || col >= top.cells[row].Length)
                return null;
            return top.cells[row][col];
        }

        private static CellColor TextColor(int color)
        {
            CellColor cellColor = new CellColor();
            // Low nibble selects the character colour and high nibble the background: 0x1E gives
            // Yellow on DarkBlue. Bits above the low byte are ignored.
            cellColor.character = TextColors[color & 0x0F];
            cellColor.background = TextColors[(color >> 4) & 0x0F];
            return cellColor;
        }

        private void ForEachCell(int row, int col, int height, int width, Action<Cell> action)
        {
            // The rectangle is clipped to the top window cell by cell. A zero or negative height
            // or width changes nothing but still repaints once.
            for (int r = row; r < row + height; r++)
                for (int c = col; c < col + width; c++)
                {
                    Cell cell = CellAt(r, c);
                    if (cell != null)
                        action(cell);
                }
            Invalidate();
        }

        public void clearscreen(int row, int col, int height, int width, int color)
        {
            fillscreen(row, col, height, width, " ", color);
        }

        public void fillscreen(int row, int col, int height, int width, string text, int color)
        {
            CellColor cellColor = TextColor(color);
            // All cells in the rectangle share this one CellColor instance.
            ForEachCell(row, col, height, width, cell =>
            {
                cell.character = text;
                cell.color = cellColor;
            });
        }

        public void setattrib(int row, int col, int height, int width, int color)
        {
            CellColor cellColor = TextColor(color);
            ForEachCell(row, col, height, width, cell => cell.color = cellColor);
        }

        public void printstring(int row, int col, string text)
        {
            // One cell per character, moving right. Characters that fall outside the top window
            // are dropped, so "Hello" at column 78 of an 80-column window keeps "He".
            for (int i = 0; i < text.Length; i++)
            {
                Cell cell = CellAt(row, col + i);
                if (cell != null)
                    cell.character = text[i].ToString();
            }
            Invalidate();
        }

        public void printcenter(int row, int col, string text)
        {
            // Integer halving: "Hello" centred on column 40 starts at 38 and covers 38 to 42.
            printstring(row, col - text.Length / 2, text);
        }

        public void setcurpos(int row, int col)
        {
            Cell cell = CellAt(row, col);
            // A position outside the top window leaves the cursor where it was.
            if (cell == null)
                return;
            Window top = windows[windows.Count - 1];
            cursorCell = cell;
            // Window-relative to screen: row 2 in a window at row origin 5 puts the cursor on
            // screen row 7.
            cursorRow = top.rowOrigin + row;
            cursorCol = top.colOrigin + col;
            Invalidate();
        }

        public void cursoron()
        {
            ShowCursor = true;
        }

        public void cursoroff()
        {
            ShowCursor = false;
        }

        public void open_window(int winRow, int winCol, int winBgRow, int winBgCol, int winRows, int winCols, int origin, int color)
        {
            // winBgRow and winBgCol place the window's background, which the native program paints
            // itself with draw_window, so the window does not use them.
            Window window = new Window(winRows, winCols, winRow, winCol);
            window.origin = origin;
            // Pushed before clearing, because clearscreen works on the top window, with 0,0 being
            // the new window's own corner.
            windows.Add(window);
            clearscreen(0, 0, winRows, winCols, color);
        }

        public void close_window()
        {
            // The whole-screen window at index 0 stays, so a close on the bottom window only
            // repaints.
            if (windows.Count > 1)
                windows.RemoveAt(windows.Count - 1);
            Invalidate();
        }

        public void draw_window(int bgRow, int bgCol, int bgRows, int bgCols, int bgRgb, int charAt, int charRgb)
        {
            CellColor cellColor = new CellColor();
            // FromWin32 reads the integer as 0x00BBGGRR, so 0x0000FF is red.
            cellColor.character = new SolidBrush(ColorTranslator.FromWin32(charRgb));
            cellColor.background = new SolidBrush(ColorTranslator.FromWin32(bgRgb));
            ForEachCell(bgRow, bgCol, bgRows, bgCols, cell =>
            {
                cell.character = ((char)charAt).ToString();
                cell.color = cellColor;
            });
        }

        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
            // Windows are painted bottom to top, so the top window's cells win where windows
            // overlap.
            foreach (Window window in windows)
                for (int r = 0; r < window.cells.Length; r++)
                    for (int c = 0; c < window.cells[r].Length; c++)
                    {
                        Cell cell = window.cells[r][c];
                        int x = (window.colOrigin + c) * CellWidth;
                        int y = (window.rowOrigin + r) * CellHeight;
                        e.Graphics.FillRectangle(cell.color.background, x, y, CellWidth, CellHeight);
                        e.Graphics.DrawString(cell.character, cellFont, cell.color.character, x - 2, y);
                    }

            // A 2-pixel bar, 3 pixels above the bottom of the cursor's cell; for cursorRow 0 it
            // covers y 15 and 16.
            if (ShowCursor)
                e.Graphics.FillRectangle(cursorCell.color.character, cursorCol * CellWidth, (cursorRow + 1) * CellHeight - 3, CellWidth, 2);
        }

        /// <summary>
        /// Keys without a printable character: Enter, Escape, Tab and Backspace by their character
        /// code, the others by 256 plus their PC scan code.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int key = -1;
            // keyData still carries modifier flags, so Shift+Up or Ctrl+Enter match no case here
            // and are left to the base class.
            switch (keyData)
            {
                case Keys.Enter: key = 13; break;
                case Keys.Escape: key = 27; break;
                case Keys.Tab: key = 9; break;
                case Keys.Back: key = 8; break;
                case Keys.Up: key = 328; break;
                case Keys.Down: key = 336; break;
                case Keys.Left: key = 331; break;
                case Keys.Right: key = 333; break;
                case Keys.Home: key = 327; break;
                case Keys.End: key = 335; break;
                case Keys.PageUp: key = 329; break;
                case Keys.PageDown: key = 337; break;
                case Keys.Insert: key = 338; break;
                case Keys.Delete: key = 339; break;
                default:
                    // F1 to F10 map to 315 to 324, so F3 sends 317.
                    if (keyData >= Keys.F1 && keyData <= Keys.F10)
                        key = 315 + (keyData - Keys.F1);
                    break;
            }
            if (key == -1)
                return base.ProcessCmdKey(ref msg, keyData);

            SendKey(key);
            // Returning true consumes the key, so KeyPress is not raised for it and it is not sent
            // twice.
            return true;
        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Printable characters and control characters not already taken by ProcessCmdKey
            // arrive here.
            SendKey(e.KeyChar);
        }

        private void SendKey(int key)
        {
            // Examples: 'a' is logged as "a", Up as "<328>", and '<' itself as "<60>" so that a
            // logged '<' always starts a numeric code on replay.
            if (key < 256 && !char.IsControl((char)key) && key != '<')
                AddLogEntry(((char)key).ToString());
            else
                AddLogEntry("<" + key + ">");
            ExternalApp.Keystroke(key);
        }

        /// <summary>
        /// Adds text as a new entry at the end of the log while recording; otherwise does nothing.
        /// </summary>
        public void AddLogEntry(string text)
        {
            // Each key is its own entry; LogFile must be non-null whenever recording is on.
            if (LogFileRecording)
                LogFile.Add(text);
        }

        /// <summary>
        /// The next key of the log while it runs: a character stands for itself, "&lt;n&gt;" for the
        /// key code n. When no key is left, replay ends and -1 is returned.
        /// </summary>
        public int GetKeyFromLogFile()
        {
            // Outside replay, or without a loaded log, no key is returned and the position is not
            // moved.
            if (!LogFileRunning || LogFile == null)
                return -1;

            // Line and position persist between calls; the increment resets the position to 0
            // whenever reading moves to the next entry.
            for (; LogFileLine < LogFile.Count; LogFileLine++, LogFilePos = 0)
            {
                string line = LogFile[LogFileLine];
                // Empty entries, such as the leading "", are passed over.
                if (LogFilePos >= line.Length)
                    continue;

                int end = line.IndexOf('>', LogFilePos);
                int key;
                // Example: in the entry "<328>", the position moves from 0 to 5 and 328 is
                // returned. If the text between '<' and '>' is not a number, the '<' is returned
                // as character 60 instead.
                if (line[LogFilePos] == '<' && end > 0 && int.TryParse(line.Substring(LogFilePos + 1, end - LogFilePos - 1), out key))
                {
                    LogFilePos = end + 1;
                    return key;
                }
                // A plain character is returned by its code, so "ab" yields 97 and then 98 over
                // two calls.
                return line[LogFilePos++];
            }

            // Running out of entries ends replay for every later caller, as well as this one.
            LogFileRunning = false;
            return -1;
        }
    }

    /// <summary>
    /// A rectangular block of cells placed on the screen at (rowOrigin, colOrigin); cells[row][col]
    /// holds rows first.
    /// </summary>
    public class Window
    {
        public float origin;
        public Cell[][] cells;

        /// <summary>
        /// Screen row and column of the window's top-left cell, used by Paint and setcurpos.
        /// </summary>
        public int rowOrigin;
        public int colOrigin;

        //Number of rows and columns, then the row and column origin of the window
        public Window(int row, int col, int rowOrigin, int colOrigin)
        {
            this.rowOrigin = rowOrigin;
            this.colOrigin = colOrigin;
            this.cells = new Cell[row][];
            for (int i = 0; i < row; i++)
            {
                Cell[] columns = new Cell[col];
                for (int j = 0; j < col; j++)
                {
                    columns[j] = new Cell();
                }
                this.cells[i] = columns;
            }
        }
    }


    /// <summary>
    /// One character position; the character is a string and starts empty, so a fresh cell paints
    /// only its background.
    /// </summary>
    public class Cell
    {
        public CellColor color;
        public string character;

        public Cell()
        {
            this.color = new CellColor();
            character = "";
        }
    }

    /// <summary>
    /// Default colours are white text on black.
    /// </summary>
    public class CellColor
    {
        public Brush character;
        public Brush background;

        public CellColor()
        {
            character = Brushes.White;
            background = Brushes.Black;
        }
    }
}
