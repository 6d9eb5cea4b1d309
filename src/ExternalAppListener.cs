/*
 * Receives the native program's commands as WM_COPYDATA messages on a hidden native window and
 * turns them into calls on MainForm. The constructor creates that window and hands its handle to
 * the native library through Handshake. WndProc turns each message's bytes into text, and
 * messageReceived splits it into a name and parameters and dispatches it to one handler per
 * command. Most handlers parse comma-separated integers and forward them to the MainForm method of
 * the same name. The log-file commands set MainForm's shared log state (path, entries, line,
 * position, recording and running flags), which SendKey, AddLogEntry and GetKeyFromLogFile then
 * use. Dialog commands and ready_for_next_keystroke answer by sending a key back through
 * ExternalApp.Keystroke.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Adjstuf
{
    public class ExternalAppListener : NativeWindow, IDisposable
    {
        /// <summary>
        /// Win32 message id of WM_COPYDATA, the only message handled here; every other message goes
        /// to the default window procedure.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        private MainForm mainForm;
        /// <summary>
        /// Overwritten by every WM_COPYDATA with its wParam, which by that message's convention is
        /// the sending window's handle.
        /// </summary>
        private IntPtr externalWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Created anew by each exit_application call; its first tick stops it and closes the main
        /// form.
        /// </summary>
        private System.Windows.Forms.Timer exitApplicationTimer;

        /// <summary>
        /// Sequential layout matching Win32 COPYDATASTRUCT, so GetLParam can copy it from the
        /// pointer in lParam; cbData is the number of bytes at lpData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// The native entry point receives this listener's window handle as the target for its
        /// WM_COPYDATA messages.
        /// </summary>
        [DllImport("Adjstuf.dll", EntryPoint = "Handshake", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdjstufDll_Handshake(IntPtr hwnd);

        public ExternalAppListener(MainForm mainForm)
        {
            this.mainForm = mainForm;

            // Create the parameters for the window as would be used by the .NET Window or Form class
            // in the creation of the new window.
            CreateParams cp = new CreateParams();
            // The default CreateParams style has no visible flag, so the window is never shown and
            // exists only to receive messages.
            cp.Caption = "";

            // Create the actual window
            this.CreateHandle(cp);

            // now give the handle to the ExternalApp to let it know how to find us.
            AdjstufDll_Handshake(this.Handle);
        }

        /// <summary>
        /// DestroyHandle sets Handle back to zero, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.Handle != IntPtr.Zero)
            {
                this.DestroyHandle();
            }
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                this.externalWindowHandle = m.WParam;
                // GetLParam copies the structure out of the sender's memory that lParam points to.
                COPYDATASTRUCT copyData = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

                // The bytes are copied into managed memory before any handler runs, because
                // WM_COPYDATA data stays valid only while this message is being processed.
                byte[] lpDataBytes = new byte[copyData.cbData];
                Marshal.Copy(copyData.lpData, lpDataBytes, 0, copyData.cbData);
                string message = "";
                // Each byte becomes one character. A few values map to box-drawing and arrow
                // characters, and the rest to the character with the same code, so byte 0x41 gives
                // "A".
                foreach (byte b in lpDataBytes)
                {
                    // could get slow, but this routine is only receiving the message at the end ( = 0 byte ) or tiny bits of text at a time.
                    byte asciiCode = b;
                    // Byte 248 is treated as 176 before the comparisons below.
                    if (asciiCode == 248) asciiCode = 176;
                    if (asciiCode == 0xCD) message += "═";
                    else if (asciiCode == 0xBA) message += "║";
                    else if (asciiCode == 0xC9) message += "╔";
                    else if (asciiCode == 0xBB) message += "╗";
                    else if (asciiCode == 0xC8) message += "╚";
                    else if (asciiCode == 0xBC) message += "╝";
                    else if (asciiCode == 24) message += "↑";
                    else if (asciiCode == 25) message += "↓";
                    else if (asciiCode == 26) message += "→";
                    else if (asciiCode == 27) message += "←";
                    else message += ((char)asciiCode).ToString();
                }
                // Runs synchronously on the UI thread, so the handler finishes before the sender's
                // SendMessage-style call can return.
                messageReceived(message);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private void messageReceived(string messageData)
        {
            // Only the first colon splits, so the parameters may themselves contain colons.
            int functionDelimPos = messageData.IndexOf(":");

            string functionCode = "";
            string functionParams = "";
            // A colon at index 0 counts as no delimiter, so the whole trimmed text is then taken
            // as the command name.
            if (functionDelimPos > 0)
            {
                functionCode = messageData.Substring(0, functionDelimPos).Trim().ToLower();
                // A message ending in the colon leaves the parameters empty. The parameters are
                // not trimmed, unlike the name.
                if (functionDelimPos + 1 < messageData.Length)
                    functionParams = messageData.Substring(functionDelimPos + 1);
            }
            else
            {
                functionCode = messageData.Trim().ToLower();
                functionParams = "";
            }

            // Blank or whitespace-only messages are dropped before dispatch.
            if (functionCode == "")
                return;

            // Example: "PrintString : 3,4,Hi, there" gives code "printstring" and params "3,4,Hi,
            // there". Unknown codes fall through the switch and are ignored.
            switch (functionCode)
            {
                case "exit_application": exit_application(); break;
                case "clearscreen": clearscreen(functionParams); break;
                case "close_logfile": close_logfile(); break;
                case "close_window": close_window(); break;
                case "cursoroff": cursoroff(); break;
                case "cursoron": cursoron(); break;
                case "dialog_menu": dialog_menu(functionParams); break;
                case "display_error": display_error(functionParams); break;
                case "draw_window": draw_window(functionParams); break;
                case "execute_logfile": execute_logfile(functionParams); break;
                case "fillscreen": fillscreen(functionParams); break;
                case "open_logfile": open_logfile(functionParams); break;
                case "open_window": open_window(functionParams); break;
                case "printcenter": printcenter(functionParams); break;
                case "printone": printone(functionParams); break;
                case "printstring": printstring(functionParams); break;
                case "ready_for_next_keystroke": ready_for_next_keystroke(functionParams); break;
                case "setattrib": setattrib(functionParams); break;
                case "setcurpos": setcurpos(functionParams); break;
            }

        }






        private void exit_application()
        {
            // Closing waits for a 500 ms timer tick instead of happening inside WndProc, so the
            // message handler returns before the main form closes.
            exitApplicationTimer = new Timer();
            exitApplicationTimer.Interval = 500;
            exitApplicationTimer.Tick += exitApplicationTimer_Tick;
            exitApplicationTimer.Start();
        }

        private void exitApplicationTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the tick fires only once and Close is not repeated.
            exitApplicationTimer.Stop();
            mainForm.Close();
        }

        /// <summary>
        /// Expects exactly five integers (row, col, height, width, colour). Any other count, or any
        /// parse failure, drops the command silently; the other numeric handlers follow the same
        /// pattern.
        /// </summary>
        private void clearscreen(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length == 5)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    int height = int.Parse(paramParts[2]);
                    int width = int.Parse(paramParts[3]);
                    int color = int.Parse(paramParts[4]);

                    mainForm.clearscreen(row, col, height, width, color);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void close_logfile()
        {
            // Both flags are cleared before the early returns, so no further key is recorded or
            // replayed whichever way this ends.
            mainForm.LogFileRecording = false;
            mainForm.LogFileRunning = false;

            if (mainForm.LogFile == null)
                return;

            string path = mainForm.LogFileFullPath;
            // Entries are only appended to a file that already exists; otherwise nothing is
            // written and the in-memory list is left in place.
            if (!File.Exists(path))
                return;

            // Empty entries are dropped, including the leading "" that open_logfile adds.
            List<string> newList = new List<string>();
            foreach (string s in mainForm.LogFile)
                if (s != "")
                    newList.Add(s);

            using (StreamWriter stream = File.AppendText(path))
            {
                // A blank line starts the block, then every kept entry except the last is
                // appended, one per line.
                stream.WriteLine("");
                for (int l = 0; l < newList.Count - 1; l++)
                    stream.WriteLine(newList[l]);

                mainForm.LogFile = null;
            }
        }

        private void close_window()
        {
            mainForm.close_window();
        }

        private void cursoroff()
        {
            mainForm.cursoroff();
        }

        private void cursoron()
        {
            mainForm.cursoron();
        }

        /// <summary>
        /// Same dialog as display_error; the error style only changes the backdrop colour when the
        /// dialog is first activated.
        /// </summary>
        private void dialog_menu(string functionParams)
        {
            showCustomDialog(functionParams, false);
        }

        private void display_error(string functionParams)
        {
            showCustomDialog(functionParams, true);
        }

        /// <summary>
        /// Seven integers: a rectangle, a background RGB value, a character code and a character
        /// RGB value. The RGB values go to ColorTranslator.FromWin32 in MainForm.
        /// </summary>
        private void draw_window(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length == 7)
                {
                    int bgRow = int.Parse(paramParts[0]);
                    int bgCol = int.Parse(paramParts[1]);
                    int bgRows = int.Parse(paramParts[2]);
                    int bgCols = int.Parse(paramParts[3]);
                    int bgRgb = int.Parse(paramParts[4]);
                    int charAt = int.Parse(paramParts[5]);
                    int charRgb = int.Parse(paramParts[6]);

                    mainForm.draw_window(bgRow, bgCol, bgRows, bgCols, bgRgb, charAt, charRgb);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void execute_logfile(string functionParams)
        {
            // execute a log file
            string curr = Environment.CurrentDirectory;
            // The parameter is a file name joined to the current directory without trimming, so
            // surrounding spaces become part of the name.
            mainForm.LogFileFullPath = curr + Path.DirectorySeparatorChar + functionParams;
            mainForm.LogFileRecording = false;
            mainForm.LogFileRunning = false;
            // Line and position start at zero, so GetKeyFromLogFile begins with the first entry.
            mainForm.LogFileLine = 0;
            mainForm.LogFilePos = 0;

            // A log that does not exist is not replayed.
            if (!File.Exists(mainForm.LogFileFullPath))
            {
                mainForm.LogFile = null;
                return;
            }

            // The blank entry at index 0 mirrors open_logfile; GetKeyFromLogFile skips it because
            // it has no characters.
            mainForm.LogFile = new List<string>();
            mainForm.LogFile.Add("");

            // loop through file and build a list of logged lines
            using (StreamReader stream = File.OpenText(mainForm.LogFileFullPath))
            {
                string line = "";
                bool first = true;
                while ((line = stream.ReadLine()) != null)
                {
                    // Blank lines, such as the one close_logfile writes before each block, never
                    // become entries.
                    if (line == "")
                        continue;

                    if (first)
                    {
                        first = false;
                        continue; // skip the first non-blank line.
                    }

                    mainForm.LogFile.Add(line);
                }
            }

            // Nothing was loaded beyond the blank entry, so there is nothing to replay.
            if (mainForm.LogFile.Count <= 1)
            {
                mainForm.LogFile = null;
                return;
            }

            // Running is set before the Escape below is sent; from then on, each
            // ready_for_next_keystroke request takes its key from the log.
            mainForm.LogFileRunning = true;

            // setup to start running the log file on the next keystroke
            ready_for_next_keystroke("<escape>");
        }

        private void fillscreen(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length == 6)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    int height = int.Parse(paramParts[2]);
                    int width = int.Parse(paramParts[3]);
                    int single = int.Parse(paramParts[4]);
                    int color = int.Parse(paramParts[5]);

                    // The rectangle is filled with spaces in the given attribute colour; the fifth
                    // integer does not affect the result.
                    mainForm.fillscreen(row, col, height, width, " ", color);
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Starts recording into a fresh in-memory list. The file itself is neither created nor
        /// opened here; close_logfile appends the entries later.
        /// </summary>
        private void open_logfile(string functionParams)
        {
            string curr = Environment.CurrentDirectory;
            mainForm.LogFileFullPath = curr + Path.DirectorySeparatorChar + functionParams;
            mainForm.LogFileRecording = true;
            mainForm.LogFileRunning = false;
            mainForm.LogFile = new List<string>();
            mainForm.LogFile.Add("");
            mainForm.LogFileLine = 0;
            mainForm.LogFilePos = 0;
        }

        /// <summary>
        /// Eight integers; any other count or a parse failure leaves the window stack unchanged.
        /// </summary>
        private void open_window(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length == 8)
                {
                    int winRow = int.Parse(paramParts[0]);
                    int winCol = int.Parse(paramParts[1]);
                    int winBgRow = int.Parse(paramParts[2]);
                    int winBgCol = int.Parse(paramParts[3]);
                    int winRows = int.Parse(paramParts[4]);
                    int winCols = int.Parse(paramParts[5]);
                    int origin = int.Parse(paramParts[6]);
                    int color = int.Parse(paramParts[7]);

                    mainForm.open_window(winRow, winCol, winBgRow, winBgCol, winRows, winCols, origin, color);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void printcenter(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length >= 3)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    string line = paramParts[2];
                    // Commas in the text were split apart as parameters, so they are rejoined. For
                    // "3,40,Hi, there", the text is "Hi, there".
                    for (int c = 3; c < paramParts.Length; c++)
                        line += "," + paramParts[c];
                    mainForm.printcenter(row, col, line);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void printone(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                // The third integer is a character code. For example, "2,5,65" prints "A" at row
                // 2, column 5 of the top window.
                if (paramParts.Length == 3)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    int ascii = int.Parse(paramParts[2]);
                    string character = ((char)ascii).ToString();
                    mainForm.printstring(row, col, character);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void printstring(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                if (paramParts.Length >= 3)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    string line = paramParts[2];
                    for (int c = 3; c < paramParts.Length; c++)
                        line += "," + paramParts[c];
                    mainForm.printstring(row, col, line);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void ready_for_next_keystroke(string functionParams)
        {
            int key;
            // "<escape>" is sent by execute_logfile to start replay; any other request reads the
            // next key from the log.
            if (functionParams == "<escape>")
            {
                key = 27;
            }
            else
            {
                key = mainForm.GetKeyFromLogFile();
            }

            // -1 means no replay is running or the log has run out, so nothing is sent and the
            // next key comes from the user through MainForm.SendKey.
            if (key != -1)
            {
                ExternalApp.Keystroke(key);
            }
        }

        private void setattrib(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                // Changes only the colours of the rectangle and keeps its characters.
                if (paramParts.Length == 5)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    int height = int.Parse(paramParts[2]);
                    int width = int.Parse(paramParts[3]);
                    int color = int.Parse(paramParts[4]);
                    mainForm.setattrib(row, col, height, width, color);
                }
            }
            catch
            {
                // ignore
            }
        }

        private void setcurpos(string functionParams)
        {
            try
            {
                string[] paramParts = functionParams.Split(new char[] { ',' });
                // Row and column are relative to the top window; MainForm ignores positions
                // outside it.
                if (paramParts.Length == 2)
                {
                    int row = int.Parse(paramParts[0]);
                    int col = int.Parse(paramParts[1]);
                    mainForm.setcurpos(row, col);
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Answers a dialog request with one key: the chosen button's hot key, or '-' when the
        /// specification has no buttons or no message lines.
        /// </summary>
        private void showCustomDialog(string specification, bool useErrorStyle)
        {
            // suspends the use of the cursor while a dialog is active.
            bool cursorShown = mainForm.ShowCursor;
            // The previous state is restored after the dialog, whether the answer came from the
            // log or from the user.
            mainForm.ShowCursor = false;

            // -1 marks that the log has not answered yet; once a character is returned it can no
            // longer be -1.
            int keystroke = -1;
            CustomDialog cd = new CustomDialog(mainForm, specification);
            cd.UseErrorStyle = useErrorStyle;

            if (mainForm.LogFileRunning)
            {
                if (mainForm.LogFile != null && mainForm.LogFileLine < mainForm.LogFile.Count)
                {
                    try
                    {
                        // An exception means the log has no usable answer, so replay stops and the
                        // dialog is shown instead.
                        keystroke = cd.processLogFile();
                    }
                    catch
                    {
                        mainForm.LogFileRunning = false;
                    }
                }
                else
                {
                    // The log has no lines left, so replay ends here.
                    mainForm.LogFileRunning = false;
                }
            }
            if (keystroke == -1)
                keystroke = cd.ShowDialog();

            mainForm.ShowCursor = cursorShown;
            // Example: specification "2|Yes|No|Are you certain?|" with a logged 'n' gives 'N', so
            // key 78 is sent.
            ExternalApp.Keystroke(keystroke);
        }
    }

}
